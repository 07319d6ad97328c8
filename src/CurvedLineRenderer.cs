/*
 * Each frame, collects the world positions of every CurvedLinePoint below this object, in
 * hierarchy order, smooths them, and replaces the points of the attached LineRenderer with the
 * result.
 */
using UnityEngine;

/*
 * Draws a smoothed line through the positions of its CurvedLinePoint children
 */
[RequireComponent(typeof(LineRenderer))]
public class CurvedLineRenderer : MonoBehaviour
{
    public float lineSegmentSize = 0.15f;

    public void Update()
    {
        CurvedLinePoint[] linePoints = GetComponentsInChildren<CurvedLinePoint>();
        Vector3[] linePositions = new Vector3[linePoints.Length];
        for (int i = 0; i < linePoints.Length; i++)
        {
            linePositions[i] = linePoints[i].transform.position;
        }

        // lineSegmentSize goes to LineSmoother, which computes the smoothed positions; this
        // component only gathers points and hands the result to the renderer.
        Vector3[] smoothedPoints = LineSmoother.SmoothLine(linePositions, lineSegmentSize);

        LineRenderer line = GetComponent<LineRenderer>();
        line.positionCount = smoothedPoints.Length;
        line.SetPositions(smoothedPoints);
    }
}
