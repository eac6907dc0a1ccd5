/*
 * Pushes its Rigidbody along +Z with a constant force every frame.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        GetComponent<Rigidbody>().AddForce(0, 0, 1.5f);
    }
}
