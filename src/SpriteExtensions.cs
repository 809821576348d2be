/*
 * Fades a Renderer's material colour or a SpriteRenderer's colour to a target colour, or to a
 * target alpha keeping the current RGB, over seconds of game time. The coroutines run on the
 * YieldHelper instance rather than on the faded object, and the returned Coroutine can be yielded
 * on to wait for the end.
 */
using UnityEngine;
using System.Collections;

public static class SpriteExtensions {
	public static Coroutine Fade(this Renderer renderer, Color color, float time)
	{
		return YieldHelper.StartCoroutine(FadeOverTime(renderer, color, time));
	}
	public static Coroutine Fade(this Renderer renderer, float alpha, float time)
	{
		Color target = renderer.material.color;
		target.a = alpha;
		return renderer.Fade(target,time);
	}
	static IEnumerator FadeOverTime(Renderer renderer, Color color, float time)
	{
		Color startCol = renderer.material.color;
		float startT = Time.time;
		float currentT = 0;
		// The fade stops early when the renderer is destroyed. A time of 0 never enters the loop,
		// so the colour is set at once after it.
		while(currentT < time && renderer != null)
		{
			// Elapsed time is taken from Time.time since the start, so with time 2 and 0.5 seconds
			// passed the colour is a quarter of the way from start to target.
			currentT = Time.time - startT;
			renderer.material.color = Color.Lerp(startCol, color, Mathf.Clamp01(currentT/time));
			yield return null;
		}
		if(renderer != null)
			renderer.material.color = color;
	}
	//sprites
	public static Coroutine Fade(this SpriteRenderer renderer, Color color, float time)
	{
		return YieldHelper.StartCoroutine(FadeOverTime(renderer, color, time));
	}
	public static Coroutine Fade(this SpriteRenderer renderer, float alpha, float time)
	{
		Color target = renderer.color;
		target.a = alpha;
		return renderer.Fade(target,time);
	}
	static IEnumerator FadeOverTime(SpriteRenderer renderer, Color color, float time)
	{
		Color startCol = renderer.color;
		float startT = Time.time;
		float currentT = 0;
		while(currentT < time && renderer != null)
		{
			currentT = Time.time - startT;
			renderer.color = Color.Lerp(startCol, color, Mathf.Clamp01(currentT/time));
			yield return null;
		}
		if(renderer != null)
			renderer.color = color;
	}
}
