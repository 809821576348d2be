/*
 * On tablets, enlarges the required grid layout's cells by sizeIncrease in width and height, once
 * at start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class IncreaseGridSizeOnTablet : MonoBehaviour {
	public int sizeIncrease = 20;

	// Use this for initialization
	void Start () {
		if (FlipperGameManager.IsTablet()) {
			GetComponent<GridLayoutGroup>().cellSize += new Vector2(sizeIncrease, sizeIncrease);
		}
	}
}
