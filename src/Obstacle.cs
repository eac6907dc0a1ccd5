/*
 * Awards one point the first time the obstacle falls behind the player on Z and updates the stored
 * score at once; contributedToScore stops repeat awards.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public bool contributedToScore = false;

    public Player player;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.z < player.transform.position.z)
        {
            if (!contributedToScore)
            {
                contributedToScore = true;
                player.score++;
                PlayerScore.Update(player.score);
            }
        }
    }
}
