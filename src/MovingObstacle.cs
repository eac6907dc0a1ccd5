/*
 * Moves the obstacle back and forth along X between leftX and rightX at speed units per second,
 * starting in a random direction.
 */
using UnityEngine;

public class MovingObstacle : MonoBehaviour
{
    public float leftX;
    public float rightX;

    public float speed;

    float dir;

    void Start()
    {
        // With int arguments Random.Range excludes the maximum, so it returns 0 or 1, giving each
        // direction equal odds.
        dir = Random.Range(0, 2) == 1 ? -1 : 1;
    }

    void FixedUpdate()
    {
        var p = transform.position;
        
        p.x += speed * Time.deltaTime * dir;
        transform.position = p;
        
        // The direction flips only once a bound is reached or passed, so the obstacle can
        // overshoot by up to one step.
        if (dir == 1)
        {
            if (transform.position.x >= rightX)
            {
                dir = -1;
            }
        }
        else
        {
            if (transform.position.x <= leftX)
            {
                dir = 1;
            }
        }
    }
}
