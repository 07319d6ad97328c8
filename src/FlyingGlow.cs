/*
 * Moves a glow in a straight line from its position at Init to a target over one second,
 * re-reading the target each frame. It then asks PointsHandler to show a point and destroys
 * itself, waiting frame by frame while no PointsHandler exists.
 */
using UnityEngine;

public class FlyingGlow : MonoBehaviour
{
    private float flightStartTime;
    private float glowFlyDuration = 1f;
    private Vector3 flightStartPos;
    private Transform target;

    public void Init(Transform setTarget)
    {
        flightStartTime = Time.timeSinceLevelLoad;
        flightStartPos = transform.position;
        target = setTarget;
    }

    private void Update()
    {
        float t = (Time.timeSinceLevelLoad - flightStartTime) / glowFlyDuration;
        if (t < 1)
        {
            transform.position = Vector3.Lerp(flightStartPos, target.transform.position, t);
        }
        else
        {
            //point animation
            if (PointsHandler.instance != null)
            {
                PointsHandler.instance.showPoint();
                Destroy(gameObject);
            }
        }
    }
}
