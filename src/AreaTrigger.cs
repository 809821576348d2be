/*
 * Fires trigger events by testing the player's position each frame against a world rectangle built
 * from this transform's position and absolute scale. Update compares each result with the stored
 * one: a change raises Entered or Exited, and staying inside raises Stayed every frame.
 */
using UnityEngine;

public class AreaTrigger : Trigger
{
	[Range(0f, 1f)]
	public float exitBuffer;
	public Color gizmoColor = Color.blue;
	bool _isPlayerInside;

	Rect _tRect;

	void Awake()
	{
		UpdateRect();
	}
	
	void Update()
	{
		bool isInside = GetIsPlayerInside();
		if (isInside != _isPlayerInside)
		{
			if (isInside)
			{
				TriggerUsed(TriggerState.Entered);
			}
			else
			{
				TriggerUsed(TriggerState.Exited);
			}
			_isPlayerInside = isInside;
		}
		else if (isInside)
		{
			TriggerUsed(TriggerState.Stayed);
		}
	}

	void UpdateRect()
	{
		// The rect is centred on the position: scale (4, 2) at (10, 0) gives x 8, y -1, width 4,
		// height 2.
		_tRect.x = transform.position.x - Mathf.Abs(transform.lossyScale.x) / 2f;
		_tRect.y = transform.position.y - Mathf.Abs(transform.lossyScale.y) / 2f;
		_tRect.width = Mathf.Abs(transform.lossyScale.x);
		_tRect.height = Mathf.Abs(transform.lossyScale.y);
	}

	public bool GetIsPlayerInside()
	{
		if (PlayerCharacter.main == null)
		{
			return false;
		}

		if (transform.hasChanged)
		{
			UpdateRect();
			transform.hasChanged = false;
		}

		Vector3 pPos = PlayerCharacter.main.transform.position;

		// While the player is inside, the test uses the rect adjusted by -exitBuffer on each axis,
		// so leaving is judged against a different edge than entering.
		if (_isPlayerInside && exitBuffer > 0f)
		{
			return _tRect.ShrinkTowardsCenter(Vector2.one * -exitBuffer).Contains(pPos.xy());
		}
		else
		{
			return _tRect.Contains(pPos.xy());
		}
	}
}
