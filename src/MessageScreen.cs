/*
 * Modal message box with a header, a message and yes/no buttons. Awake takes over the current
 * EventSystem and shows the UI group. Destroy gives input back to the previous event system, hides
 * the group and removes the object a second later. The static Show methods instantiate a prefab
 * and pass the texts and callbacks to Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MessageScreen : MonoBehaviour {
    public Text headerText;
    public Text messageText;
    public Text yesText;
    public Text noText;

    private float _startTime;

    private ReturnBoolDelegate _onNo;
    private ReturnBoolDelegate _onYes;

    private EventSystem _previousEventSystem;
    void Awake()
    {
        // Saved so that Destroy can hand input back to the event system that was active before the
        // box appeared.
        _previousEventSystem = EventSystem.current;
        EventSystem.current = GetComponent<EventSystem>();
        GetComponent<UIGroup>().Enable(true);
        _startTime = Time.realtimeSinceStartup;
        // Kept across scene loads, so the box stays up through a level change.
        DontDestroyOnLoad(gameObject);
    }

    public void Setup(string header, string message, string yes, string no, ReturnBoolDelegate onYes, ReturnBoolDelegate onNo)
    {
        headerText.text = header;
        messageText.text = message;
        yesText.text = yes;
        if (noText != null)
            noText.text = no;
        _onNo = onNo;
        _onYes = onYes;
    }

    public void TriggerYes()
    {
        // Presses in the first second are ignored, timed in real time so timeScale has no effect:
        // a press 0.4 s after Awake does nothing.
        if (Time.realtimeSinceStartup - _startTime < 1f)
            return;
        bool destroy = true;
        if (_onYes != null)
            destroy = _onYes.Invoke();

        if (destroy)
            Destroy();
    }

    public void TriggerNo()
    {
        if (Time.realtimeSinceStartup - _startTime < 1f)
            return;
        bool destroy = true;
        if (_onNo != null)
            destroy = _onNo.Invoke();

        if (destroy)
            Destroy();
    }

    public void Destroy()
    {
        EventSystem.current = _previousEventSystem;
        GetComponent<UIGroup>().Enable(false);
        // Input is handed back at once; the object itself is removed one second later.
        GameObject.Destroy(gameObject,1f);
    }

    public static MessageScreen ShowOKScreen(MessageScreen screenPrefab, string header, string message, string ok, ReturnBoolDelegate onOK)
    {
        MessageScreen ret = GameObject.Instantiate(screenPrefab);
        // The OK callback serves both buttons, and the label for the no button is empty.
        ret.Setup(header,message,ok,string.Empty,onOK,onOK);

        return ret;
    }

    public static MessageScreen ShowYesNoScreen(MessageScreen screenPrefab, string header, string message, string yes, string no, ReturnBoolDelegate onYes, ReturnBoolDelegate onNo)
    {
        MessageScreen ret = GameObject.Instantiate(screenPrefab);
        ret.Setup(header,message,yes,no,onYes,onNo);

        return ret;
    }
}
