/*
 * Fades a night-sky sprite by the device clock, rechecked every 30 seconds from Start, and places
 * the god trails and side clouds from the camera size.
 */
using System;
using UnityEngine;

public class BackgroundHandler2 : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer nightSky;
    [SerializeField]
    GameObject godTrails;
    [SerializeField]
    GameObject leftClouds;
    [SerializeField]
    GameObject rightClouds;
    void Start ()
    {
        InvokeRepeating("updateSkyColor", 0, 30);

	}
	void Update ()
    {
		
	}
    /// <summary>
    /// Example: size 10 puts godTrails at y 19, the left clouds at x -20 and the right clouds at x
    /// 19.
    /// </summary>
    public void CameraGotSetTo(float newCameraSize)
    {
        godTrails.transform.localPosition = new Vector3(godTrails.transform.localPosition.x, 8 + (newCameraSize*1.1f), godTrails.transform.localPosition.z);
        leftClouds.transform.localPosition = new Vector3(-(newCameraSize*.5f)-15f, leftClouds.transform.localPosition.y, leftClouds.transform.localPosition.z);
        rightClouds.transform.localPosition = new Vector3((newCameraSize * .5f) + 14, rightClouds.transform.localPosition.y, rightClouds.transform.localPosition.z);
    }

    void updateSkyColor()
    {
        DateTime systemTime = System.DateTime.Now;

        Color skyColor = nightSky.color;
        // Hours 7 through 20 end with alpha 0.
        if (systemTime.Hour > 6 && systemTime.Hour < 21)
        {
            if (systemTime.Hour == 5 && systemTime.Minute > 49)
            {
                skyColor.a = 60 - (systemTime.Minute / 10.0f);
            }
            else
            {
                skyColor.a = 0;
            }
        }
        else if (systemTime.Hour == 21 && systemTime.Minute < 11)
        {
            // From 21:00 to 21:10 the sky fades in, for example 21:05 gives alpha 0.5.
            skyColor.a = systemTime.Minute / 10.0f;
        }
        else
        {
            // The remaining times, 21:11 through 6:59, show the night sky fully opaque.
            skyColor.a = 1;
        }
        nightSky.color = skyColor;
    }



}
