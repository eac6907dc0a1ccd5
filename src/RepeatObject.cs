/*
 * Leapfrogs an object forward by size × count along z once the camera is more than
 * distanceFromCamera past it, so a row of count pieces loops endlessly. It stays still during game
 * over.
 */
using UnityEngine;

public class RepeatObject : MonoBehaviour {

    public Transform cameraTransform;
    public int count;
    public int size;
    public float distanceFromCamera;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

        if (GameManager.instance.isGameOvering) {
            return;
        }

		if (cameraTransform.position.z - transform.position.z > distanceFromCamera) {
            Vector3 pos = transform.position;
            pos.z += size * count;
            transform.position = pos;

        }

	}
}
