/*
 * Sets the Text on this object to androidText at Start; iosText and windowsText are not read here.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SetTitleText : MonoBehaviour
{
    public string iosText = "1.51exfiltrati0n.ipa";
    public string androidText = "1.51exfiltrati0n.apk";
    public string windowsText = "1.51exfiltrati0n.exe";
    
    void Start()
    {
        GetComponent<Text>().text = androidText;
    }
}
