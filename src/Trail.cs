/*
 * Draws a ribbon behind this object as a mesh on a separate GameObject. Each unpaused Update adds
 * a left and right vertex around the current position once it has moved more than
 * vertexDistanceMin from the last center point, drops pairs older than lifeTime, optionally
 * narrows aged pairs, and rebuilds the mesh. Three linked lists hold the centers and both edges in
 * step, newest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Trail : MonoBehaviour {

	public ObjectPool colliderPool;
	public Material trailMaterial;

	public Color beginColor;
	public Color endColor;
	public float colorRandomRange = .2f;
	public bool randomizeColor = false;

	public float lifeTime = 1f;
	public float changeTime = .5f;

	public float widthStart = 1f;
	public float widthEnd = 1f;
	public float widthRandomRange = .05f;
	public bool randomizeWidth = false;

	public float vertexDistanceMin = .1f;

	public Vector3 renderDirection = new Vector3(0f, 1f, 0f);

	public bool colliderEnabled = true;
	public bool pausing = false;

	private Transform trans;
	private Mesh mesh;

	private LinkedList<Vector3> centerPositions;
	private LinkedList<Vertex> leftVertices;
	private LinkedList<Vertex> rightVertices;

	/// <summary>
	/// Mesh arrays keyed by their length, handed back by GetMeshData whenever a rebuild needs the
	/// same size.
	/// </summary>
	private Dictionary<int, Vector3[]> verticesDict = new Dictionary<int, Vector3[]>();
	private Dictionary<int, Vector2[]> uvsDict = new Dictionary<int, Vector2[]>();
	private Dictionary<int, int[]> trianglesDict = new Dictionary<int, int[]>();
	private Dictionary<int, Color[]> colorsDict = new Dictionary<int, Color[]>();

	//Collider object stuff
	private LinkedList<GameObject> collidersGO;

	void Awake() {

		// The mesh object sits at the origin with unit scale, so the world positions written into
		// it are drawn where they were recorded.
		GameObject go = new GameObject(
			"Trail" + gameObject.name,
			typeof(MeshRenderer),
			typeof(MeshFilter)
		);

		go.transform.localScale = new Vector3(1f, 1f, 1f);

		mesh = go.GetComponent<MeshFilter>().mesh = new Mesh();
		go.GetComponent<MeshRenderer>().material = trailMaterial;
		trans = transform;

		centerPositions = new LinkedList<Vector3>();
		// This unpaired seed point gives TryAddVertices a reference to measure from and keeps
		// centerPositions one longer than the edge lists, so it never empties.
		centerPositions.AddFirst(trans.position);

		leftVertices = new LinkedList<Vertex>();
		rightVertices = new LinkedList<Vertex>();

		collidersGO = new LinkedList<GameObject>();
	}

	void Update() {
		if (!pausing) {
			// The non-short-circuit | makes removal run even when a vertex was added.
			bool meshChanged = TryAddVertices() | TryRemoveVertices();

			if (meshChanged) {
				if (widthStart != widthEnd) {
					SetVertexWidths();
				}
				SetMesh();
			}
		}
	}

	private bool TryAddVertices() {
		bool meshChanged = false;

		if ((centerPositions.First.Value - trans.position).sqrMagnitude > vertexDistanceMin * vertexDistanceMin) {
			Vector3 directionOfTrail = (trans.position - centerPositions.First.Value).normalized;
			// Its length is the sine of the angle between movement and renderDirection, so moving
			// along renderDirection puts both edges on the center.
			Vector3 widthVector = Vector3.Cross(renderDirection, directionOfTrail);

			Vector3 lv = trans.position + widthVector * -widthStart * .5f;
			Vector3 rv = trans.position + widthVector * widthStart * .5f;

			leftVertices.AddFirst(
				new Vertex(
					lv,
					trans.position,
					(lv - trans.position).normalized
				)
			);

			rightVertices.AddFirst(
				new Vertex(
					rv,
					trans.position,
					(rv - trans.position).normalized
				)
			);

			centerPositions.AddFirst(trans.position);

			meshChanged = true;
		}

		return meshChanged;
	}

	private bool TryRemoveVertices() {
		bool meshChanged = false;

		LinkedListNode<Vertex> currentLNode = leftVertices.Last;
		// The oldest pair is last; all three lists lose one entry together so they stay aligned.
		while (currentLNode != null && currentLNode.Value.TimeAlive > lifeTime) {
			leftVertices.RemoveLast();
			currentLNode = leftVertices.Last;
			rightVertices.RemoveLast();
			centerPositions.RemoveLast();

			meshChanged = true;
		}

		return meshChanged;
	}

	private void SetVertexWidths() {
		LinkedListNode<Vertex> leftCurrent = leftVertices.First, rightCurrent = rightVertices.First;
		float deltaWidth = widthStart - widthEnd, deltaTime = lifeTime - changeTime;

		while (leftCurrent != null) {
			Vertex lVertex = leftCurrent.Value, rVertex = rightCurrent.Value;

			if (lVertex.TimeAlive > changeTime) {
				// Width falls linearly from widthStart at changeTime to widthEnd at lifeTime; with
				// start 1, end 0, change 0.5 and life 1, a pair aged 0.75 gets 1 - 1 * (0.25 /
				// 0.5) = 0.5.
				float width = widthStart - deltaWidth * ((lVertex.TimeAlive - changeTime)/deltaTime);

				if (randomizeWidth) {
					width += UnityEngine.Random.Range(-widthRandomRange, widthRandomRange);
				}

				// Each side is offset by half the width from its stored center.
				float newWidth = width * .5f;

				lVertex.AdjustWidth(newWidth);
				rVertex.AdjustWidth(newWidth);
			}

			leftCurrent = leftCurrent.Next;
			rightCurrent = rightCurrent.Next;
		}
	}

	private T[] GetMeshData<T>(int key, Dictionary<int, T[]> dict) {
		if (dict.ContainsKey(key))
			return dict[key];
		return dict[key] = new T[key];
	}

	private void SetMesh() {
		if (centerPositions.Count < 2)
			return;

		Vector3[] vertices = GetMeshData(centerPositions.Count * 2, verticesDict);
		Vector2[] uvs = GetMeshData(centerPositions.Count * 2, uvsDict);
		int[] triangles = GetMeshData((centerPositions.Count - 1) * 6, trianglesDict);
		Color[] colors = GetMeshData(centerPositions.Count * 2, colorsDict);

		LinkedListNode<Vertex> leftCurrent = leftVertices.First;
		LinkedListNode<Vertex> rightCurrent = rightVertices.First;
		// Age span from the newest to the oldest pair, used to scale each vertex's age into the u
		// coordinate.
		float totalLifeTime = leftVertices.Last.Value.TimeAlive - leftVertices.First.Value.TimeAlive;

		for (int i1 = 0; i1 < leftVertices.Count; i1++) {
			Vertex lVertex = leftCurrent.Value, rVertex = rightCurrent.Value;
			int i2 = i1 * 2;
			
			vertices[i2 + 0] = lVertex.Position;
			vertices[i2 + 1] = rVertex.Position;

			float distance = lVertex.TimeAlive / totalLifeTime;

			uvs[i2 + 0] = new Vector2(distance, 0f);
			uvs[i2 + 1] = new Vector2(distance, 1f);

			// Index 0 is the newest pair, so the head gets beginColor; randomizing changes alpha
			// only.
			Color color = Color.Lerp(beginColor, endColor, (float)i1 / leftVertices.Count);
			if (randomizeColor) {
				color.a += UnityEngine.Random.Range(-colorRandomRange, colorRandomRange);
			}

			colors[i2 + 0] = color;
			colors[i2 + 1] = color;

			// Each later pair closes a quad with the previous one: for i1 = 1 the indices are 0,
			// 1, 3 and 0, 3, 2.
			if (i1 > 0) {
				int i = (i1 - 1) * 6;
				triangles[i + 0] = i2 - 2;
				triangles[i + 1] = i2 - 1;
				triangles[i + 2] = i2 + 1;

				triangles[i + 3] = i2 - 2;
				triangles[i + 4] = i2 + 1;
				triangles[i + 5] = i2 + 0;
			}

			leftCurrent = leftCurrent.Next;
			rightCurrent = rightCurrent.Next;
		}

		// Clearing first keeps Unity from checking the old triangle indices against a shorter
		// vertex array.
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.colors = colors;
	}

	/// <summary>
	/// An edge point that keeps its center and unit direction, so AdjustWidth can move it without
	/// recomputing the trail direction.
	/// </summary>
	private class Vertex {
		private Vector3 centerPosition;
		private Vector3 derivedDirection;
		private float creationTime;

		public Vertex(Vector3 position, Vector3 centerPosition, Vector3 derivedDirection) {
			Position = position;
			this.centerPosition = centerPosition;
			this.derivedDirection = derivedDirection;
			creationTime = Time.time;
		}

		public Vector3 Position { get; private set; }

		/// <summary>
		/// Computed from Time.time on each read, so ages need no per-frame update.
		/// </summary>
		public float TimeAlive {
			get { return Time.time - creationTime; }
		}

		public void AdjustWidth(float width) {
			Position = centerPosition + derivedDirection * width;
		}
	}
}
