using UnityEngine;

/*
 * This class represents a single point along the path of a CurvedLineRenderer's line
 */
public class CurvedLinePoint : MonoBehaviour
{
    [HideInInspector]
    public bool showGizmo = true;    // Allows the point's gizmo to be turned off
    [HideInInspector]
    public float gizmoSize = 0.1f;   // The Gizmo is just a sphere, this is it's radius
    [HideInInspector]
    public Color gizmoColor = new Color(1f, 0f, 0f, 0.5f);

    // Draws the gizmo of the point in the editor
    void OnDrawGizmos()
    {
        if (showGizmo)
        {
            Gizmos.color = gizmoColor;
            Gizmos.DrawSphere(transform.position, gizmoSize);
        }
    }

    // Marks the CuvedLineRenderer to be updated in the editor
    void OnDrawGizmosSelected()
    {
        // The point must be a child. A root point has no parent, and this line would throw.
        CurvedLineRenderer curvedLine = transform.parent.GetComponent<CurvedLineRenderer>();    // Get the CurvedLine parent GameObject

        if(curvedLine != null)
            curvedLine.Update();    // Mark the CurvedLine to be updated
    }
}
