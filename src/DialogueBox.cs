/*
 * Shows text by activating its own object and hides it by deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueBox : MonoBehaviour
{
	public Text text;

	public void Show(string str)
	{
		gameObject.SetActive(true);
		text.text = str;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
