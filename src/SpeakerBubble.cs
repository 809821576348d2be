/*
 * A speech bubble that follows its pivot in every LateUpdate. It is placed 8 units along negative
 * z from the pivot, scaled with the main camera's orthographic size and mirrored when flip is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpeakerBubble : MonoBehaviour 
{
	public Transform pivotPoint;
	public Image bubbleImage;

	public bool flip = false;

	void Awake() 
	{
	}

	void LateUpdate() 
	{
		if (pivotPoint != null) 
		{
			float flipScale = flip ? -1f : 1f;
			transform.position = pivotPoint.position - Vector3.forward * 8;
			// For example, an orthographic size of 5 gives a scale of 0.004.
			transform.localScale = new Vector3(flipScale, 1, 1) * Camera.main.orthographicSize * 0.0008f;
		}
	}

	public void SetColor(Color col)
	{
		bubbleImage.color = col;
	}
	
	public void Animate() 
	{
	}

	public IEnumerator _Animate()
	{
		yield break;
	}

	/// <summary>
	/// Triggers the close animation and destroys the object two seconds later.
	/// </summary>
	public void Close()
	{
		GetComponent<Animator>().SetTrigger("close");
		GameObject.Destroy(gameObject, 2f);
	}
}
