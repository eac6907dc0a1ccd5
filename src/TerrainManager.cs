/*
 * Lines up count terrain pieces along z from terrainBase, terrainPieceSize apart, and gives each
 * RepeatObject settings so they loop past the camera. Instances are created on the first call, and
 * every reset re-rolls the heights.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainManager : MonoBehaviour {

    public GameObject terrainPrefab;
    public Transform terrainBase;
    public Transform cameraTransform;

    public int count = 10;

    public int terrainPieceSize = 41;
    public float minScale = 200f;
    public float maxScale = 350f;

    private List<GameObject> terrainObjects = new List<GameObject>();

    public void ResetTerrain() {

        if (terrainObjects.Count == 0) {
            for (int i = 0; i < count; i++) {
                terrainObjects.Add(Instantiate(terrainPrefab));
            }
        }

        Debug.Log("ResetTerrain");
        for (int i=0; i<count; i++) {
            GameObject go = terrainObjects[i];
            go.transform.position = terrainBase.position + new Vector3(0f, 0f, i*terrainPieceSize);
            RepeatObject repeatObject = go.GetComponent<RepeatObject>();
            repeatObject.cameraTransform = cameraTransform;
            repeatObject.count = count;
            repeatObject.size = terrainPieceSize;
            repeatObject.distanceFromCamera = terrainPieceSize;

            // foreach over a Transform visits only direct children. Only those tagged TerrainPiece
            // get a random y scale between minScale and maxScale.
            foreach(Transform t in go.transform) {
                if (t.gameObject.tag == "TerrainPiece") {
                    Vector3 scale = t.localScale;
                    scale.y = Random.Range(minScale, maxScale);
                    t.localScale = scale;
                }
            }
        }


    }

    // Use this for initialization
    void Start () {
        ResetTerrain();


    }

    // Update is called once per frame
    void Update () {
		
	}
}
