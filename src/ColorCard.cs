using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A full-screen colour card over everything, made on first use and kept across scene loads.
/// Each call starts its own fade at once, on unscaled time, and returns it; a newer fade takes over
/// from one still running, which then ends. A time of 0 sets the colour at once. The picture is the
/// card fully transparent.
/// </summary>
public class ColorCard : SingletonBehaviour
{
	static ColorCard _main = null;
	static ColorCard main
	{
		get
		{
			if (_main == null)
				getMain(ref _main, true, true, true);
			return _main;
		}
	}

	Image _card;
	int _fadeCount = 0;

	void Awake()
	{
		Canvas canvas = gameObject.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder = short.MaxValue;

		GameObject cardObject = new GameObject("Card", typeof(RectTransform));
		RectTransform rt = cardObject.GetComponent<RectTransform>();
		rt.SetParent(transform, false);
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = Vector2.zero;

		_card = cardObject.AddComponent<Image>();
		// The card never takes clicks, even when opaque.
		_card.raycastTarget = false;
		SetColor(Color.clear);
	}

	void SetColor(Color color)
	{
		_card.color = color;
		_card.enabled = color.a > 0f;
	}

	public static Coroutine FadeToBlack(float time)
	{
		return FadeToColor(Color.black, time);
	}

	public static Coroutine FadeToPicture(float time)
	{
		// Only the alpha fades, so the card does not pass through another colour on the way out.
		return FadeToColor(main._card.color.WithAlpha(0f), time);
	}

	public static Coroutine FadeToColor(Color color, float time)
	{
		return main.StartCoroutine(main._Fade(color, time));
	}

	IEnumerator _Fade(Color target, float time)
	{
		int fade = ++_fadeCount;
		Color start = _card.color;
		float t = 0f;

		while (t < time)
		{
			SetColor(Color.Lerp(start, target, t / time));
			yield return null;
			if (fade != _fadeCount) { yield break; }
			t += Time.unscaledDeltaTime;
		}

		SetColor(target);
	}
}
