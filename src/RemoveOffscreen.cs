using UnityEngine;

public class RemoveOffscreen : MonoBehaviour {

    public Transform cameraTransform;
    public ObjectPool pool;

	// Use this for initialization
	void Start () {
	}

    // Update is called once per frame
    void Update () {
		// Once behind the camera, the object goes back to its pool, or is destroyed if it has no
		// pool.
		if (transform.position.z < cameraTransform.position.z) {
            if (pool != null) {
                pool.Destroy(gameObject);
            } else {
                Destroy(gameObject);
            }
        }
	}
}
