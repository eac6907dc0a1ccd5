/*
 * Spawns the obstacle course ahead of the player from object pools, one obstacle per frame at
 * most, whenever the spawn cursor currentZ is within distanceFromPlayer of the player and fewer
 * than stageCount obstacles have been placed this stage. PlaceObstacle chooses a lane and kind,
 * may add a jump pad with diamonds, and carries the state lastWasJump, numberNoJumps and
 * lastPlacement over to the next call. A jump pad makes the next obstacle a full-width wall, so
 * the jump is needed. When the stage count is reached the checkpoint is shown. StageAdvance and
 * ResetObstacles reset the counters and move currentZ so spawning can resume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleManager : MonoBehaviour {

    public float leftX;
    public float middleX;
    public float rightX;
    public float obstY;
    public float checkpointY;
    public float distance;
    public float distanceFromPlayer;

    public ObjectPool obstPool;
    public ObjectPool middleHolePool;
    public ObjectPool jumpPadPool;
    public ObjectPool movingObstaclePool;
    public ObjectPool diamondPool;

    public Player player;

    public Transform cameraTransform;

    public int stageCount = 20;
    public int stageRequiredNoJumps = 4;
    public float movingObstacleSpeed = 7f;

    public float leftJumpPadX = -7.9f;
    public float rightJumpPadX = 7.9f;

    public int minStageForJumps = 1;
    public int minStageForMoving = 2;

    public Checkpoint checkpoint;

    public float currentZ;
    public bool generateOnDemand;

    private const float DEFAULT_WIDTH = 11.5f;
    private const float SMALL_WIDTH = 6f;
    private const float FULL_WIDTH = 18.5f;

    public int currentObstacleCount;
    public int lastPlacement;
    public bool lastWasJump;
    public bool lastWasMoving;
    public int numberNoJumps;

    /// <summary>
    /// Lays three diamonds along the jump arc. z is currentZ before PlaceObstacle advances it, and
    /// the z offsets grow with the stage. Example: distance 30, stage 2, z 100 gives diamonds at z
    /// 148, 170 and 208.
    /// </summary>
    private void PlaceDiamondsAfterJump(float x, float z) {

        for (int i=0; i<3; i++) {

            float diamondX = 0f;
            float diamondY = 0f;
            float diamondZ = 0f;

            // above jumppad
            if (i==0) {
                diamondX = x;
                diamondY = 18f;
                diamondZ = z + distance + GameManager.instance.stage * 9f;
            } // above middle obstacle
            else if (i==1) {
                diamondX = middleX;
                diamondY = 22f;
                diamondZ = z + distance*2f + GameManager.instance.stage * 5f;
            } // above opposite jumppad
            else if (i==2) {
                // PlaceJumpPad only passes leftJumpPadX or rightJumpPadX, so this equality picks
                // the pad on the other side.
                diamondX = x == leftJumpPadX ? rightJumpPadX : leftJumpPadX;
                diamondY = 17f;
                diamondZ = z + distance*3f + GameManager.instance.stage * 9f;
            }

            GameObject go = diamondPool.Obtain();
            go.transform.position = new Vector3(diamondX, diamondY, diamondZ);

        }

    }

    // place a jumppad above the left or right lane
    private void PlaceJumpPad(int placement) {
        // Placement 0 or 2 puts the pad on that lane's side. Any other value, such as the middle
        // lane 1, picks a side at random.
        float x = 0f;

        if (placement == 0) {
            x = leftJumpPadX;
        } else if (placement == 2) {
            x = rightJumpPadX;
        } else {
            if (Random.Range(0, 2) == 1) {
                x = leftJumpPadX;
            } else {
                x = rightJumpPadX;
            }
        }

        GameObject padGameObject = jumpPadPool.Obtain();
        // The pad shares its z with the obstacle PlaceObstacle is about to place at currentZ +
        // distance.
        padGameObject.transform.position = new Vector3(x, checkpointY, currentZ + distance);
        PlaceDiamondsAfterJump(x, currentZ);
        // The pad returns to jumpPadPool when it passes the camera. The diamonds above get no such
        // setup here.
        RemoveOffscreen r = padGameObject.GetComponent<RemoveOffscreen>();
        r.cameraTransform = cameraTransform;
        r.pool = jumpPadPool;
    }

    /// <summary>
    /// A jump needs all of these: the stage is at least minStageForJumps, a coin flip succeeds, the
    /// previous obstacle was not a jump, at least stageRequiredNoJumps obstacles without one have
    /// passed, and the stage is not in its last stageRequiredNoJumps obstacles. With 20 and 4, that
    /// means currentObstacleCount is below 16.
    /// </summary>
    private bool CanGenerateJump() {
        return GameManager.instance.stage >= minStageForJumps && Random.Range(0, 2) == 1 && 
            currentObstacleCount < stageCount - stageRequiredNoJumps && !lastWasJump && !(numberNoJumps < stageRequiredNoJumps);
    }

    // place an obstacle on either the left/middle/right lane
    // also place a jumppad above that obstacle
    private void PlaceObstacle() {

        GameObject obstGameObject = null;
        ObjectPool pool = obstPool;
        float x = 0f;
        
        // The integer Random.Range excludes its max, so the result is 0, 1 or 2. From
        // minStageForJumps on, the next step forces the middle lane half the time, so the middle
        // gets a 2/3 chance.
        int placement = Random.Range(0, 3);
        lastWasMoving = false;

        if (GameManager.instance.stage >= minStageForJumps && Random.Range(0, 2) == 1) {
            placement = 1;
        }

        // force a jump!
        if (lastWasJump) {
            // This is the wall after a jump pad. It does not count toward numberNoJumps.
            x = middleX;
            obstGameObject = obstPool.Obtain();
            obstGameObject.transform.localScale = new Vector3(FULL_WIDTH, obstGameObject.transform.localScale.y, obstGameObject.transform.localScale.z);
            lastWasJump = false;
        } else {
            numberNoJumps++;

            // force very first obstacle to have jump to ensure user understands you can jump!
            if (GameManager.instance.stage == minStageForJumps && currentObstacleCount == 0) {
                x = middleX;
                obstGameObject = obstPool.Obtain();
                obstGameObject.transform.localScale = new Vector3(SMALL_WIDTH, obstGameObject.transform.localScale.y, obstGameObject.transform.localScale.z);
                PlaceJumpPad(Random.Range(0, 2) == 1 ? 0 : 2);
                lastWasJump = true;
                numberNoJumps = 0;
            } else if (GameManager.instance.stage == minStageForMoving && currentObstacleCount == 0) {
                x = middleX;
                pool = movingObstaclePool;
                obstGameObject = movingObstaclePool.Obtain();
                obstGameObject.GetComponent<MovingObstacle>().speed = movingObstacleSpeed;
                lastWasMoving = true;
            } else {
                switch (placement) {
                    //left lane
                    case 0:
                        x = leftX;
                        obstGameObject = obstPool.Obtain();
                        obstGameObject.transform.localScale = new Vector3(DEFAULT_WIDTH, obstGameObject.transform.localScale.y, obstGameObject.transform.localScale.z);
                        break;

                    //middle lane
                    case 1:
                        //random chance to create a jumppad
                        x = middleX;
                        // Even when CanGenerateJump refuses, the obstacle has already come from
                        // obstPool and gets the default width.
                        if (Random.Range(0, 2) == 1) {
                            //create jump pad
                            obstGameObject = obstPool.Obtain();
                            if (CanGenerateJump()) {
                                obstGameObject.transform.localScale = new Vector3(SMALL_WIDTH, obstGameObject.transform.localScale.y, obstGameObject.transform.localScale.z);
                                // The pad goes on the side of the previous obstacle's lane, or on
                                // a random side if that lane was the middle.
                                PlaceJumpPad(lastPlacement);
                                lastWasJump = true;
                                numberNoJumps = 0;
                            } else {
                                obstGameObject.transform.localScale = new Vector3(DEFAULT_WIDTH, obstGameObject.transform.localScale.y, obstGameObject.transform.localScale.z);
                            }

                        } else if (Random.Range(0, 2) == 1 && GameManager.instance.stage >= minStageForMoving) {
                            pool = movingObstaclePool;
                            obstGameObject = movingObstaclePool.Obtain();
                            obstGameObject.GetComponent<MovingObstacle>().speed = movingObstacleSpeed;
                            lastWasMoving = true;
                        } else {
                            pool = middleHolePool;
                            obstGameObject = middleHolePool.Obtain();
                        }

                        break;

                    //right lane
                    case 2:
                        x = rightX;
                        obstGameObject = obstPool.Obtain();
                        obstGameObject.transform.localScale = new Vector3(DEFAULT_WIDTH, obstGameObject.transform.localScale.y, obstGameObject.transform.localScale.z);
                        break;
                }
            }

        }

        Obstacle obstacle = obstGameObject.GetComponent<Obstacle>();
        // Pooled objects are reused, so per-use fields are reset on every spawn.
        obstacle.contributedToScore = false;
        obstacle.player = player;
        RemoveOffscreen removeOffscreen = obstGameObject.GetComponent<RemoveOffscreen>();
        removeOffscreen.cameraTransform = cameraTransform;
        // Each obstacle is handed back to the pool it came from when it goes offscreen.
        removeOffscreen.pool = pool;

        // The obstacle goes one distance past the cursor, then the cursor moves to it, so
        // obstacles are spaced exactly distance apart.
        obstGameObject.transform.position = new Vector3(x, obstY, currentZ + distance);

        currentZ += distance;
        currentObstacleCount++;

        // The checkpoint sits two spacings past the last obstacle. From here Update stops spawning
        // until currentObstacleCount is reset.
        if (currentObstacleCount == stageCount) {
            checkpoint.gameObject.SetActive(true);
            checkpoint.transform.position = new Vector3(0f, checkpointY, currentZ + distance * 2f);
            checkpoint.activated = false;
            checkpoint.UpdateMaterial();
        }

        // This stores the rolled placement, which in the forced branches may differ from the lane
        // actually used.
        lastPlacement = placement;
    }

    private void Clear() {
        obstPool.Clear();
        middleHolePool.Clear();
        jumpPadPool.Clear();
        movingObstaclePool.Clear();
        diamondPool.Clear();
    }

    public void StageAdvance() {
        // The coroutine is started by its name.
        StartCoroutine("StageAdvanceCoroutine");
    }

    public IEnumerator StageAdvanceCoroutine() {
        // Waits until the obstacle, hole and jump pad pools have no active objects, that is, until
        // RemoveOffscreen has returned them all.
        while (obstPool.activeCount > 0 || middleHolePool.activeCount > 0 || jumpPadPool.activeCount > 0) {
            yield return null;
        }

        numberNoJumps = 0;
        currentObstacleCount = 0;
        // Leaves a gap of eight spacings before the next stage's first obstacle.
        currentZ += distance * 8f;
        generateOnDemand = true;
    }

    public void ResetObstacles() {
        Clear();
        currentObstacleCount = 0;
        numberNoJumps = 0;
        //give it some breathing capacity before spawning...
        currentZ = player.transform.position.z + distance * 8f;
        generateOnDemand = true;
        Debug.Log("ResetObstacles");
    }

    void OnEnable () {
    }

    // Use this for initialization
    void Start () {
        ResetObstacles();

    }
	
	// Update is called once per frame
	void Update () {
        if (generateOnDemand && currentObstacleCount < stageCount) {
            if (currentZ - player.transform.position.z <= distanceFromPlayer) {
                PlaceObstacle();
            }
        }

    }

}
