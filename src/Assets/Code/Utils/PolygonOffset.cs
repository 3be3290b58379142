using UnityEngine;

public static partial class PolygonOffset {

	/// <summary>
	/// Moves each vertex by intersecting its two neighbouring edges after both are shifted sideways
	/// by offset. The sign of offset and the winding order decide which way the outline moves. The
	/// output has the same length and order as the input.
	/// </summary>
	public static Vector2[] GetEnlargedPolygon(Vector2[] old_points, float offset)
	{
		int num_points = old_points.Length;
		Vector2[] new_points = new Vector2[num_points];
		for (int i = 0; i < num_points; i++)
		{
			// Find the new location for point i.

			// Get the points that define the edges on either side of point i.
			int i1 = i - 1;
			// Wraps around so point 0 takes the last point as its previous neighbour.
			if (i1 < 0) i1 += num_points;
			int i2 = (i + 1) % num_points;
			
			// Move the points by the offset.
			Vector2 v1 = new Vector2(old_points[i].x - old_points[i1].x, old_points[i].y - old_points[i1].y);
			v1.Normalize();
			v1 *= offset;
			// Rotating the scaled edge direction by 90 degrees gives a perpendicular of length
			// offset. For example, edge (3,0) with offset 2 gives v1 (2,0) and normal (0,2).
			Vector2 normal1 = new Vector2(-v1.y, v1.x);
			
			Vector2 pa1 = new Vector2(old_points[i1].x + normal1.x, old_points[i1].y + normal1.y);
			Vector2 pa2 = new Vector2(old_points[i].x + normal1.x, old_points[i].y + normal1.y);
			
			// Move the second edge's points.
			Vector2 v2 = new Vector2(old_points[i2].x - old_points[i].x, old_points[i2].y - old_points[i].y);
			v2.Normalize();
			v2 *= offset;
			Vector2 normal2 = new Vector2(-v2.y, v2.x);
			
			Vector2 pb1 = new Vector2(old_points[i].x + normal2.x, old_points[i].y + normal2.y);
			Vector2 pb2 = new Vector2(old_points[i2].x + normal2.x, old_points[i2].y + normal2.y);
			
			// See where the shifted lines intersect.
			bool lines_intersect, segments_intersect;
			Vector2 intersection, close1, close2;
			FindIntersection(pa1, pa2, pb1, pb2,
				out lines_intersect, out segments_intersect,
				out intersection, out close1, out close2);
			
			// Set point i's new position.
			new_points[i] = intersection;
		}
		
		return new_points;
	}
}
