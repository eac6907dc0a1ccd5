/*
 * Drives the player ship through its Rigidbody each physics step. It holds forward speed at
 * stageVelocity, steers from the static input fields that SteerArrow and TiltButton set, and pulls
 * the ship toward lane centres. While tilt is held it pushes the ship toward an outer lane or the
 * centre. It pins height except during a jump and sets the ship's roll and the camera explicitly.
 * Hitting an object tagged Obstacle triggers game over, and touching a JumpPad trigger launches a
 * jump.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour {

    public float WORLD_ARC_RADIUS;
    public float WORLD_ARC_Z_FACTOR;

    public Camera camera;

    public Vector3 cameraOffset;

    private Vector3 myPosition;
    private Vector3 myCameraPosition;

    private Vector3 velocity;

    public float SHIP_ACCELERATION = 20f;
    public float SHIP_BREAK_ACCELERATION = 30f;
    public float SHIP_STEER_SPEED = 20f;
    public float SHIP_FRICTION = 10f;
    public float stageSteerAcceleration = 100f;
    public float stageVelocity = 40f;
    public float shipY;

    [System.NonSerialized]
    public int score;
    public Text scoreText;

    public GameManager gameManager;

    private Rigidbody body;
    private bool isTilting;
    private bool isJumping;
    private float tiltTimer;
    public float tiltTime = 0.25f;

    public Transform playerStart;

    // Use this for initialization
    void Start () {

        myPosition.y = 0.5f;

        myCameraPosition = myPosition + cameraOffset;
        body = GetComponent<Rigidbody>();
        transform.position = playerStart.transform.position;

        body.velocity = new Vector3(0f, 0f, stageVelocity);
        score = 0;
    }

    public void ResetPlayer() {
        transform.position = playerStart.transform.position;
        body.velocity = new Vector3(0f, 0f, stageVelocity);
        body.angularVelocity = new Vector3(0f, 0f, 0f);
        score = 0;
    }

    void FixedUpdate() {

        // Angular velocity is zeroed every step and rotation is set at the end, so collisions
        // never spin the ship.
        body.angularVelocity = new Vector3(0f, 0f, 0f);
        myPosition = transform.position;

        float moveX = AndroidInputManager.horizontalAxis;
        float moveY = 0f;
        // Minimum and maximum are both stageVelocity, so forward speed is held at it.
        Move(moveX, moveY, stageVelocity, stageVelocity);

        myCameraPosition = myPosition + cameraOffset;
        // The camera stays centred on x. Its look-at point uses 40% of the ship's x, so it turns
        // only partway toward the ship.
        myCameraPosition.x = 0f;
        Vector3 lookAtPos = myPosition;
        lookAtPos.x = lookAtPos.x * 0.4f;
        camera.transform.LookAt(lookAtPos);
        camera.transform.position = myCameraPosition;

        Vector3 vel = body.velocity;

        float currX = transform.position.x;

        // Ceil, divide, floor, clamp. Example, with a lane width of 4: x = 5.3 gives 6 / 4 = 1.5,
        // which floors to lane 1.
        float currLane = Mathf.Floor(Mathf.Ceil(currX) / RoadParameters.ROAD_LANE_WIDTH);
        currLane = Mathf.Clamp(currLane, -2, 2);

        float lanePos = currLane * RoadParameters.ROAD_LANE_WIDTH;
        // Tilting ignores steering. Moving right from lane 1 targets lane 2, moving left from lane
        // -1 targets lane -2, and any other lane ±1 targets the centre. Speed is proportional to
        // the remaining distance.
        if (isTilting) {
            moveX = 0f;
            if (vel.x > 0f && currLane == 1f) {
                currLane = 2f;
            } else if (vel.x < 0f && currLane == -1f) {
                currLane = -2f;
            } else if (Mathf.Abs(currLane) == 1f) {
                currLane = 0f;
            }

            lanePos = currLane * RoadParameters.ROAD_LANE_WIDTH;
            vel.x = RoadParameters.ROAD_LANE_WIDTH * (lanePos - currX) * 2f;
        }

        if (moveX == 0f) {
            // With no steering input, the ship is pulled toward lanePos. Beyond one lane width the
            // push is clamped, within that the raw distance is added, and within 0.05 nothing is
            // added.
            float distToCenter = lanePos - currX;

            if (Mathf.Abs(distToCenter) > RoadParameters.ROAD_LANE_WIDTH) {
                vel.x += RoadParameters.ROAD_LANE_WIDTH * Mathf.Clamp(distToCenter, -0.5f, 0.5f);
            } else if (Mathf.Abs(distToCenter) > 0.05f) {
                vel.x += distToCenter;
            }
        }

        // Past 2.2 lane widths, further outward steering has its x velocity cancelled.
        if (body.position.x >= (2.2f * RoadParameters.ROAD_LANE_WIDTH) && moveX > 0.0f) {
            vel.x = 0.0f;

        } else if (body.position.x <= (-2.2f * RoadParameters.ROAD_LANE_WIDTH) && moveX < 0.0f) {
            vel.x = 0.0f;
        }

        body.velocity = vel;

        // Outside a jump, height is pinned to shipY. Landing is detected once the ship is falling
        // at or below shipY, and the next step pins it again.
        if (!isJumping) {
            Vector3 pos = body.position;
            pos.y = shipY;
            body.position = pos;

            Vector3 vel2 = body.velocity;
            vel2.y = 0f;
            body.velocity = vel2;
        } else {

            if (body.velocity.y < 0) {
                if (body.position.y <= shipY) {
                    isJumping = false;
                }
            }
        }

        bool tilt = AndroidInputManager.tiltButton;

        float tiltAngle = -20f * (moveX / 1f);
        if (isTilting) {

            // Both pressing and releasing tilt restart tiltTimer, so each change eases in over
            // tiltTime.
            if (!tilt) {
                isTilting = false;
                tiltTimer = tiltTime;
            }
            
        } else {

            if (tilt) {
                isTilting = true;
                tiltTimer = tiltTime;
            }

        }

        // Example with tiltTime 0.25: 0.1 s after pressing, the timer is 0.15, giving 0.6, flipped
        // to 0.4, which adds 24 degrees.
        float percentStart = tiltTimer / tiltTime;

        if (isTilting) {
            percentStart = 1f - percentStart;
        }

        // The extra roll is negative in the left lanes and positive otherwise. Mathf.Min caps only
        // the positive side at 60.
        tiltAngle += percentStart * (currLane < 0.0f ? -60f : 60f);

        body.rotation = Quaternion.Euler(0f, 0f, Mathf.Min(tiltAngle, 60f));
        tiltTimer -= Time.deltaTime;
        tiltTimer = Mathf.Max(tiltTimer, 0f);

    }

    // Update is called once per frame
    void Update () {

        // Keyboard shortcuts: E forces game over and C jumps.
        if (Input.GetKeyDown(KeyCode.E)) {
            //test game over
            gameManager.DoGameOver();
            return;
        }

        if (Input.GetKeyDown(KeyCode.C)) {
            DoJump();
        }

        scoreText.text = score.ToString();
    }

    private void DoJump() {
        body.velocity = new Vector3(body.velocity.x, 20f, body.velocity.z);
        isJumping = true;
    }

    /// <summary>
    /// Bends z onto an arc of radius WORLD_ARC_RADIUS minus y. The angle is z times
    /// WORLD_ARC_Z_FACTOR, and x is unchanged.
    /// </summary>
    private Vector3 WorldToRenderTransform(Vector3 worldPos) {
        float arcZDist = WORLD_ARC_RADIUS - worldPos.y;

        float arcZ = worldPos.z * WORLD_ARC_Z_FACTOR;

        Vector3 renderPos = worldPos;
        renderPos.z = Mathf.Cos(arcZ) * arcZDist;
        renderPos.y = Mathf.Sin(arcZ) * arcZDist;

        return renderPos;
    }

    /// <summary>
    /// Below minVel, moveY is forced to 0.1 so the ship accelerates. Friction applies when not
    /// accelerating or when over maxVel, then z is clamped to maxVel. x velocity eases toward moveX
    /// times SHIP_STEER_SPEED.
    /// </summary>
    private void Move(float moveX, float moveY, float minVel, float maxVel) {
        Vector3 v = body.velocity;

        if (v.z < minVel) {
            moveY = 0.1f;
        }

        float dt = Time.deltaTime;

        v.z += moveY * SHIP_ACCELERATION * dt;

        if ((moveY <= 0.0f && v.z > 0.0f) || v.z > maxVel) {
            v.z -= SHIP_FRICTION * dt;
        }

        float x = moveX * SHIP_STEER_SPEED;
        v.z = Mathf.Min(v.z, maxVel);
        v.x = Interp(v.x, x, stageSteerAcceleration, dt);

        body.velocity = v;

    }


    /// <summary>
    /// Steps c toward t by a·dt and returns t instead of overshooting. Example: c 0, t 20, a 100,
    /// dt 0.02 gives 2.
    /// </summary>
    private float Interp(float c, float t, float a, float dt) {
        if (c == t) {
            return t;
        }

        float dir = Mathf.Sign(t - c);
        c += a * dir * dt;
        return dir == Mathf.Sign(t - c) ? c : t;
    }

    void OnCollisionEnter(Collision c) {

        if (c.gameObject.tag == "Obstacle") {
            // The isGameOvering check keeps repeated hits from starting game over again.
            if (!gameManager.isGameOvering)
                gameManager.DoGameOver();
        }
    }

    void OnTriggerEnter(Collider c) {

        if (c.gameObject.tag == "JumpPad") {
            DoJump();
        }
    }
}
