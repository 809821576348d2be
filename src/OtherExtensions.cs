/*
 * Counts a transform's ancestors by walking up its parents; a root returns 0.
 */
using UnityEngine;

public static class OtherExtensions {
	public static int ChildDepth(this Transform t)
	{
		int depth = 0;
		for(var child = t; child.parent != null; child = child.parent)
		{
			depth += 1;
		}
		return depth;
	}
}
