using System.Collections.Generic;
using UnityEngine;

public class LineSmoother : MonoBehaviour {
    public static Vector3[] SmoothLine(Vector3[] inputPoints, float segmentSize) {
        //create animation curves
        AnimationCurve xCurve = new AnimationCurve();
        AnimationCurve yCurve = new AnimationCurve();
        AnimationCurve zCurve = new AnimationCurve();

        Keyframe[] ksX = new Keyframe[inputPoints.Length];
        Keyframe[] ksY = new Keyframe[inputPoints.Length];
        Keyframe[] ksZ = new Keyframe[inputPoints.Length];

        //create keys
        for (int i = 0; i < inputPoints.Length; i++) {
            // Keys sit at integer times, so time i is input point i and i+0.5 lies halfway to the
            // next point.
            ksX[i] = new Keyframe(i, inputPoints[i].x);
            ksY[i] = new Keyframe(i, inputPoints[i].y);
            ksZ[i] = new Keyframe(i, inputPoints[i].z);
        }

        xCurve.keys = ksX;
        yCurve.keys = ksY;
        zCurve.keys = ksZ;

        //smooth all points
        for (int i = 0; i < inputPoints.Length; i++) {
            // Equal in and out tangents remove corners at each input point.
            xCurve.SmoothTangents(i, 0);
            yCurve.SmoothTangents(i, 0);
            zCurve.SmoothTangents(i, 0);
        }

        //return evaluated points
        List<Vector3> smoothedPoints = new List<Vector3>();

        //Loop through input points
        for (int i = 0; i < inputPoints.Length; i++) {
            // Input points are kept unchanged. Only the points between them come from the curves.
            smoothedPoints.Add(inputPoints[i]);

            //if there is a next point
            if (i + 1 < inputPoints.Length) {
                //get distance between cur and next
                float distance = Vector3.Distance(inputPoints[i], inputPoints[i + 1]);

                //Get amount of segments to be inbetween points
                int segments = (int) (distance / segmentSize);

                //add clamped position to list
                for (int j = 1; j < segments; j++) {
                    float time = (float) j / (float) segments + i;

                    Vector3 evalPos = new Vector3(xCurve.Evaluate(time), yCurve.Evaluate(time), zCurve.Evaluate(time));
                    smoothedPoints.Add(evalPos);
                }
            }
        }

        return smoothedPoints.ToArray();
    }
}
