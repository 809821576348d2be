/*
 * Places a text prompt over a target transform after each camera update and drives its Animator's
 * proximity state. Start subscribes to CameraRig's after-update event and OnDestroy removes the
 * subscription. LateUpdate repositions the prompt only while no CameraRig is current.
 */
using UnityEngine;
using UnityEngine.UI;
using VelveZo.CameraChain;

public class ButtonPrompt : MonoBehaviour
{
    private Transform _targetObject;

    private Text _labelObj;

    public string label {
        get { return _labelObj.text; }
        set { _labelObj.text = value; }
    }

    void Awake()
    {
        _labelObj = GetComponentInChildren<Text>();
    }

    void Start()
    {
        CameraRig.onAfterCameraUpdate += AfterCameraUpdate;
        // Positions the prompt once right away, so it does not wait for the first camera event.
        AfterCameraUpdate();
    }

    void OnDestroy()
    {
        CameraRig.onAfterCameraUpdate -= AfterCameraUpdate;
    }

    void AfterCameraUpdate()
    {
        if (_targetObject != null)
        {
            // Offsets the prompt 3 units toward negative z from the target and scales it with the
            // orthographic size: a size of 5 gives 5 * 1.25 / 1000 = 0.00625.
            transform.position = _targetObject.position - Vector3.forward * 3f;
            if (Camera.main != null)
                transform.localScale = Vector3.one * Camera.main.orthographicSize * 1.25f / 1000f;
        }
    }

    void LateUpdate()
    {
        // Fallback for when no rig is current, since the camera event may then not fire.
        if (VelveZo.CameraChain.CameraRig.current == null)
            AfterCameraUpdate();
    }

    public void SetTargetObject(Transform t)
    {
        _targetObject = t;
    }

    public void OnFar()
    {
        GetComponent<Animator>().SetInteger("ProximityRank",0);
    }

    public void OnNearby()
    {
        GetComponent<Animator>().SetInteger("ProximityRank",1);
    }

    public void OnClose()
    {
        GetComponent<Animator>().SetInteger("ProximityRank",2);
    }

    public void Deactivate()
    {
    }
}
