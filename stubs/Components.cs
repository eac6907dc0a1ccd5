// Stand-in for the Unity engine's built-in components and assets (Camera, Rigidbody, colliders,
// Mesh, renderers, Material, Shader, AudioSource, AudioMixer), with a plain physics step: only what
// the game's scripts, the example and the tests use. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
    }

    public enum ForceMode
    {
        Force,
        Acceleration
    }

    /// <summary>Mass 1; forces, torques and gravity are integrated in Physics.Step.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;

        Vector3 force;
        Vector3 angularAcceleration;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(float x, float y, float z)
        {
            force += new Vector3(x, y, z);
        }

        /// <summary>With ForceMode.Acceleration, an angular acceleration about the body's own axes.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularAcceleration += rotation * torque;
        }

        internal void Step(float dt)
        {
            Vector3 gravity = useGravity ? new Vector3(0f, -9.81f, 0f) : Vector3.zero;
            velocity += (force + gravity) * dt;
            position += velocity * dt;

            Vector3 w = angularVelocity + angularAcceleration * dt;
            if (w.magnitude > maxAngularVelocity)
                w = w.normalized * maxAngularVelocity;
            angularVelocity = w;
            if (w.sqrMagnitude > 0f)
                rotation = Quaternion.AngleAxis(w.magnitude * dt * 180f / (float)Math.PI, w) * rotation;

            force = Vector3.zero;
            angularAcceleration = Vector3.zero;
        }
    }

    static class Physics
    {
        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                body.Step(dt);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            Vector3 sa = transform.lossyScale, sb = other.transform.lossyScale;
            return Math.Abs(a.x - b.x) * 2f < Math.Abs(sa.x) + Math.Abs(sb.x)
                && Math.Abs(a.y - b.y) * 2f < Math.Abs(sa.y) + Math.Abs(sb.y)
                && Math.Abs(a.z - b.z) * 2f < Math.Abs(sa.z) + Math.Abs(sb.z);
        }
    }

    /// <summary>A box filling its object's world position plus or minus half its lossyScale, rotation left out.</summary>
    public class BoxCollider : Collider
    {
    }

    public class Collision
    {
        public Collision(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        public GameObject gameObject { get; private set; }
    }

    public enum MeshTopology
    {
        Triangles,
        Lines
    }

    /// <summary>Keeps copies of the arrays it is given, and per submesh its indices and topology.</summary>
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        Color[] colorArray = new Color[0];
        Vector2[] uvArray = new Vector2[0];
        readonly List<int[]> indices = new List<int[]> { new int[0] };
        readonly List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };

        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } set { normalArray = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = (Color[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }

        public int subMeshCount
        {
            get { return indices.Count; }
            set
            {
                while (indices.Count < value)
                {
                    indices.Add(new int[0]);
                    topologies.Add(MeshTopology.Triangles);
                }
                while (indices.Count > value)
                {
                    indices.RemoveAt(indices.Count - 1);
                    topologies.RemoveAt(topologies.Count - 1);
                }
            }
        }

        public int[] triangles
        {
            get { return GetIndices(0); }
            set
            {
                subMeshCount = 1;
                SetIndices(value, MeshTopology.Triangles, 0);
            }
        }

        public void SetIndices(int[] newIndices, MeshTopology topology, int submesh)
        {
            indices[submesh] = (int[])newIndices.Clone();
            topologies[submesh] = topology;
        }

        public int[] GetIndices(int submesh)
        {
            return (int[])indices[submesh].Clone();
        }

        public MeshTopology GetTopology(int submesh)
        {
            return topologies[submesh];
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            normalArray = new Vector3[0];
            colorArray = new Color[0];
            uvArray = new Vector2[0];
            subMeshCount = 1;
            indices[0] = new int[0];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Finds only the shaders it holds; gives one id per property name.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        static Shader()
        {
            foreach (var name in new[] { "Standard", "Unlit/Color", "Sprites/Default", "UI/Default" })
                shaders[name] = new Shader { name = name };
        }

        public static Shader Find(string name)
        {
            return shaders.TryGetValue(name, out var shader) ? shader : null;
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id))
                ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    /// <summary>Keeps the values set on it.</summary>
    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader)
        {
            name = shader.name;
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            return floats.TryGetValue(nameID, out var value) ? value : 0f;
        }
    }

    /// <summary>Play marks it as playing; no sound is made.</summary>
    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the values set on it.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }
}
