/*
 * Displays one alert row by writing the already formatted header, message and timestamp strings
 * into its three inspector-assigned Text labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertView : MonoBehaviour
{
    [SerializeField]
    private Text headerText;
    
    [SerializeField]
    private Text messageText;
    
    [SerializeField]
    private Text timestampText;

    public void Setup(string header, string message, string timeStamp)
    {
        headerText.text = header;
        messageText.text = message;
        timestampText.text = timeStamp;
    }
}
