using UnityEngine;

public static class ColorExtensions
{
	/// <summary>
	/// A copy of the colour with its alpha replaced.
	/// </summary>
	public static Color WithAlpha(this Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}
}
