/*
 * Sets the sibling Text to "v." followed by Application.version when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour {
	public bool versionOnly=false;

	// Use this for initialization
	void Start () {
		
			GetComponent<Text>().text = "v."+Application.version;
	}
}
