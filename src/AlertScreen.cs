using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// The banner that drops in when an alert arrives and hides itself after showTime seconds. While
/// it is open the back button does nothing.
/// </summary>
public class AlertScreen : MonoBehaviour
{
    public Text headerText;
    public Text messageText;
    public Text timeText;

    public float showTime = 3f;

    private Coroutine _hideRoutine = null;
    private bool _isOpen = false;

    public bool isOpen { get { return _isOpen && gameObject.activeInHierarchy; } }

    public void Show(string header, string message, DateTime time)
    {
        if (headerText != null) headerText.text = header.ToUpper();
        if (messageText != null) messageText.text = message;
        if (timeText != null) timeText.text = Utilities.TimeSince(time);

        // Activated before the coroutine starts, since an inactive object cannot run one (nor can
        // one under a hidden parent). A new alert restarts the timer.
        gameObject.SetActive(true);
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        _isOpen = true;
        if (_hideRoutine != null)
        {
            StopCoroutine(_hideRoutine);
        }
        _hideRoutine = StartCoroutine(HideAfter(showTime));
    }

    IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        _hideRoutine = null;
        _isOpen = false;
        gameObject.SetActive(false);
    }
}
