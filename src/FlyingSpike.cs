/*
 * Throws an object along a random arc under constant downward acceleration, spinning it in
 * proportion to its horizontal speed, and destroys it after five seconds.
 */
using UnityEngine;

public class FlyingSpike : MonoBehaviour
{
    private Vector2 moveDir;
    private float xSpeed;
    private float ySpeed;

    private void Start()
    {
        xSpeed = Random.Range(-80, 250);
        // Integer Range excludes its maximum. Horizontal speeds under 50 in magnitude are
        // re-rolled to 100–299, so the spike never goes nearly straight up.
        if (Mathf.Abs(xSpeed) < 50f)
        {
            xSpeed = Random.Range(100, 300);
        }
        ySpeed = Random.Range(550, 700);
        moveDir = new Vector2(xSpeed, ySpeed);
        Destroy(gameObject, 5f);
    }

    private void FixedUpdate()
    {
        transform.Translate(moveDir * Time.fixedDeltaTime);
        moveDir = new Vector2(xSpeed, ySpeed);
        ySpeed -= 500f * Time.fixedDeltaTime;
        transform.Rotate(Vector3.forward, xSpeed * Time.fixedDeltaTime);
    }
}
