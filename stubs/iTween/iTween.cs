// Plain stand-in for the iTween helper: a point along a smooth path through a list of nodes.
using UnityEngine;

public class iTween
{
	/// <summary>
	/// The point at percent (0..1, clamped) along a Catmull-Rom curve through every node, its
	/// ends held by repeating the first and last nodes.
	/// </summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		int last = path.Length - 1;
		if (last <= 0)
			return path[0];

		float along = Mathf.Clamp01(percent) * last;
		int section = (int)along < last ? (int)along : last - 1;
		float u = along - section;

		Vector3 a = path[section > 0 ? section - 1 : 0];
		Vector3 b = path[section];
		Vector3 c = path[section + 1];
		Vector3 d = path[section + 2 <= last ? section + 2 : last];

		return ((b * 3f - a - c * 3f + d) * (u * u * u)
			+ (a * 2f - b * 5f + c * 4f - d) * (u * u)
			+ (c - a) * u
			+ b * 2f) * 0.5f;
	}
}
