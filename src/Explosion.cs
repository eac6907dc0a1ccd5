/*
 * Animates a pooled explosion. Begin moves it to a target, resets the timer and picks a random
 * spin factor in [-1, 1] for each cube and each line. FixedUpdate then spins every part by an
 * angle that grows with the timer, and cubes also grow to 1 + timer in scale. cubeDirs and
 * lineDirs are read at the same positions as cubes and lines, so Begin adds one entry per part.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Explosion : MonoBehaviour
{
    public Transform[] cubes;
    public Transform[] lines;
    
    private float timer = 0;

    public float speed = 60;

    private List<float> cubeDirs = new List<float>();
    private List<float> lineDirs = new List<float>();

    public void Begin(Transform t)
    {
        transform.position = t.position;
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        timer = 0;
        cubeDirs.Clear();
        lineDirs.Clear();

        foreach (var cube in cubes)
        {
            cubeDirs.Add(Random.Range(-1.0f, 1.0f));
        }

        foreach (var obj in lines)
        {
            lineDirs.Add(Random.Range(-1.0f, 1.0f));
        }

        GetComponent<AudioSource>().Play();
    }

    public void End()
    {
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    void FixedUpdate()
    {
        for (var i = 0; i < cubes.Length; i++)
        {
            var t = cubes[i];

            // The angle is timer * 360 * dir * deltaTime * speed; with timer 0.5, dir 0.5,
            // deltaTime 0.02 and speed 60 this gives 108 degrees on each axis.
            t.rotation = Quaternion.Euler(
                timer * 360 * cubeDirs[i] * Time.deltaTime * speed,
                timer * 360 * cubeDirs[i] * Time.deltaTime * speed,
                timer * 360 * cubeDirs[i] * Time.deltaTime * speed);
            // Scale rises linearly with elapsed time, so one second after Begin each cube is twice
            // its size.
            t.localScale = new Vector3(1.0f + timer, 1.0f + timer, 1.0f + timer);
        }

        for (var i = 0; i < lines.Length; i++)
        {
            var t = lines[i];

            t.rotation = Quaternion.Euler(
                timer * 360 * lineDirs[i] * Time.deltaTime * speed,
                timer * 360 * lineDirs[i] * Time.deltaTime * speed,
                timer * 360 * lineDirs[i] * Time.deltaTime * speed);
        }

        timer += Time.deltaTime;
    }
}
