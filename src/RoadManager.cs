/*
 * Builds one road mesh in code and lays count segments end to end along z, each size units long,
 * with RepeatObject recycling them past the camera. Start must build the mesh before ResetRoad
 * assigns it. Segments are created on the first ResetRoad call, and later calls only reposition
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : MonoBehaviour {

    public GameObject roadSegmentPrefab;
    public Transform cameraTransform;
    
    public float roadHeight = -0.5f;
    public int count = 30;
    public int size = 24;

    private List<GameObject> roadSegments = new List<GameObject>();

    private Mesh roadStraightMesh;

    /// <summary>
    /// The mesh is 5 units wide locally. ResetRoad scales x by ROAD_LANE_WIDTH, so one local unit
    /// spans one lane width.
    /// </summary>
    private Mesh BuildRoadStraightMesh() {

        float roadWidth = 5f;

        float roadLeftEdge = -roadWidth / 2f;
        float roadRightEdge = roadWidth / 2f;

        MeshBuilder builder = new MeshBuilder(new Mesh());

        // Road Surface
        builder.Begin(MeshTopology.Triangles);
        builder.AddQuad(
                new Vector3(roadLeftEdge, 0f, 0f),
                new Vector3(roadRightEdge, 0f, 0f),
                new Vector3(roadRightEdge, 0f, size),
                new Vector3(roadLeftEdge, 0, size),
                Vector3.up, Color.white);
        builder.End();

        // Lines on Edge
        builder.Begin(MeshTopology.Triangles);

        // Edge lines are one-unit strips 0.1 wide at offsets 0 and ROAD_LANE_COUNT from the left
        // edge, raised 0.05 so they sit above the surface.
        for (int i = 0; i < size; i++) {
            for (int j = 0; j < RoadParameters.ROAD_LANE_COUNT + 1; j++) {
                if (j == 0 || j == RoadParameters.ROAD_LANE_COUNT) {
                    float lineWidth = 0.1f;
                    builder.AddQuad(
                        new Vector3(roadLeftEdge + j - lineWidth / 2.0f, 0.05f, i),
                        new Vector3(roadLeftEdge + j + lineWidth / 2.0f, 0.05f, i),
                        new Vector3(roadLeftEdge + j + lineWidth / 2.0f, 0.05f, i + 1),
                        new Vector3(roadLeftEdge + j - lineWidth / 2.0f, 0.05f, i + 1),
                        Vector3.up, Color.white);

                }
            }
        }

        builder.End();

        // Dashes in the middle
        builder.Begin(MeshTopology.Lines);
        for (int i = 0; i < size; i++) {
            for (int j = 0; j < RoadParameters.ROAD_LANE_COUNT; j++) {
                // Even rows only, so dashes alternate one unit drawn and one unit gap. j > 0 skips
                // the outer edge.
                if (i % 2 == 0 && j > 0) {
                    builder.AddLine(
                        new Vector3(roadLeftEdge + j, 0.05f, i),
                        new Vector3(roadLeftEdge + j, 0.05f, i + 1),
                        Color.white);
                }
            }
        }
        builder.End();

        return builder.GetMesh();
    }

    public void ResetRoad() {
        if (roadSegments.Count == 0) {
            for (int i = 0; i < count; i++) {
                roadSegments.Add(Instantiate(roadSegmentPrefab));
            }
        }

        for (int i = 0; i < count; i++) {
            GameObject go = roadSegments[i];
            RepeatObject repeatObject = go.GetComponent<RepeatObject>();
            MeshFilter meshFilter = go.GetComponent<MeshFilter>();
            go.transform.position = new Vector3(0f, roadHeight, i * size);
            
            go.transform.localScale = new Vector3(RoadParameters.ROAD_LANE_WIDTH, 1f, 1f);
            repeatObject.cameraTransform = cameraTransform;
            repeatObject.count = count;
            repeatObject.size = size;
            // A segment jumps ahead once the camera is a full segment length past its start.
            repeatObject.distanceFromCamera = size;

            meshFilter.mesh = roadStraightMesh;
        }        
    }

    // Use this for initialization
    void Start () {
        roadStraightMesh = BuildRoadStraightMesh();
        ResetRoad();
    }

    // Update is called once per frame
    void Update () {
	}
}
