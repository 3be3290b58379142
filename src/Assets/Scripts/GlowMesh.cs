/*
 * Builds an eight-vertex mesh made of an inner quad ringed by four border quads, and fits it to
 * four marker transforms. UpdateVertices runs from Start and can be called again when the markers
 * move. It places the inner corners at the projected markers and pushes the outer corners out by
 * offset. It then tints the material from gradient, sampled at alpha times alphaMaster.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class GlowMesh : MonoBehaviour
{
	public Transform verticesParent;
	public Gradient gradient;
	public float offset;

	[HideInInspector]
	public float alpha;

	private Mesh mesh;
	private Material mat;
	private Transform[] children;
	private Plane plane;
	private Camera cam;
	public float alphaMaster = 1f;

	private void Start()
	{
		mesh = GetComponent<MeshFilter>().mesh;
		mat = GetComponent<MeshRenderer>().material;

		cam = GetComponentInParent<MenuController>().backgroundCamera;

		// The plane faces +z at this object's depth, and the marker rays are intersected with it.
		plane = new Plane(Vector3.forward, new Vector3(0, 0, transform.position.z));

		children = new Transform[verticesParent.childCount];
		for (int i = 0; i < children.Length; i++)
			children[i] = verticesParent.GetChild(i);

		if (mesh == null)
			mesh = new Mesh();

		// Vertices 0-3 are the corners of a unit square and 4-7 are the inner points at thirds,
		// with UVs equal to the positions.
		Vector3[] verts = new Vector3[8];
		Vector2[] uvs = new Vector2[verts.Length];
		int[] tris = new int[2 * 3 * 5];

		float third = 1f / 3;

		int idx = 0;
		int tidx = 0;

		verts[idx] = new Vector3(0, 0, 0);
		uvs[idx++] = new Vector2(0, 0);

		verts[idx] = new Vector3(1, 0, 0);
		uvs[idx++] = new Vector2(1, 0);

		verts[idx] = new Vector3(0, 1, 0);
		uvs[idx++] = new Vector2(0, 1);

		verts[idx] = new Vector3(1, 1, 0);
		uvs[idx++] = new Vector2(1, 1);

		verts[idx] = new Vector3(third, third, 0);
		uvs[idx++] = new Vector2(third, third);

		verts[idx] = new Vector3(third * 2, third, 0);
		uvs[idx++] = new Vector2(third * 2, third);

		verts[idx] = new Vector3(third, third * 2, 0);
		uvs[idx++] = new Vector2(third, third * 2);

		verts[idx] = new Vector3(third * 2, third * 2, 0);
		uvs[idx++] = new Vector2(third * 2, third * 2);

		// The five quads of two triangles each are the bottom, right, top and left borders, then
		// the centre quad 4-5-7-6.
		tris[tidx++] = 1;
		tris[tidx++] = 0;
		tris[tidx++] = 5;
		tris[tidx++] = 5;
		tris[tidx++] = 0;
		tris[tidx++] = 4;

		tris[tidx++] = 7;
		tris[tidx++] = 1;
		tris[tidx++] = 5;
		tris[tidx++] = 3;
		tris[tidx++] = 1;
		tris[tidx++] = 7;

		tris[tidx++] = 7;
		tris[tidx++] = 6;
		tris[tidx++] = 3;
		tris[tidx++] = 3;
		tris[tidx++] = 6;
		tris[tidx++] = 2;

		tris[tidx++] = 4;
		tris[tidx++] = 0;
		tris[tidx++] = 2;
		tris[tidx++] = 6;
		tris[tidx++] = 4;
		tris[tidx++] = 2;

		tris[tidx++] = 5;
		tris[tidx++] = 4;
		tris[tidx++] = 6;
		tris[tidx++] = 7;
		tris[tidx++] = 5;
		tris[tidx++] = 6;

		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = tris;
		mesh.RecalculateNormals();

		UpdateVertices();
	}

	public void UpdateVertices()
	{
		if (mesh == null)
			return;

		// The reverse is done to make a left-handed mesh by switching up the winding order

		Vector2[] target = new Vector2[4];
		Vector3[] orig = mesh.vertices;

		for (int i = 0; i < 4; i++)
		{
			// Marker i drives vertex 4+i, so verticesParent needs at least four children ordered
			// like vertices 4 to 7. Each marker goes to screen space through the background camera
			// and is cast back through the main camera onto the plane.
			Ray ray = Camera.main.ScreenPointToRay(cam.WorldToScreenPoint(children[i].transform.position));
			plane.Raycast(ray, out float dist);
			Vector3 v = ray.GetPoint(dist);

			orig[4 + i] = (Vector2)v;
		}

		target[3] = orig[4];
		target[2] = orig[5];
		target[1] = orig[7];
		target[0] = orig[6];

		target = PolygonOffset.GetEnlargedPolygon(target, offset);

		// Each enlarged point goes back to the outer corner paired with its inner source: 4 to 0,
		// 5 to 1, 7 to 3 and 6 to 2.
		orig[0 + 0] = target[3];
		orig[0 + 1] = target[2];
		orig[0 + 3] = target[1];
		orig[0 + 2] = target[0];

		mesh.vertices = orig;
		mat.SetColor("_TintColor", gradient.Evaluate(alpha * alphaMaster));
	}
}
