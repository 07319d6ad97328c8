/*
 * Scrolls the renderer's main texture by scrollSpeed per second each frame; the Repeat wrap set in
 * Start makes the offset tile rather than clamp.
 */
using UnityEngine;

public class UVAnimationHandler : MonoBehaviour
{
    [SerializeField]
    private Vector2 scrollSpeed;
    [SerializeField]
    private Renderer renderer;

    void Start()
    {
        renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
    }

    void Update()
    {
        renderer.material.mainTextureOffset += scrollSpeed * Time.deltaTime;
    }
}
