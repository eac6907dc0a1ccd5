/*
 * Each frame, moves the object so it sits distance ahead of viewPoint along Z, leaving X and Y
 * unchanged, so the starfield travels with the viewer.
 */
using UnityEngine;

public class InfiniteStarfield : MonoBehaviour
{
    public Transform viewPoint;
    public float distance;
    
    void Start()
    {
		
    }
	
    void Update()
    {
        Debug.Log(viewPoint.position.z + distance);
		
        transform.position = new Vector3(transform.position.x, transform.position.y, viewPoint.position.z + distance);
    }
}
