/*
 * Scrolls each background layer against camera movement along one axis, with a strength taken from
 * the layer's own z depth. The camera position from the previous frame is kept so each Update
 * works on the camera delta.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public Transform[] backgrounds;
    /// <summary>
    /// One scale per background, taken from its z depth at Start.
    /// </summary>
    private float[] parallaxScales;
    /// <summary>
    /// Multiplied by deltaTime to give the lerp fraction applied each frame.
    /// </summary>
    public float smoothing = 1f;

    private Transform cam;
    private Vector3 previousCamPos;
    /// <summary>
    /// When true, movement follows the camera's x axis; when false, its y axis.
    /// </summary>
    public bool yDirection = false;

    void Awake()
    {
        cam = Camera.main.transform;
    }

    void Start()
    {
        previousCamPos = cam.position;

        parallaxScales = new float[backgrounds.Length];

        for (int i = 0; i < backgrounds.Length; i++)
        {
            // Negated depth: z = -2 gives scale 2, z = 0 makes the layer stand still and a
            // positive z moves the layer with the camera.
            parallaxScales[i] = backgrounds[i].position.z * -1;
        }
    }

    void Update()
    {
        for (int i = 0; i < backgrounds.Length; i++)
        {
            if (yDirection)
            {
                // Camera delta times the scale. For example, camera x from 0 to 1 with scale 2
                // gives -2, so the layer is pushed opposite the camera.
                float parallax = (previousCamPos.x - cam.position.x) * parallaxScales[i];

                float backgroundTargetPosX = backgrounds[i].position.x + parallax;

                Vector3 backgroundTargetPos = new Vector3(backgroundTargetPosX, backgrounds[i].position.y, backgrounds[i].position.z);

                // Only the lerp fraction of that shift is applied this frame.
                backgrounds[i].position = Vector3.Lerp(backgrounds[i].position, backgroundTargetPos, smoothing * Time.deltaTime);
            }
            else
            {
                float parallax = (previousCamPos.y - cam.position.y) * parallaxScales[i];

                float backgroundTargetPosY = backgrounds[i].position.y + parallax;

                Vector3 backgroundTargetPos = new Vector3(backgrounds[i].position.x, backgroundTargetPosY, backgrounds[i].position.z);

                backgrounds[i].position = Vector3.Lerp(backgrounds[i].position, backgroundTargetPos, smoothing * Time.deltaTime);
            }
        }

        // Stored after all layers so every layer uses the same delta this frame.
        previousCamPos = cam.position;
    }
}
