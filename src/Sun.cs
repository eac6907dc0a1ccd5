using UnityEngine;

public class Sun : MonoBehaviour {

    public Transform cameraTransform;
    public float distance;

    // Use this for initialization
    void Start () {
        
    }

    // Update is called once per frame
    void Update () {
        // Keeps the sun a fixed distance ahead of the camera along z only.
        Vector3 myPos = transform.position;
        myPos.z = cameraTransform.position.z + distance;

        transform.position = myPos;
    }
}
