/*
 * Each frame moves _leakObject to four orthographic sizes from the main camera and turns it to
 * face the camera. The direction is the camera's forward, turned by the rotation that takes the
 * leakDir-rotated forward onto the line from the camera to this object.
 */
using UnityEngine;

public class LightLeak : MonoBehaviour
{
    public Renderer _leakObject;

    public Vector3 leakDir = Vector3.right;

    public float leakSize = 1f;

    void Update()
    {
        SetLeak();
    }

    void SetLeak()
    {
        var leakLookUp = Quaternion.LookRotation(leakDir) * Camera.main.transform.forward;
        var actualLookUp = transform.position - Camera.main.transform.position;
        var leakFix = Quaternion.FromToRotation(leakLookUp, actualLookUp);
        var leakForward = leakFix * Camera.main.transform.forward;
        _leakObject.transform.position = Camera.main.transform.position + (leakForward.normalized * Camera.main.orthographicSize * 4f);
        _leakObject.transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward);
    }
}
