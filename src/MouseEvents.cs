/*
 * Turns mouse hover and left-button presses over this object's collider into four UnityEvents,
 * using a three-state machine stepped once per Update. The ray from the main camera through the
 * cursor is tested against this collider alone, up to 1000 units. Controller mode, or the cursor
 * leaving, ends any hover or click with onHoverEnd only, so onClickUp is not sent then.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class MouseEvents : MonoBehaviour
{
	enum MouseState
	{
		None,
		Hovering,
		Clicking
	}
	Collider _collider;
	public UnityEvent onHoverStart;
	public UnityEvent onHoverEnd;
	public UnityEvent onClickDown;
	public UnityEvent onClickUp;
	MouseState _currentState;
	Camera _cam;
	void Awake()
	{
		_collider = GetComponent<Collider>();
	}
	void Start()
	{
		if(_cam == null)
		{
			_cam = Camera.main;
		}
	}
	void Update()
	{
		if(Time.timeScale <= Mathf.Epsilon) //in case of the marginal pause when paused
		{
			return;
		}
		if(_cam == null)
		{
			return;
		}
		Ray ray = _cam.ScreenPointToRay(Input.mousePosition);
		if(ControlModeManager.main.controlMode == ControlMode.Controller)
		{
			switch(_currentState)
			{
				case MouseState.Hovering:
				case MouseState.Clicking:
					onHoverEnd.Invoke();
					_currentState = MouseState.None;
				break;
			}
		}
		else if(_collider.Raycast(ray, out RaycastHit hit, 1000)) //mouse
		{
			switch(_currentState)
			{
				case MouseState.None:
					onHoverStart.Invoke();
					_currentState = MouseState.Hovering;
				break;
				case MouseState.Hovering:
					// A press counts only on a frame after hovering began, since the None case
					// ignores the button.
					if(Input.GetMouseButtonDown(0))
					{
						onClickDown.Invoke();
						_currentState = MouseState.Clicking;
					}
				break;
				case MouseState.Clicking:
					if(Input.GetMouseButtonUp(0))
					{
						onClickUp.Invoke();
						_currentState = MouseState.Hovering;
					}
				break;
			}
		}
		else if(_currentState != MouseState.None)
		{
			onHoverEnd.Invoke();
			_currentState = MouseState.None;
		}
	}
}
