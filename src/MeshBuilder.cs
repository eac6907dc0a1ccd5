/*
 * Collects vertices, normals, colors and indices in lists and writes them into one wrapped Mesh.
 * Each Begin/End pair adds a submesh with its own topology and index list. Vertex data is not
 * cleared between submeshes, so earlier indices stay valid. The expected order is Begin, Add
 * calls, End, possibly more Begin/End pairs, and then GetMesh, which clears every list and returns
 * the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshBuilder
{
    // Reuses a single mesh instead of creating a new Mesh
    // every frame for the road, exploded parts of the player
    // and the grid.

    private Mesh mesh;
    private MeshTopology topology;
    private int subMeshCount;

    public List<Vector3> vertices = new List<Vector3>();
    public List<int>     indices = new List<int>();
    public List<Vector3> normals = new List<Vector3>();
    public List<Color> colors = new List<Color>();

    public MeshBuilder(Mesh mesh)
    {
        this.mesh = mesh;
    }

    public void Begin(MeshTopology t)
    {
        topology = t;
        // Each Begin adds one submesh; End writes to index subMeshCount - 1, so the second
        // Begin/End pair fills submesh 1.
        mesh.subMeshCount = ++subMeshCount;
        indices.Clear();
    }

    public void End()
    {
        // The full vertex, normal and color arrays are uploaded on each End, so a later submesh
        // can index vertices added for an earlier one.
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.colors = colors.ToArray();
        mesh.SetIndices(indices.ToArray(), topology, subMeshCount - 1);
    }

    public void AddQuad(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, Vector3 normal, Color color)
    {
        // Indices are offset by the vertex count before adding, so a second quad, starting at 4,
        // uses 4,7,5 and 5,7,6.
        var indexStart = vertices.Count;

        vertices.Add(p1);
        vertices.Add(p2);
        vertices.Add(p3);
        vertices.Add(p4);

        // Triangle 1
        indices.Add(indexStart + 0);
        indices.Add(indexStart + 3);
        indices.Add(indexStart + 1);

        // Triangle 2
        indices.Add(indexStart + 1);
        indices.Add(indexStart + 3);
        indices.Add(indexStart + 2);
        
        // Each vertex gets one normal and one color, which keeps all three lists the same length
        // as the Mesh arrays require.
        normals.Add(normal);
        normals.Add(normal);
        normals.Add(normal);
        normals.Add(normal);

        colors.Add(color);
        colors.Add(color);
        colors.Add(color);
        colors.Add(color);
    }

    public void AddTriangle(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 normal, Color color)
    {
        var indexStart = vertices.Count;

        vertices.Add(p1);
        vertices.Add(p2);
        vertices.Add(p3);

        // Reversing this winding order would turn the face to the opposite side for backface
        // culling.
        indices.Add(indexStart + 0);
        indices.Add(indexStart + 2);
        indices.Add(indexStart + 1);
        
        normals.Add(normal);
        normals.Add(normal);
        normals.Add(normal);

        colors.Add(color);
        colors.Add(color);
        colors.Add(color);
    }
    
    public void AddTriangle(Vector3 p1, Vector3 p2, Vector3 p3, Color color)
    {
        // The normal is derived from the corners: for (0,0,0), (1,0,0) and (0,0,1), the cross
        // product of (1,0,0) and (0,0,1) is (0,-1,0).
        AddTriangle(p1, p2, p3, CalculateNormal(p1,p2, p3), color);
    }

    public void AddLine(Vector3 p1, Vector3 p2, Color color)
    {
        var indexStart = vertices.Count;

        vertices.Add(p1);
        vertices.Add(p2);

        indices.Add(indexStart + 0);
        indices.Add(indexStart + 1);
        
        // Lines get a fixed up normal so the normals list stays aligned with the vertices.
        normals.Add(Vector3.up);
        normals.Add(Vector3.up);
        colors.Add(color);
        colors.Add(color);
    }

    public Mesh GetMesh()
    {
        vertices.Clear();
        normals.Clear();
        colors.Clear();
        indices.Clear();

        return mesh;
    }

    private static Vector3 CalculateNormal(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        Vector3 v1 = p2 - p1;
        Vector3 v2 = p3 - p1;
        Vector3 normal = Vector3.Cross(v1, v2);
            
        // Collinear points give a zero cross product, and normalized then returns the zero vector.
        return normal.normalized;
    }
}
