/*
 * Drives the player character: a NonPlayerCharacter whose movement comes from input while input is
 * enabled and from the inherited AI otherwise. Awake builds the action set and records the static
 * main instance, and Start makes sure an InControlManager exists and adds the default bindings.
 * Each frame Update handles pause first, then movement, then, unless loading or paused, tuning
 * input, talk-choice buttons, interaction, radio and map toggles and debug fast-forward. Pause and
 * _Resume share _isPaused, _pauseMenu and the global time scale and audio pause.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using VelveZo.Navigation2D;
using InControl;
using UnityEngine.UI;

public class PlayerCharacter : NonPlayerCharacter {
    
    /// <summary>
    /// At most one choice is open; InitiateChoice cancels the previous one.
    /// </summary>
    TalkSelection _currentSelection;
        
    public override bool isPlayer { get { return true; } }

    public override bool isControllable
    {
        get { return _playerInputEnabled; }
    }

    /// <summary>
    /// While the player is in control, traversal is triggered by holding interact instead of the
    /// path-based rule.
    /// </summary>
    public override bool isTraverseReady
    {
        get
        {
            if (!isControllable)
            {
                return base.isTraverseReady;
            }
            else
            {
                return _playerActions.interact.State;
            }
        }
    }

    public Transform pivotPoint;

	public CanvasGroup radioPrefab;
    public CanvasGroup superRadioPrefab;
    public GameObject mapPrefab;
    public GameObject actualRadio;

    TalkSelection _talkSelectionPrefab;
    PlayerActions _playerActions;

    bool _isPaused = false;
    PauseMenu _pauseMenu;

    /// <summary>
    /// When false, Update hands movement to the inherited AI.
    /// </summary>
    bool _playerInputEnabled = true;
    bool _radioInputEnabled = true;
    bool _mapInputEnabled = true;

    public float runMaxSpeed = 6f;

    /// <summary>
    /// Set in Awake; the most recent Awake wins and main is null before any runs.
    /// </summary>
    private static PlayerCharacter _main = null;
    public static PlayerCharacter main {
        get { return _main; }
    }

    public bool radioInputEnabled {
        get { return _radioInputEnabled; }
        set { _radioInputEnabled = value; }
    }

    public bool mapInputEnabled {
        get { return _mapInputEnabled; }
        set { _mapInputEnabled = value; }
    }

    public override float curMaxSpeed
    {
        get
        {
            // Walks at initMaxSpeed during conversations and runs otherwise, replacing the
            // distance-based speed of the base class.
            if (ConversationMode.isConversationHappening)
            {
                return this.initMaxSpeed;
            }
            return runMaxSpeed;
        }
    }

	protected override void Awake()
    {
        _playerActions = new PlayerActions();

        base.Awake();

        _main = this;

        if (actualRadio != null) {
            // The radio starts hidden.
            actualRadio.SetActive(false);
        }

	}

    void SpeedUp() {
        // Only acts while time runs near normal: holding interact gives 20x, otherwise 5x.
        // SlowDown only restores values above 1.5, so it never clears a pause at 0.
        if (Time.timeScale > .5f) {
            if (_playerActions.interact.State)
            {
                Time.timeScale = 20;
            }
            else
            {
                Time.timeScale = 5;
            }
        }
    }

    void SlowDown()
    {
        if (Time.timeScale > 1.5f)
        {
            Time.timeScale = 1f;
        }
    }

    public void Start() {

        // Without an InControlManager in the scene the actions would get no device input.
        InControlManager im = FindObjectOfType<InControlManager>();
        if (im == null) {
            GameObject inputObj = new GameObject("InputManager");
            inputObj.AddComponent<InControlManager>();
        }

        // Each direction gets a letter key, a left-stick direction and an arrow key.
        _playerActions.moveLeft.AddDefaultBinding(Key.A);
        _playerActions.moveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
        _playerActions.moveLeft.AddDefaultBinding(Key.LeftArrow);

        _playerActions.moveRight.AddDefaultBinding(Key.D);
        _playerActions.moveRight.AddDefaultBinding(InputControlType.LeftStickRight);
        _playerActions.moveRight.AddDefaultBinding(Key.RightArrow);

        _playerActions.moveForward.AddDefaultBinding(Key.W);
        _playerActions.moveForward.AddDefaultBinding(InputControlType.LeftStickUp);
        _playerActions.moveForward.AddDefaultBinding(Key.UpArrow);

        _playerActions.moveBackward.AddDefaultBinding(Key.S);
        _playerActions.moveBackward.AddDefaultBinding(InputControlType.LeftStickDown);
        _playerActions.moveBackward.AddDefaultBinding(Key.DownArrow);

        // Mouse axes sit beside the right-stick directions on the same tune actions.
        _playerActions.tuneScrollDown.AddDefaultBinding(Mouse.NegativeScrollWheel);
        _playerActions.tuneScrollUp.AddDefaultBinding(Mouse.PositiveScrollWheel);
        _playerActions.tuneLeft.AddDefaultBinding(InputControlType.RightStickLeft);
        _playerActions.tuneLeft.AddDefaultBinding(Mouse.NegativeX);
        _playerActions.tuneRight.AddDefaultBinding(InputControlType.RightStickRight);
        _playerActions.tuneRight.AddDefaultBinding(Mouse.PositiveX);
        _playerActions.tuneUp.AddDefaultBinding(InputControlType.RightStickUp);
        _playerActions.tuneUp.AddDefaultBinding(Mouse.PositiveY);
        _playerActions.tuneDown.AddDefaultBinding(InputControlType.RightStickDown);
        _playerActions.tuneDown.AddDefaultBinding(Mouse.NegativeY);

        _playerActions.interact.AddDefaultBinding(Key.Space);
        _playerActions.interact.AddDefaultBinding(Key.Return);
        _playerActions.interact.AddDefaultBinding(InputControlType.Action1);

        _playerActions.chooseLeft.AddDefaultBinding(InputControlType.Action3);
        _playerActions.chooseRight.AddDefaultBinding(InputControlType.Action2);
        _playerActions.chooseTop.AddDefaultBinding(InputControlType.Action4);

        _playerActions.pause.AddDefaultBinding(Key.Escape);
        _playerActions.pause.AddDefaultBinding(InputControlType.Start);
        _playerActions.pause.AddDefaultBinding(InputControlType.Options);
        _playerActions.pause.AddDefaultBinding(InputControlType.Pause);

        _playerActions.toggleRadio.AddDefaultBinding(Key.LeftShift);
        _playerActions.toggleRadio.AddDefaultBinding(Key.RightShift);
        _playerActions.toggleRadio.AddDefaultBinding(Mouse.RightButton);
        _playerActions.toggleRadio.AddDefaultBinding(InputControlType.RightTrigger);

        _playerActions.toggleMap.AddDefaultBinding(Key.LeftControl);
        _playerActions.toggleMap.AddDefaultBinding(Key.RightControl);
        _playerActions.toggleMap.AddDefaultBinding(InputControlType.LeftTrigger);
        _playerActions.toggleMap.AddDefaultBinding(InputControlType.LeftBumper);
        _playerActions.toggleMap.AddDefaultBinding(Mouse.MiddleButton);

        // RightBumper goes to debug fast-forward in debug builds and the editor, and to the radio
        // toggle otherwise.
        if (Debug.isDebugBuild || Application.isEditor) {
            _playerActions.debugFF.AddDefaultBinding(InputControlType.RightBumper);
            _playerActions.debugFF.AddDefaultBinding(Key.RightBracket);
        } else {
            _playerActions.toggleRadio.AddDefaultBinding(InputControlType.RightBumper);
        }

        CreateRadio();

        if (MainCanvas.main != null) {
        }

    }

    public void CreateRadio() {
    }

    protected override void Update()
    {
        // Pause works only when not loading; opening also needs time running above 0.1, while an
        // open pause can always be resumed.
        if (_playerActions.pause.WasPressed && !LevelLoader.main.isLoading)
        {
            if (_isPaused || Time.timeScale > .1f)
            {
                OnPause();
            }
        }

        // With input disabled the full AI update runs; otherwise only the actor update runs,
        // followed by the input direction.
        if (!_playerInputEnabled)
        {
            base.Update();
        } else
        {
            UpdateMovement();
            OnDirectionUpdate(_playerActions.move.Value);
        }

        // All the input handling below is skipped while loading or paused.
        if (LevelLoader.main.isLoading || _isPaused) {
            return;
        }

        if (ControlModeManager.main.controlMode == ControlMode.KeyboardMouse) {
            if (Input.GetMouseButton(0))
            {
                // Holding the left mouse button sends the tune axis scaled down by 100.
                OnTuneRaw(new Vector2(_playerActions.tune / 100f, 0));
            }
            // Each wheel value is clamped to ±5 and divided by 50, so scrolling up by 2 gives 0.04
            // and the net delta stays within ±0.2.
            float delta = Mathf.Clamp(_playerActions.tuneScrollUp.Value, -5f, 5f) / 50f - Mathf.Clamp(_playerActions.tuneScrollDown.Value, -5f, 5f) / 50f;
            OnTuneScroll(new Vector2(delta, 0));
        } else {
            OnTune(new Vector2(_playerActions.tune, 0));
        }

        if (_currentSelection != null) {
            if (_playerActions.chooseLeft.WasPressed) {
                _currentSelection.SelectLeft();
            }

            if (_playerActions.chooseRight.WasPressed) {
                _currentSelection.SelectRight();
            }

            if (_playerActions.chooseTop.WasPressed) {
                _currentSelection.SelectTop();
            }
        }

        // Turns the radio off before examining the nearby interactable.
        if (_playerActions.interact.WasTapped && Interactable.currentClose != null) {

            TurnOffRadio();
            Interactable.currentClose.OnExamined();

        }

        if (_playerActions.toggleRadio.WasTapped) {
            InputToggleRadio();
        }

        if (_playerActions.toggleMap.WasTapped) {
            InputToggleMap();
        }

        if (_playerActions.debugFF.WasPressed) {
            SpeedUp();
        }

        if (_playerActions.debugFF.WasReleased) {
            SlowDown();
        }
    }

    public void SetTuneTarget(float target) {
    }

    public void StopTuneTarget()
    {
    }

    void OnTune(Vector2 dir) {
    }

    void OnTuneScroll(Vector2 dir) {
    }

    void OnTuneRaw(Vector2 dir) {
    }

    void OnDirectionUpdate(Vector2 direction) {
        
        if (_playerInputEnabled) { 
            Vector3 moveDir;
            // On a Climb surface vertical input moves along world Y; otherwise it moves along Z.
            if (agentRef.currentSurfaceTypeAllowed == NavMeshSurfaceType.Climb) {
                moveDir = new Vector3(direction.x, direction.y, 0f);
            } else {
                moveDir = new Vector3(direction.x, 0, direction.y);
            }

            // While the agent is interpolating between two points, input is projected onto that
            // segment and given the full input magnitude; input nearly perpendicular to it
            // (normalized dot within ±0.25) is dropped. For example input (1,0,0) on a segment
            // along (1,0,1) gives a dot of about 0.71, so the character moves along the segment at
            // magnitude 1.
            if (agentRef.currentInterp.Count == 2)
            {
                Vector3 projectedDir = Vector3.Project(moveDir, (agentRef.currentInterp[0].position - agentRef.currentInterp[1].position).normalized);

                float dot = Vector3.Dot(projectedDir.normalized, moveDir.normalized);

                if (dot > 0.25f)
                {
                    projectedDir = projectedDir.normalized * moveDir.magnitude;
                }
                else if (dot < -0.25f)
                {
                    projectedDir = -projectedDir.normalized * moveDir.magnitude;
                }
                else {
                    projectedDir = Vector3.zero;
                }
                moveDir = projectedDir;
            }

            // moveDir is passed as a Vector2, so Unity's conversion keeps only its x and y.
            if (IsPlayerLeavingFrame(moveDir))
            {
                MoveInDirection(Vector3.zero);
            }
            else
            {
                MoveInDirection(moveDir);
            }
        }
    }

    public override void SetMaxSpeed(float speed)
    {
        // Sets both the current and running speeds; conversation speed is capped at 2, so a speed
        // of 6 gives 6 and 2, and 1.5 gives 1.5 for both.
        _curMaxSpeed = runMaxSpeed = speed;
        initMaxSpeed = Mathf.Min(speed, 2f);
    }

    bool IsPlayerLeavingFrame(Vector2 direction) {
        Rect bounds = MathExtensions.Get2DBounds(Camera.main);
        // Tests a point 1 unit ahead against the camera's 2D bounds; a zero direction tests the
        // current position.
        if (!bounds.Contains((MathExtensions.xy(transform.position) + direction.normalized * 1f)))
        {
            return true;
        }

        return false;
    }

    public void SetEnabled(bool enable) {
        _playerInputEnabled = enable;
        if (!enable) {
            // Pins an AI destination at the current position; dontpersist is left false, so this
            // also registers persistence.
            SetDestination(transform.position);
            ClearMovementBuffer();
        }
    }

    private void InputToggleRadio() {
        if (_radioInputEnabled) {
            ToggleRadio();
        }
    }

    public void ToggleRadio() {
        // Requires actualRadio to be assigned.
        if (actualRadio.activeSelf) {
            TurnOffRadio();
        } else {
            TurnOnRadio();
        }
    }

    public void TurnOnRadio() {
        actualRadio.SetActive(true);
    }

    private void FinishRadioOn() {
    }

    public void TurnOffRadio() {
        actualRadio.SetActive(false);
    }

    private void FinishRadioOff()
	{
	}
    
	public void ToggleMap() {
    }

    public void InputToggleMap() {
        if (_mapInputEnabled) {
            ToggleMap();
        }
    }

    public void ShowMap() {
    }

    private void FinishShowMap() {
    }

    public void HideMap() {
    }

    /// <summary>
    /// Restores normal time, audio and input.
    /// </summary>
    private void FinishHideMap() {
        Time.timeScale = 1;
        AudioListener.pause = false;
        _playerActions.Enabled = true;
    }

    void OnApplicationFocus(bool status) {
        if (!status) {
        }
    }

    /// <summary>
    /// Also subscribed to the pause menu's onResume, so resuming from the menu takes the same path
    /// as the pause button.
    /// </summary>
    void OnPause() {

        if (!_isPaused && _pauseMenu == null) {
            Pause();
        } else if (_isPaused) {
            StartCoroutine(_Resume());
        }
    }

    public void Pause() {
        if (!_isPaused && _pauseMenu == null) {
            _isPaused = true;
            // Time and audio stop, so the menu fades in on unscaled time.
            Time.timeScale = 0;
            AudioListener.pause = true;

            _pauseMenu = Instantiate(GlobalValueManager.main.pauseMenu);
            _pauseMenu.transform.position = new Vector3(10000, 10000, 0);
            _pauseMenu.onResume += OnPause;
            _pauseMenu.GetComponent<CanvasGroup>().alpha = 0;

            StartCoroutine(_pauseMenu.GetComponent<CanvasGroup>().FadeUnscaled(1, .25f));
        }
    }

    IEnumerator _Resume() {

        _isPaused = false;
        // Input is disabled during the fade, so the pause button cannot retrigger before the menu
        // is gone.
        _playerActions.Enabled = false;

        PauseMenu menu = _pauseMenu;

        StartCoroutine(menu.GetComponent<CanvasGroup>().FadeUnscaled(0f, .45f));

        // The 0.5-second unscaled wait outlasts the 0.45-second fade before time and audio resume.
        yield return WaitForUnscaledSeconds.Wait(.5f);

        Time.timeScale = 1;
        AudioListener.pause = false;
        _playerActions.Enabled = true;

        Destroy(menu.gameObject);
    }

    public void SetTalkSelectionPrefab(TalkSelection prefab) {
        _talkSelectionPrefab = prefab;
    }

    /// <summary>
    /// Falls back to the default choice UI, replaces any open choice and anchors the new one on the
    /// animator's head bone; if the radio is on, the choice is dispersed at once.
    /// </summary>
    public TalkSelection InitiateChoice(string left, string right, string top, float timeLimit = -1f) {
        if (_talkSelectionPrefab == null) {
            _talkSelectionPrefab = GlobalValueManager.main.defaultChoiceUI;
        }

        if (_currentSelection != null) {
            _currentSelection.Cancel();
            _currentSelection = null;
        }

        _currentSelection = Instantiate(_talkSelectionPrefab);
        _currentSelection.pivotPoint = _anim.GetBoneTransform(HumanBodyBones.Head);

        _currentSelection.InitiateChoice(left, right, top, timeLimit);

        if (actualRadio.activeSelf) {
            _currentSelection.Disperse();
        }

        return _currentSelection;
    }

    public void CancelChoice() {
        if (_currentSelection != null) {
            _currentSelection.Cancel();
            _currentSelection = null;
        }
    }
}
