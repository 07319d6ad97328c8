/*
 * Forwards this head collider's trigger contacts to PlayerController by tag: balloons, enemies,
 * and walls or destructables each go to their own handler, and other tags are ignored.
 */
using UnityEngine;

public class EluheadHandler : MonoBehaviour {
    [SerializeField] PlayerController playerController;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "Balloon") {
            playerController.OnBallonHit(other);
        }

        if (other.tag == "Enemy") {
            playerController.OnEnemyHit(other);
        }

        if (other.tag == "Wall" || other.tag == "Destructable") {
            playerController.OnWallHit(other);
        }
    }
}
