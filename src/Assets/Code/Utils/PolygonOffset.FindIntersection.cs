/*
 * Intersects two lines given by point pairs, and reports the crossing point, whether the finite
 * segments cross, and the point on each segment nearest that crossing.
 */
using UnityEngine;

public static partial class PolygonOffset {

	// Where line p1-p2 meets line p3-p4, whether the segments meet, and the closest points on the segments.
	public static void FindIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4,
		out bool lines_intersect, out bool segments_intersect,
		out Vector2 intersection, out Vector2 close_p1, out Vector2 close_p2)
	{
		Vector2 d12 = p2 - p1;
		Vector2 d34 = p4 - p3;
		float cross = d12.x * d34.y - d12.y * d34.x;
		// A zero cross product means parallel, collinear or zero-length input, and every point
		// output is then NaN.
		if (cross == 0)
		{
			lines_intersect = false;
			segments_intersect = false;
			intersection = close_p1 = close_p2 = new Vector2(float.NaN, float.NaN);
			return;
		}
		lines_intersect = true;
		Vector2 d13 = p3 - p1;
		// E.g. (0,0)-(2,0) and (1,-1)-(1,1) give cross 4 and t1 = t2 = 0.5, so the segments meet
		// at (1,0).
		float t1 = (d13.x * d34.y - d13.y * d34.x) / cross;
		float t2 = (d13.x * d12.y - d13.y * d12.x) / cross;
		intersection = p1 + d12 * t1;
		segments_intersect = t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1;
		close_p1 = p1 + d12 * Mathf.Clamp01(t1);
		close_p2 = p3 + d34 * Mathf.Clamp01(t2);
	}
}
