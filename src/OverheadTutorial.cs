/*
 * Shows a tutorial animation above this object. Start spawns a hidden UI instance from a prefab,
 * and LateUpdate keeps it above the object, scaled to the camera. TriggerTutorial picks the
 * animation from the entry list by platform and control mode, and a control-mode change replays
 * the current tutorial while it is on.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TutorialEntry
{
    public string id = string.Empty;
    public string keyboardAnimation = string.Empty;
    public string xboxAnimation = string.Empty;
}

public class OverheadTutorial : MonoBehaviour
{
    public Animator tutorialUIPrefab;
    private Animator _tutorialUI;

    public List<TutorialEntry> tutorials = new List<TutorialEntry>();

    /// <summary>
    /// Height above the object as a fraction of the orthographic size: 0.25 with a size of 5 puts
    /// the UI 1.25 units up.
    /// </summary>
    private float _height = 0.25f;
    private string _currentTutorialID = string.Empty;

    void Start()
    {
        // The UI is created in Start, but the mode handler is attached in OnEnable, which runs
        // first, so the handler checks for null.
        _tutorialUI = GameObject.Instantiate(tutorialUIPrefab);
        _tutorialUI.gameObject.SetActive(false);
        _tutorialUI.GetComponent<CanvasGroup>().alpha = 0f;
    }

    void OnEnable()
    {
        ControlModeManager.main.onModeChanged += OnControlModeChanged;
    }

    void OnDisable()
    {
        ControlModeManager.main.onModeChanged -= OnControlModeChanged;
    }

    void LateUpdate()
    {
        if (Camera.main != null) {
            // Moved 10 units toward negative z and scaled by the size times 0.001, so a size of 5
            // gives 0.005.
            _tutorialUI.transform.position = transform.position + Vector3.up * _height * Camera.main.orthographicSize - Vector3.forward * 10f;
            _tutorialUI.transform.localScale = Vector3.one * Camera.main.orthographicSize * 0.001f;
        }
    }

    public void TriggerTutorial(string tutorialID, float height = 0.25f)
    {
        // If no entry has this id, the id itself is used as the animation state name.
        string animationName = tutorialID;
        if (!_tutorialUI.gameObject.activeSelf)
            _tutorialUI.gameObject.SetActive(true);
        foreach(TutorialEntry entry in tutorials) {
            if (entry.id == tutorialID) {
                // On Xbox One the Xbox animation is always used; elsewhere, keyboard/mouse mode
                // uses the keyboard animation and any other mode uses the Xbox one.
                if (Application.platform == RuntimePlatform.XboxOne) {
                    animationName = entry.xboxAnimation;
                } else if (ControlModeManager.main.controlMode == ControlMode.KeyboardMouse)
                    animationName = entry.keyboardAnimation;
                else
                    animationName = entry.xboxAnimation;
                break;
            }
        }
        _currentTutorialID = tutorialID;
        _height = height;
        _tutorialUI.CrossFade(animationName,0f);
        _tutorialUI.SetBool("on",true);
    }
    
    public void EndTutorial()
    {
        _tutorialUI.SetBool("on",false);
    }

    public void OnControlModeChanged(ControlMode newMode)
    {
        if (_tutorialUI == null)
            return;

        // Checks the animator's "on" flag so that only a showing tutorial is replayed, with its
        // last id and height.
        if (_tutorialUI.GetBool("on")) {
            TriggerTutorial(_currentTutorialID,_height);
        }
        
    }
}
