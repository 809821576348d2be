/*
 * On Awake, disables every EventSystem in the scene except the one on this object, leaving a
 * single active event system.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KillAllOtherEventSystems : MonoBehaviour
{
    void Awake()
    {
        EventSystem[] allES = FindObjectsOfType<EventSystem>();
        foreach(EventSystem es in allES) {
            if (es != GetComponent<EventSystem>())
                es.enabled = false;
        }
    }
}
