/*
 * On tablets, adds sizeIncrease to the required Text's font size once at start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class IncreaseTextSizeOnTablet : MonoBehaviour {
	public int sizeIncrease = 3;

	// Use this for initialization
	void Start () {
		if (FlipperGameManager.IsTablet()) {
			GetComponent<Text>().fontSize += sizeIncrease;
		}
	}
}
