using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class AudioExtensions
{
	// The fade running on each source, so a new fade replaces the old one instead of fighting it.
	static Dictionary<AudioSource, IEnumerator> _volumeFades = new Dictionary<AudioSource, IEnumerator>();
	static Dictionary<AudioSource, IEnumerator> _pitchFades = new Dictionary<AudioSource, IEnumerator>();

	/// <summary>
	/// Fades the volume to targetVolume over time (scaled) seconds. The fade runs on the shared
	/// YieldHelper, so the caller need not wait for it; it stops early when the source is destroyed.
	/// </summary>
	public static Coroutine Fade(this AudioSource source, float targetVolume, float time)
	{
		return StartFade(_volumeFades, source, FadeOverTime(source, targetVolume, time, false));
	}

	/// <summary>
	/// Fades the pitch to targetPitch over time (scaled) seconds. A negative pitch means the
	/// current pitch, as FadeSource reads a negative volume.
	/// </summary>
	public static Coroutine FadePitch(this AudioSource source, float targetPitch, float time)
	{
		if (targetPitch < 0f) targetPitch = source.pitch;
		return StartFade(_pitchFades, source, FadeOverTime(source, targetPitch, time, true));
	}

	static Coroutine StartFade(Dictionary<AudioSource, IEnumerator> running, AudioSource source, IEnumerator fade)
	{
		IEnumerator previous;
		if (running.TryGetValue(source, out previous))
		{
			YieldHelper.StopCoroutine(previous);
		}
		running[source] = fade;
		return YieldHelper.StartCoroutine(fade);
	}

	static IEnumerator FadeOverTime(AudioSource source, float target, float time, bool pitch)
	{
		Dictionary<AudioSource, IEnumerator> running = pitch ? _pitchFades : _volumeFades;
		IEnumerator self = null;
		running.TryGetValue(source, out self);

		float start = pitch ? source.pitch : source.volume;
		float t = 0;
		// A time of 0 sets the value at once.
		while (source != null)
		{
			t = Mathf.MoveTowards(t, time, Time.deltaTime);
			float value = time > 0f ? Mathf.Lerp(start, target, t / time) : target;
			if (pitch) source.pitch = value;
			else source.volume = value;
			if (t >= time) break;
			yield return null;
		}

		if (running.ContainsKey(source) && running[source] == self)
		{
			running.Remove(source);
		}
	}
}
