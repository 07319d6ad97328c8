/*
 * Scatters spawnCount random background prefabs around this object and drifts each one every frame
 * at moveSpeed along its own direction. Start fills the arrays that move and resetCloudMovements
 * index by spawnCount. A repeating invoke rescales the directions at fixed intervals.
 */
using System;
using UnityEngine;

public class BackgroundHandler : MonoBehaviour
{
    [SerializeField]
    int spawnCount = 3;
    [SerializeField]
    float moveSpeed = 1;
    [SerializeField]
    float firstSesetCloudsAfterSeconds = 60;
    [SerializeField]
    float resetCloudsAfterSeconds = 60;
    [SerializeField]
    GameObject movingObjectsRoot;
    [SerializeField]
    GameObject windObj;
    [SerializeField]
    GameObject[] movingObjectPrefabs;


    [SerializeField]
    Vector2 spawnOffset;
    GameObject[] movingObjects;
    Vector2[] movingDirections;
    Vector2 windMoveDirection;
    Vector3 windStartPos;
    void Start()
    {
        movingObjects = new GameObject[spawnCount];
        movingDirections = new Vector2[spawnCount];
        for (int a = 0; a< spawnCount; a++)
        {
            Vector2 movingObjectPosition = spawnOffset + (Vector2)transform.position;
            // Each axis is scaled by a random factor between -0.99 and 0.99, so an x of 10 lands
            // anywhere from -9.9 to 9.9.
            movingObjectPosition.x *= UnityEngine.Random.Range(-.99f,.99f);
            movingObjectPosition.y *= UnityEngine.Random.Range(-.99f, .99f);
            movingObjects[a] = Instantiate(movingObjectPrefabs[UnityEngine.Random.Range(0,movingObjectPrefabs.Length)], movingObjectPosition, Quaternion.identity) as GameObject;
            // The direction is the spawn point times factors in [-0.99, -0.5], so it points back
            // across the origin: a point at x=8 gets an x direction between -7.92 and -4.
            movingDirections[a] = movingObjectPosition;
            movingDirections[a].x *= UnityEngine.Random.Range(-.99f, -.5f);
            movingDirections[a].y *= UnityEngine.Random.Range(-.99f, -.5f);
        }

        windMoveDirection = new Vector2(0,-1);
        windStartPos = windObj.transform.position;
        // The repeat is found by method name, so it must match resetCloudMovements exactly; the
        // first call waits firstSesetCloudsAfterSeconds.
        InvokeRepeating("resetCloudMovements", firstSesetCloudsAfterSeconds, resetCloudsAfterSeconds);
    }

    void Update()
    {
        move();
    }
    void move()
    {
        for (int a = 0; a < spawnCount; a++)
        {
            // Normalizing makes the speed moveSpeed units per second whatever the vector's length;
            // Translate defaults to local space.
            movingObjects[a].transform.Translate(movingDirections[a].normalized * moveSpeed * Time.deltaTime);
        }
    }

    void resetWindPos()
    {
        windObj.transform.position = windStartPos;
    }

    void resetCloudMovements()
    {
        for(int a = 0; a < spawnCount; a++)
        {
            // Both factors are negative, so every reset flips both signs and each object reverses
            // course.
            movingDirections[a].x *= UnityEngine.Random.Range(-.99f, -.5f);
            movingDirections[a].y *= UnityEngine.Random.Range(-.99f, -.5f);
            movingDirections[a] = movingDirections[a].normalized;
        }
    }
}
