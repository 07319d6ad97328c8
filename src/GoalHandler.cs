/*
 * Runs the rainbow flight at the end of a level. fly lays coins along the waypoint path, but only
 * when the stored progress for the current scene is 0, then starts the player after
 * rainbowStartDelay. getPathLength sums the segment lengths from this object through the waypoints
 * and divides them by the coin count to get the spacing. placeCoins precomputes every coin
 * position and schedules one spawn every 0.1 seconds. Update then moves the player from waypoint
 * to waypoint at rainbowPathSpeed, flips the face at each waypoint, and stops at the last one.
 */
using UnityEngine;

public class GoalHandler : MonoBehaviour
{
	[SerializeField]
	private GameObject keyCoinPrefab;
	[SerializeField]
	private GameObject boltCoinPrefab;
	[SerializeField]
	private GameObject particleEffect;

	public int keyCoinAmount = 5;
	public int boltCoinAmount = 5;
	public string pathID;
	[SerializeField]
	private Transform[] waypoints;
	private GameObject testFlightObj;

	private GameObject coinSpawnObj;
    bool placingCoins=false;
	int coinsPlaced=0;

	int totalCoins=0;

	bool playerReady;
	private float pathLength;
    float[] pathLengthParts;
    float distanceBetweenCoins;

	Vector3 currentSpawnPos;
	int currentWayPoint;
    Vector2[] spawnPositions;
	// Use this for initialization
	private void Start ()
	{
		// From here on boltCoinAmount holds both counts, e.g. 5 + 5 = 10, and every coin along the
		// path is spawned as a bolt coin.
		boltCoinAmount += keyCoinAmount;



	}


	public void fly ()
	{
		if (GlobalAppData.instance.levelProgress [Application.loadedLevel] == 0) {
			getPathLength ();
		}
		Invoke ("startPlayerMoving", GlobalVariables.instance.rainbowStartDelay);

	}

	public void startPlayerMoving()
	{
		PlayerController.instance.rainbow ();

		playerReady = true;
	}

    private void spawnCoins()
    {
        spawnBoltCoin();

    }
   
    private void spawnBoltCoin()
    {
        // Each invoked spawn takes the next precomputed position, so coins appear in path order.
        Vector2 v = spawnPositions[coinsPlaced];
        boltCoinAmount--;
        Instantiate(boltCoinPrefab, v, Quaternion.identity,transform);
        coinsPlaced++;
        Debug.Log("spawnBoltCoin: " + coinsPlaced);
    }

	
    private void getPathLength()
    {
        // Entry 0 is the distance from this object to the first waypoint, and entry i is the
        // distance from waypoint i-1 to waypoint i.
        pathLengthParts = new float[waypoints.Length];
        for (int i = 0; i < waypoints.Length; i++)
        {
            float length = 0;
            if (i == 0)
            {
                length = Vector2.Distance(transform.position, waypoints[0].position);
            }
            else
            {
                length = Vector2.Distance(waypoints[i].position, waypoints[i-1].position);
            }
            pathLengthParts[i]=length;
            pathLength += length;
        }
		totalCoins = boltCoinAmount;
		// The spacing is the total length over the coin count, e.g. a 20-unit path with 10 coins
		// puts the coins 2 units apart.
		distanceBetweenCoins = pathLength / totalCoins;
        placeCoins();
		

    }

    private void placeCoins()
    {
		currentSpawnPos = transform.position;

        int pathIndex = 0;
		// Tracks the distance still left in the current segment before the next coin step.
		float remainingDistanceInSequence = pathLengthParts [pathIndex];
		float distFromWP = 0;
        spawnPositions = new Vector2[totalCoins];
        for (int i = 0; i < totalCoins; i++)
        {
            // When a step overruns the current segment, the leftover distance carries into the
            // next one. After the last segment the index is clamped, so later coins continue from
            // the last coin along the final direction.
            remainingDistanceInSequence -= distanceBetweenCoins;
            if (remainingDistanceInSequence < 0)
            {
                pathIndex++;
                if (pathIndex >= pathLengthParts.Length)
                {
                    pathIndex--;
                }
                else
                {
                    // Starting distFromWP behind the waypoint means the spacing step below lands
                    // the coin exactly the overshoot past it. For example, with spacing 2 and 1
                    // unit left, the remainder becomes -1, distFromWP becomes 1, and the coin sits
                    // 1 unit into the new segment.
                    distFromWP = distanceBetweenCoins + remainingDistanceInSequence;
                    remainingDistanceInSequence += pathLengthParts[pathIndex];
                    currentSpawnPos = waypoints[pathIndex - 1].position;
                    currentSpawnPos -= ((waypoints[pathIndex].position - waypoints[pathIndex - 1].position).normalized * distFromWP);
                }
            }
            if (pathIndex == 0)
            {
                // The first segment's direction runs from this object toward the first waypoint.
                currentSpawnPos +=(waypoints[pathIndex].position - transform.position).normalized * distanceBetweenCoins;
            }
            else
            {
                currentSpawnPos += (waypoints[pathIndex].position - waypoints[pathIndex - 1].position).normalized * distanceBetweenCoins;
            }
            spawnPositions[i] = currentSpawnPos;
            Debug.Log(i + "/" + totalCoins);
            // Spawns are staggered, e.g. coin 3 appears after 0.3 seconds.
            Invoke("spawnCoins", i * 0.1f);
        }
    }
    // Update is called once per frame
    void Update ()
	{
		if (playerReady) {
			// MoveTowards caps each step at speed × deltaTime, so the player never passes the
			// target waypoint.
			PlayerController.instance.transform.position = Vector3.MoveTowards (PlayerController.instance.transform.position, waypoints [currentWayPoint].position, GlobalVariables.instance.rainbowPathSpeed * Time.deltaTime);
			// Coming within 0.5 units counts as reaching the waypoint.
			if (Vector3.Distance (PlayerController.instance.transform.position, waypoints [currentWayPoint].position) < 0.5f) {
				currentWayPoint++;
                if (currentWayPoint >= waypoints.Length)
                {
                    playerReady = false;
                    // After the last waypoint the player is snapped exactly onto it, and the
                    // movement stops.
                    PlayerController.instance.transform.position = waypoints[currentWayPoint - 1].position;
                }
                else
                {
                    // The flying face is flipped when the next waypoint lies to the left of the
                    // player.
                    PlayerController.instance.eluFaceManager.flipFlyingElu(waypoints[currentWayPoint].position.x - PlayerController.instance.transform.position.x < 0);
                }
				
			}
		}
	}
}
