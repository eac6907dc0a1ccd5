using UnityEngine;

public class TrailPiece : MonoBehaviour
{
    /// <summary>
    /// Only stores owner; Start and Update do nothing.
    /// </summary>
    public GameObject owner;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
