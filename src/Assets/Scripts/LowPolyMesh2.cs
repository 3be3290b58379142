/*
 * Draws a 60 by 24 tile background chosen at random and animates trails along per-tile-type
 * circuit paths. Generate fills tiles and builds the mesh. Start loads the paths and starts a
 * coroutine that, every 0.1 to 0.3 seconds, picks a tile near the player (or the grid centre
 * without a level). It chains tile-local paths across neighbouring tiles into one route and moves
 * a trail object along it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(MeshFilter))]
public class LowPolyMesh2 : MonoBehaviour
{
	public TextAsset[] backgrounds;

	[HideInInspector]
	public LevelController level;

	[HideInInspector]
	public GameObject circuitTrailPrefab;

	[HideInInspector]
	public float gridSpacing;

	public TextAsset circuitPathData;

	[HideInInspector]
	public Vector2[][][] circuitPaths;

	[HideInInspector]
	public byte[,] tiles;

	private void Start()
	{
		InitCircuitPaths();
	}

	public void Generate()
	{
		Rebuild();
	}

	private byte[,] LoadBackgroundTiles(byte[] data)
	{
		// The data is row-major, 60 bytes per row and 24 rows, so it needs at least 1440 bytes;
		// each byte is a tile type indexing 64 path sets and an 8 by 8 atlas.
		byte[,] arr = new byte[60, 24];

		int idx = 0;
		for (int y = 0; y < 24; y++)
			for (int x = 0; x < 60; x++)
				arr[x, y] = data[idx++];

		return arr;
	}

	private void InitCircuitPaths()
	{
		if (circuitPathData == null)
			return;

		// The stream holds, for each of 64 tile types, a path count byte, then per path a length
		// byte and that many x,y byte pairs; byte 255 becomes exactly 1, which MoveToNextTile
		// treats as an edge.
		circuitPaths = new Vector2[64][][];

		byte[] data = circuitPathData.bytes;
		int idx = 0;

		for (int i = 0; i < 64; i++)
		{
			int count = data[idx++];
			circuitPaths[i] = new Vector2[count][];

			for (int j = 0; j < count; j++)
			{
				int pathLength = data[idx++];
				circuitPaths[i][j] = new Vector2[pathLength];

				for (int pt = 0; pt < pathLength; pt++)
				{
					circuitPaths[i][j][pt].x = data[idx++] / 255f;
					circuitPaths[i][j][pt].y = data[idx++] / 255f;
				}
			}
		}

		// tiles must already be set here, since the coroutine's first pass reads it at once.
		StartCoroutine(AnimatePathTrails());
	}

	private IEnumerator AnimatePathTrails()
	{
		int radius = 10;

		while (true)
		{
			int cx, cy;
			if (level == null)
			{
				cx = tiles.GetLength(0) / 2;
				cy = tiles.GetLength(1) / 2;
			}
			else
			{
				cx = level.player.x;
				cy = level.player.y;
			}

			// Random.Range on ints excludes the upper bound, so x spans cx-10 to cx+9.
			int x = UnityEngine.Random.Range(cx - radius, cx + radius);
			int y = UnityEngine.Random.Range(cy - radius, cy + radius);

			if (x >= 0 && x < tiles.GetLength(0) && y >= 0 && y < tiles.GetLength(1))
			{
				if (level == null || level[x, y].CanBeOccupied(false, false))
				{
					// Have to flip y here because our tiles and circuits are 24, flip
					List<Vector2> path = GetCircuitPath(x, 23 - y);
					if (path != null)
						StartCoroutine(AnimatePathTrail(path));
				}
			}

			yield return new WaitForSeconds(UnityEngine.Random.Range(.1f, .3f));
		}
	}

	private IEnumerator AnimatePathTrail(List<Vector2> path)
	{
		// This undoes the row flip and shifts by half a unit, one point per frame.
		for (int i = 0; i < path.Count; i++)
		{
			Vector2 v = path[i];
			v.y = (23 - v.y) + .5f;
			v.x -= .5f;
			path[i] = v;
			yield return null;
		}

		float[] dist = new float[path.Count - 1];
		for (int i = 0; i < path.Count - 1; i++)
		{
			dist[i] = Vector2.Distance(path[i], path[i + 1]);
			yield return null;
		}

		float curDist = 0f;
		int curIdx = 0;

		GameObject trail = UnityEngine.Object.Instantiate(circuitTrailPrefab, transform);
		Transform tr = trail.transform;
		float speed = UnityEngine.Random.Range(6f, 9f);

		// curDist is the distance into the current segment, and leftover carries into the next;
		// zero-length segments are skipped since 0 >= 0. With segments 1 and 2, speed 8 and a 0.2
		// s frame, curDist 1.6 passes segment 0 and lerps 0.3 along segment 1.
		while (curIdx < dist.Length)
		{
			curDist += Time.deltaTime * speed;

			while (curIdx < dist.Length && curDist >= dist[curIdx])
			{
				curDist -= dist[curIdx];
				curIdx++;
			}

			if (curIdx >= dist.Length)
				break;

			tr.localPosition = Vector2.Lerp(path[curIdx], path[curIdx + 1], curDist / dist[curIdx]);

			yield return null;
		}

		Destroy(trail, .5f);
	}

	public List<Vector2> GetCircuitPath(int x, int y)
	{
		List<Vector2> output = new List<Vector2>();

		Vector2? prevPath = null;
		HashSet<Vector2> visited = new HashSet<Vector2>();

		// Each pass takes a path entering where the last one left, offsets it by the tile origin
		// and steps to the neighbour its end touches. It stops on no match, a repeated end, an
		// interior end, or leaving the grid.
		do
		{
			Vector2[] path = FindTilePath(x, y, prevPath);

			if (path == null)
				break;

			Vector2 prev = new Vector2(gridSpacing * x, gridSpacing * y);

			Vector2 end = prev + path.Last();

			if (visited.Contains(end))
				break;

			visited.Add(end);

			for (int i = 0; i < path.Length; i++)
			{
				Vector2 v = prev + path[i];
				if (output.Count == 0 || v != output.Last())
					output.Add(v);
			}

			prevPath = MoveToNextTile(ref x, ref y, path.Last());
		} while (prevPath != null && x >= 0 && x < tiles.GetLength(0) && y >= 0 && y < tiles.GetLength(1));

		// Routes of two or fewer points are dropped, which leaves AnimatePathTrail at least two
		// segments.
		if (output.Count > 2)
			return output;

		return null;
	}

	private Vector2? MoveToNextTile(ref int x, ref int y, Vector2 pt)
	{
		// Edges are tested left, bottom, right, top, so corner (0,0) moves left; an exit at (1,
		// 0.4) increments x and enters the next tile at (0, 0.4).
		if (pt.x <= 0)
		{
			x--;
			return new Vector2(1, pt.y);
		}
		else if (pt.y <= 0)
		{
			y--;
			return new Vector2(pt.x, 1);
		}
		else if (pt.x >= 1)
		{
			x++;
			return new Vector2(0, pt.y);
		}
		else if (pt.y >= 1)
		{
			y++;
			return new Vector2(pt.x, 0);
		}

		return null;
	}

	private Vector2[] FindTilePath(int x, int y, Vector2? pt)
	{
		byte b = tiles[x, y];

		int numPathsInTile = circuitPaths[b].Length;
		List<Vector2[]> list = new List<Vector2[]>();
		for (int i = 0; i < numPathsInTile; i++)
		{
			Vector2[] potentialPath = circuitPaths[b][i];

			// With no entry point, every path is offered both ways, and a path whose ends both
			// match is listed twice.
			if (pt == null || pt == potentialPath.First())
			{
				// Going the correct direction
				list.Add(potentialPath);
			}

			if (pt == null || pt == potentialPath.Last())
			{
				// Going the incorrect direction
				list.Add(potentialPath.Reverse().ToArray());
			}
		}

		if (list.Count == 0)
			return null;

		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	private void Rebuild()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		if (mesh == null)
			mesh = new Mesh();

		tiles = LoadBackgroundTiles(backgrounds[UnityEngine.Random.Range(0, backgrounds.Length)].bytes);
		Vector3[] verts = new Vector3[tiles.GetLength(0) * tiles.GetLength(1) * 6];
		Vector2[] uvs = new Vector2[verts.Length];
		int[] tris = new int[verts.Length];

		float space = gridSpacing;
		float half = space / 2f;

		int idx = 0;

		float uvstep = .125f;
		float uvoffset = .001953125f; // Half a pixel on a 256px texture

		// Each tile gets six unshared vertices, with triangle indices equal to vertex indices;
		// data row 23 is drawn lowest.
		for (int y = 0; y < tiles.GetLength(1); y++)
		{
			for (int x = 0; x < tiles.GetLength(0); x++)
			{
				byte type = tiles[x, tiles.GetLength(1) - y - 1];

				// The atlas is an 8 by 8 grid with rows counted from the top, so type 10 gives ux
				// 0.25 and uy 1 - 0.125 - 0.125 = 0.75.
				float ux = (type % 8) * uvstep;
				float uy = 1 - ((type / 8) * uvstep) - uvstep;

				verts[idx] = new Vector3((x * space) + half, (y * space) - half);
				tris[idx] = idx;
				uvs[idx++] = new Vector2(ux + uvstep - uvoffset, uy + uvoffset);

				verts[idx] = new Vector3((x * space) - half, (y * space) - half);
				tris[idx] = idx;
				uvs[idx++] = new Vector2(ux + uvoffset, uy + uvoffset);

				verts[idx] = new Vector3((x * space) - half, (y * space) + half);
				tris[idx] = idx;
				uvs[idx++] = new Vector2(ux + uvoffset, uy + uvstep - uvoffset);

				verts[idx] = new Vector3((x * space) + half, (y * space) + half);
				tris[idx] = idx;
				uvs[idx++] = new Vector2(ux + uvstep - uvoffset, uy + uvstep - uvoffset);

				verts[idx] = new Vector3((x * space) + half, (y * space) - half);
				tris[idx] = idx;
				uvs[idx++] = new Vector2(ux + uvstep - uvoffset, uy + uvoffset);

				verts[idx] = new Vector3((x * space) - half, (y * space) + half);
				tris[idx] = idx;
				uvs[idx++] = new Vector2(ux + uvoffset, uy + uvstep - uvoffset);
			}
		}

		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = tris;
		mesh.RecalculateNormals();
	}
}
