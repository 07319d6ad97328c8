/*
 * Holds a target object and a particle effect for other code to read.
 */
using UnityEngine;

public class TeleporterBehavior : MonoBehaviour {

    public GameObject target;
    public GameObject particleEffect;
}
