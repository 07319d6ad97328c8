/*
 * Offsets an object by device tilt plus a scaled share of a camera's movement since Start, using
 * multipliers from GlobalVariables. Without a camera, it follows tilt alone.
 */
using UnityEngine;

public class ParallaxBackgroundEffect : MonoBehaviour
{
    [SerializeField]
    Transform parallaxCamera;
    Vector3 startOffset;
    Vector3 startPos;

    void Start()
    {
        if(parallaxCamera!=null)
        {
            // The camera and object positions at Start are the baseline the later offsets are
            // added to.
            startOffset = parallaxCamera.transform.position;
            startPos = transform.position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (parallaxCamera != null)
        {
            Vector2 tiltMult = new Vector2(Input.acceleration.x * GlobalVariables.instance.parallaxTiltMultiplikator, Input.acceleration.y * GlobalVariables.instance.parallaxTiltMultiplikator);
            // Camera movement since Start, scaled and cut to x and y; z is kept from startPos.
            Vector2 moveMult = (Vector2)((parallaxCamera.transform.position - startOffset) * GlobalVariables.instance.parallaxMoveMultiplikator);
            Vector3 targetPos = (Vector3)(tiltMult + moveMult);
            targetPos += startPos;

            transform.position = targetPos;
        }
        else
        {
            // With no camera, only tilt is used and z is fixed at 10. For example, acceleration x
            // 0.5 with multiplier 2 puts the object at x = 1.
            transform.position = new Vector3(Input.acceleration.x * GlobalVariables.instance.parallaxTiltMultiplikator, Input.acceleration.y * GlobalVariables.instance.parallaxTiltMultiplikator, 10);
        }
    }
}
