/*
 * Collects DebugItem entries and, when Build runs, turns each one into a Text label under this
 * object, stacked from the bottom-left corner. Items must be added before Build, and each call to
 * Build creates a new label for every item in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DebugMenu : SingletonBehaviour
{

	static DebugMenu _main = null;
	public static DebugMenu main
	{
		get{ return getMain<DebugMenu>(ref _main, false, false, false); }
	}

	List<DebugItem> _debugItems = new List<DebugItem>();
	
	public void AddDebugItem(DebugItem item)
	{
		_debugItems.Add(item);
	}

	public void Build()
	{
		for (int i = 0; i < _debugItems.Count; i++)
		{
			GameObject go = new GameObject("Debug - " + _debugItems[i].label);
			RectTransform rt = go.AddComponent<RectTransform>();
			rt.SetParent(transform, false);
			Text txt = go.AddComponent<Text>();
			txt.text = _debugItems[i].label;
			txt.fontSize = 28;

			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.zero;
			rt.pivot = Vector2.zero;
			// Labels stack upward 30 units apart above a 10-unit margin: item 0 sits at (10,10)
			// and item 2 at (10,70).
			rt.anchoredPosition = new Vector2(10, 10 + i * 30);
		}
	}

}
