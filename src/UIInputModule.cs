/*
 * An EventSystem input module that moves UI selection from named axes and sends submit and cancel
 * from named buttons. Each Process sends one move event when the stick passes 0.5 from centre,
 * then ignores it until it falls back under 0.4, so holding the stick moves selection one step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(EventSystem))]
public class UIInputModule : BaseInputModule 
{
	const float DEAD_ZONE = 0.4f;
	bool _axisReadyForInput = true;

	public string horizontalAxis = string.Empty;
	public string verticalAxis = string.Empty;
	public string submitButton = string.Empty;
	public string cancelButton = string.Empty;
	
	protected override void Awake()
	{
		base.Awake();
	}
	public override void ActivateModule()
	{
		base.ActivateModule();
		// Starts from firstSelectedGameObject so axis input has a selection to move from.
		base.eventSystem.SetSelectedGameObject(base.eventSystem.firstSelectedGameObject);
		Debug.Log("BAD");
	}
	public override void Process()
	{
		ProcessUIMovement();
		ProcessConfirmAndCancel();
	}
	void ProcessUIMovement()
	{
		if(base.eventSystem.currentSelectedGameObject != null && base.eventSystem.currentSelectedGameObject.GetComponent<Selectable>() != null)
		{
			Vector2 movement = new Vector2(Input.GetAxis(horizontalAxis), Input.GetAxis(verticalAxis));
			//input is offcenter
			if(_axisReadyForInput == true)
			{
				//above dead zone; trigger events
				if(movement.sqrMagnitude > (DEAD_ZONE + 0.1f) * (DEAD_ZONE + 0.1f))
				{
					var data = GetAxisEventData(movement.x,movement.y, 0.1f);
					ExecuteEvents.Execute<IMoveHandler>(base.eventSystem.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
					_axisReadyForInput = false;
				}
			}
			else
			{
				//centered
				if(movement.sqrMagnitude < DEAD_ZONE * DEAD_ZONE)
				{
					_axisReadyForInput = true;
				}
			}
		}
	}
	void ProcessConfirmAndCancel()
	{
		if(Input.GetButtonDown(submitButton))
		{
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
		}
		if(Input.GetButtonDown(cancelButton))
		{
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.cancelHandler);
		}
	}
}
