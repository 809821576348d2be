/*
 * Shows a line of text and destroys its own GameObject 10 seconds after Start. SetText falls back
 * to the first child Text when textObj is unset, and does nothing if there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timestamp : MonoBehaviour
{
    public Text textObj;

    // Use this for initialization
    void Start()
    {
        Invoke("End",10f);
    }

    public void End()
    {
        GameObject.Destroy(gameObject);
    }

    public void SetText(string text)
    {
        if (textObj == null)
            textObj = GetComponentInChildren<Text>();

        if (textObj != null)
            textObj.text = text;
    }
}
