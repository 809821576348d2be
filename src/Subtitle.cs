/*
 * Shown subtitles stack upward. A static list keeps them in the order they were shown, and each
 * frame every subtitle's text eases toward the top of the previous one, or to 36 units up if it is
 * first. Hide removes a subtitle from the list, so later ones slide down into its place.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Subtitle : MonoBehaviour
{
	public Text text;
	RectTransform _textTransform;
	static List<Subtitle> _subList = new List<Subtitle>();

	/// <summary>
	/// The text's y position plus its preferred height.
	/// </summary>
	float Top { get { return text.GetComponent<RectTransform>().anchoredPosition.y + text.preferredHeight; } }

	void Awake()
	{
		transform.position = new Vector3(10000,10000,10000);
		_textTransform = text.GetComponent<RectTransform>();
	}

	float EvaluateHeight()
	{
		 Subtitle lower = null;

			int index = _subList.IndexOf(this);

			if (index > 0)
			{
				lower = _subList[index - 1];				
			}
		
		if (lower != null)
		{
			return lower.Top;
		}
		else 
		{
			return 36f;
		}
	}

	public void Show(string str)
	{
		CleanList();
		GetComponent<CanvasGroup>().alpha = 0;
		YieldHelper.StartCoroutine(GetComponent<CanvasGroup>().Fade(1f, 0.15f));
		text.text = str;
		if (!_subList.Contains(this))
			_subList.Add(this);

		if (_subList.Count > 0)
		{
			_textTransform.anchoredPosition = new Vector2(0f, EvaluateHeight());
		}
	}

	public void Hide()
	{
		_subList.Remove(this);
		YieldHelper.StartCoroutine(GetComponent<CanvasGroup>().Fade(0, 0.15f));
	}

	void Update()
	{
		// Moves a fraction of the remaining distance each frame, so position changes glide instead
		// of jumping.
		_textTransform.anchoredPosition = Vector2.Lerp(_textTransform.anchoredPosition, new Vector2(0f, EvaluateHeight()), Time.deltaTime * 4f);
	}

	/// <summary>
	/// Destroyed subtitles compare equal to null under Unity's object equality, so they are pruned.
	/// The i-- keeps the entry that shifts into the removed slot from being skipped.
	/// </summary>
	public static void CleanList()
	{
		for (int i = 0; i < _subList.Count; i++)
		{
			if (_subList[i] == null) 
			{
				_subList.RemoveAt(i);
				i--;
			}
		}
	}
}
