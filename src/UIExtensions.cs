/*
 * Helpers for timed UI work: calling a method by name after WaitForUnscaledSeconds.Wait, fading a
 * CanvasRenderer or CanvasGroup alpha linearly, and reading or setting a SpriteRenderer's alpha.
 * The Fade methods only return enumerators, so the caller must start them as coroutines; the
 * scaled ones stall while timeScale is zero, whereas FadeUnscaled keeps going.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class UIExtensions
{
	public static void InvokeUnscaled(this MonoBehaviour behaviour, string methodName, float time)
	{
		behaviour.StartCoroutine(_InvokeUnscaled(behaviour,methodName, time));
	}
	static IEnumerator _InvokeUnscaled(MonoBehaviour behaviour, string methodName, float time)
	{
		yield return WaitForUnscaledSeconds.Wait(time);
		behaviour.Invoke(methodName,0);
	}
	public static IEnumerator Fade(this CanvasRenderer rend, float targetAlpha, float time)
	{
		float start = rend.GetAlpha();
		float t = 0;
		// A time of 0 or less skips the loop and leaves alpha unchanged.
		while(t < time)
		{
			// MoveTowards caps t at time, so the last step lands exactly on targetAlpha: with time
			// 1 and deltaTime 0.3, t runs 0.3, 0.6, 0.9, 1.0.
			t = Mathf.MoveTowards(t,time,Time.deltaTime);
			rend.SetAlpha(Mathf.Lerp(start,targetAlpha,t/time));
			yield return null;
		}
	}
	public static IEnumerator Fade(this CanvasGroup group, float targetAlpha, float time)
	{
		if(group == null)
		{
			yield break;
		}
		float start = group.alpha;
		float t = 0;
		while(t < time && group != null)
		{
			t = Mathf.MoveTowards(t,time,Time.deltaTime);
			// The group can be destroyed mid-fade; the loop then ends, even while time stands
			// still.
			if(group != null)
			{
				group.alpha = Mathf.Lerp(start,targetAlpha,t/time);
				yield return null;
			}
		}
	}
	public static IEnumerator FadeUnscaled(this CanvasGroup group, float targetAlpha, float time)
	{
		float start = group.alpha;
		float t = 0;
		while(t < time)
		{
			t = Mathf.MoveTowards(t,time,Time.unscaledDeltaTime);
			group.alpha = Mathf.Lerp(start,targetAlpha,t/time);
			yield return null;
		}
	}
	
	public static float GetAlpha(this SpriteRenderer rend)
	{
		return rend.color.a;
	}
	public static void SetAlpha(this SpriteRenderer rend, float alpha)
	{
		Color col = rend.color;
		col.a = alpha;
		rend.color = col;
	}
}
