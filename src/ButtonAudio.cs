/*
 * Plays a sound from a separate AudioSource for each UI submit, cancel and select event; a pointer
 * click plays the submit sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonAudio : MonoBehaviour, ISubmitHandler, ICancelHandler, ISelectHandler, IPointerClickHandler
{
	/// <summary>
	/// Shared by all buttons: when set, the next select on any button is silent and the flag clears
	/// itself.
	/// </summary>
	public static bool dontPlayNextSelect = false;

	public AudioSource onSubmit;
	public AudioSource onCancel;
	public AudioSource onSelect;


	public void OnCancel(BaseEventData data)
	{
		onCancel.PlayOneShot(onCancel.clip);
	}

	public void OnSubmit(BaseEventData data)
	{
		onSubmit.PlayOneShot(onSubmit.clip);
	}

	public void OnSelect(BaseEventData data)
	{
		if (dontPlayNextSelect)
		{
			dontPlayNextSelect = false;
		}
		else
		{
			onSelect.PlayOneShot(onSelect.clip);
		}
	}

	public void OnPointerClick(PointerEventData data)
	{
		OnSubmit(data);
	}
}
