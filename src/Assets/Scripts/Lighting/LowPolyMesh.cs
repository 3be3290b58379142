/*
 * Builds a faceted ground mesh over the level grid: Generate picks random corner depths and a
 * diagonal for each cell, then Rebuild turns every cell into two triangles with unshared vertices.
 * level must be set before Generate is called.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class LowPolyMesh : MonoBehaviour
{
	public float amount = 0.3f;
	[HideInInspector]
	public LevelController level;
	[HideInInspector]
	public float[,] depth;
	[HideInInspector]
	public int[,] seam;

	/// <summary>
	/// depth has one more entry per axis than the grid because it holds cell corners, so
	/// neighbouring cells share corner heights; seam picks each cell's diagonal as 0 or 1. Depths
	/// lie within ±amount, e.g. ±0.3 by default.
	/// </summary>
	public void Generate()
	{
		depth = new float[level.width + 1, level.height + 1];
		seam = new int[level.width, level.height];
		for (int y = 0; y <= level.height; y++)
			for (int x = 0; x <= level.width; x++)
			{
				depth[x, y] = Random.Range(-1.0f, 1.0f) * amount;
				if (x < level.width && y < level.height)
					seam[x, y] = Random.Range(0, 2);
			}
		Rebuild();
	}
	void Rebuild()
	{
		var mesh = GetComponent<MeshFilter>().mesh;
		if (mesh == null)
			mesh = new Mesh();
		// Six vertices per cell, each used once in triangles, so RecalculateNormals gives every
		// triangle its own flat normal.
		var vertices = new Vector3[level.width * level.height * 6];
		var uv = new Vector2[vertices.Length];
		var triangles = new int[vertices.Length];
		var gridSpacing = level.gridSpacing;
		var quad = gridSpacing / 2;
		var ptr = 0;
		for (int y = 0; y < level.height; y++)
			for (int x = 0; x < level.width; x++)
			{
				// Cells are centred on their grid position, with corners half a spacing away;
				// depth[x, y] is the bottom-left corner and depth[x + 1, y + 1] the top-right.
				vertices[ptr] = new Vector3(x * gridSpacing + quad, y * gridSpacing - quad, depth[x + 1, y]);
				triangles[ptr] = ptr; uv[ptr++] = new Vector2(1, 0);
				vertices[ptr] = new Vector3(x * gridSpacing - quad, y * gridSpacing - quad, depth[x, y]);
				triangles[ptr] = ptr; uv[ptr++] = new Vector2(0, 0);
				// seam 0 splits the cell along the bottom-right to top-left diagonal, and seam 1
				// along the bottom-left to top-right diagonal.
				if (seam[x, y] == 0)
				{
					vertices[ptr] = new Vector3(x * gridSpacing - quad, y * gridSpacing + quad, depth[x, y + 1]);
					triangles[ptr] = ptr; uv[ptr++] = new Vector2(0, 1);
				}
				else
				{
					vertices[ptr] = new Vector3(x * gridSpacing + quad, y * gridSpacing + quad, depth[x + 1, y + 1]);
					triangles[ptr] = ptr; uv[ptr++] = new Vector2(1, 1);
				}
				vertices[ptr] = new Vector3(x * gridSpacing + quad, y * gridSpacing + quad, depth[x + 1, y + 1]);
				triangles[ptr] = ptr; uv[ptr++] = new Vector2(1, 1);
				if (seam[x, y] == 0)
				{
					vertices[ptr] = new Vector3(x * gridSpacing + quad, y * gridSpacing - quad, depth[x + 1, y]);
					triangles[ptr] = ptr; uv[ptr++] = new Vector2(1, 0);
				}
				else
				{
					vertices[ptr] = new Vector3(x * gridSpacing - quad, y * gridSpacing - quad, depth[x, y]);
					triangles[ptr] = ptr; uv[ptr++] = new Vector2(0, 0);
				}
				vertices[ptr] = new Vector3(x * gridSpacing - quad, y * gridSpacing + quad, depth[x, y + 1]);
				triangles[ptr] = ptr; uv[ptr++] = new Vector2(0, 1);
			}
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
	}
}
