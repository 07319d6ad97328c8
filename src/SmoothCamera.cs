/*
 * Follows the player with a damped camera at the static offset smoothCameraOffsetTarget, and adds
 * a decaying random shake after shakeIt. Once the game has ended in a loss, it swaps objects and
 * the background color a single time, then stops moving for good.
 */
using UnityEngine;

public class SmoothCamera : MonoBehaviour
{
    public static Vector2 smoothCameraOffsetTarget;
    protected float smoothCameraYPos;

    public float smoothTime = 0.5f;
    protected float smoothextraYViewTime = 0.5f;
    protected float cameraVelocityY = 0.5f;
    protected Vector3 velocity = Vector3.zero;

    private float shake = 0f;

    public GameObject losescreenHideObject;
    public GameObject losescreenFX;
    public Color loseScreenCameraColor;
    private bool loseScreenHandled;

    // Update is called once per frame
    void Update()
    {
        if (loseScreenHandled) { return; }
        if (PlayerController.instance.gameEnded && GameManager.instance.lost)
        {
            loseScreenHandled = true;
            losescreenHideObject.SetActive(false);
            losescreenFX.SetActive(true);
            Camera.main.backgroundColor = loseScreenCameraColor;
            return;
        }
            Vector3 targetPos = PlayerController.instance.transform.TransformPoint(new Vector3(SmoothCamera.smoothCameraOffsetTarget.x, SmoothCamera.smoothCameraOffsetTarget.y, -10f));

        transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, smoothTime);
        if (shake > 0)
        {
            transform.position = transform.position + Random.insideUnitSphere * GlobalVariables.instance.cameraShakeStrength;
            // Shake starts at 1 and falls by deltaTime / cameraShakeDuration each frame, so it
            // lasts about cameraShakeDuration seconds; a duration of 0.5 removes 2 per second and
            // ends in about half a second.
            shake -= Time.deltaTime * 1/ GlobalVariables.instance.cameraShakeDuration;
        }
        else
        {
            shake = 0f;
        }
    }

    public void shakeIt()
    {
        shake = 1f;
    }
}
