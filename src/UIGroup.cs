/*
 * Shows and hides a UI panel through its CanvasGroup and keeps the EventSystem selection inside
 * it. Enable fades the group in or out and schedules either a default selection or deactivation
 * for when the fade ends. Once the group is fully opaque, Update restores a selection on D-pad
 * input when none is active, and otherwise remembers the last selection made within this group.
 * The selection logic needs Awake to have found an EventSystem in a parent.
 */
using UnityEngine;
using InControl;
using UnityEngine.EventSystems;

public class UIGroup : MonoBehaviour {
	public GameObject defaultButton;
	public GameObject backupDefault;
	public float enableTime=.25f;
	public float disableTime=.25f;
	GameObject _lastSelected;
	EventSystem _events;
	CanvasGroup _cGroup;
	void Awake(){
		_events = GetComponentInParent<EventSystem>();
		_cGroup = GetComponent<CanvasGroup>();
	}
	public void Enable(bool on){
		// A fade, a pending disable or a pending default selection from the last call gives way.
		StopAllCoroutines();
		if( on ){
			// Alpha is zeroed before activation so the panel does not flash at full opacity before
			// the fade starts.
			GetComponent<CanvasGroup>().alpha = 0;
			gameObject.SetActive(true);
		}
		else{ this.InvokeUnscaled("DisableObject",disableTime); }
		StartCoroutine(_cGroup.FadeUnscaled(on?1:0, on?enableTime:disableTime ));
		if( on ){ this.InvokeUnscaled ("SetDefaultItem", enableTime);}
	}
	void Update(){
		if( _events == null ){ return; }
		if( defaultButton == null ){ return; }
		if( _cGroup!=null && _cGroup.alpha < 1f ){ return; }
		// Select default button if nothing is selected
		if( _events.currentSelectedGameObject == null || !_events.currentSelectedGameObject.activeInHierarchy ){
			if( InputManager.ActiveDevice != null && InputManager.ActiveDevice.DPad.IsPressed ){
				// The fallback order is the last selection in this group, then defaultButton, then
				// backupDefault.
				GameObject target = _lastSelected!=null&&_lastSelected.activeInHierarchy?_lastSelected:defaultButton;
				if( target == null || !target.activeInHierarchy ){ target = backupDefault; }
				_events.SetSelectedGameObject(target);
				Debug.Log("UIGroup selecting "+target+" since nothing was selected", gameObject );
			}
		}
		else if( _events.currentSelectedGameObject != null && _events.currentSelectedGameObject.GetComponentInParent<UIGroup>() == this &&  _events.currentSelectedGameObject.activeInHierarchy ){
			_lastSelected = _events.currentSelectedGameObject;
		}
	}
	public void SetItemEnabled(string item){
		SendMessage("EnableItem",item);
	}
	public void SetDefaultItem(){
		if( _events.currentSelectedGameObject == null || !_events.currentSelectedGameObject.activeInHierarchy || _events.currentSelectedGameObject.GetComponentInParent<UIGroup>() != this ){
			if( defaultButton != null ){
				// The flag is set only around the SetSelectedGameObject call, so ButtonAudio sees
				// it raised during this selection and cleared afterwards.
				ButtonAudio.dontPlayNextSelect = true;
				if( defaultButton.activeInHierarchy ){ _events.SetSelectedGameObject(defaultButton); }
				else{ _events.SetSelectedGameObject(backupDefault); }
				ButtonAudio.dontPlayNextSelect = false;
			}
		}
	}
	void DisableObject(){
		gameObject.SetActive(false);
	}
}
