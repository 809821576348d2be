/*
 * Keeps a static list of live instances so that one call can boost every label's font. Each label
 * stores its starting size at Awake and sets its size to the starting size plus the boost times
 * localScale, truncated. For example, 14 plus a boost of 5 at scale 0.5 gives 16.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ResizableText : MonoBehaviour {
	static List<ResizableText> _allResizableText = new List<ResizableText>();
	static float _currentAddSize = 0;

	[Range(0f, 2f)]
	public float localScale = 1f;

	float _initTextSize;

	// Use this for initialization
	void Awake () {
		_initTextSize = GetComponent<Text>().fontSize;
		_allResizableText.Add(this);
		UpdateTextAtSize();
	}

	void OnDestroy() {
		_allResizableText.Remove(this);
	}
	
	void UpdateTextAtSize() {
		GetComponent<Text>().fontSize = (int)(_initTextSize + _currentAddSize * localScale);
	}

	public static void UpdateTextSizeBoost(float addSize) {
		_currentAddSize = addSize;
		foreach (var text in _allResizableText) {
			text.UpdateTextAtSize();
		}
	}
}
