/*
 * Moves an object against a reference object's displacement since Awake, scaled by parallaxFactor.
 */
using UnityEngine;

public class ParallaxMovement : MonoBehaviour
{
    Vector3 startPos;
    Vector3 startOffset;

    public GameObject referenceObject;
    public float parallaxFactor;

    void Awake()
    {
        // Read in Awake, so referenceObject must be assigned before the object wakes.
        startOffset = referenceObject.transform.position;
        startPos = transform.position;
    }

    void Update()
    {
        Vector3 cameraMoveVector = (startOffset - referenceObject.transform.position);
        // For example, a reference moving +4 on x with a factor of 0.5 shifts the object by -2.
        transform.position = startPos + cameraMoveVector * parallaxFactor;
    }
}
