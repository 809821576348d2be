/*
 * Drives a slider that steps through the supported screen resolutions and applies the chosen one.
 * OnEnable builds the list and sets the slider to the current resolution or, failing that, to the
 * one saved in PlayerPrefs. SetSetting follows the slider and shows the apply hint only when the
 * choice differs from the screen. ApplySetting switches the resolution and saves it, and
 * control-mode changes swap the hint's wording.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResolutionSetting : MonoBehaviour
{
    public Text resolutionText;
    public Text applyText;

    private Slider _slider;

    private int _currentWidth = 1920;
    private int _currentHeight = 1080;
    private int _currentRefresh = 60;

    private int _currentResIndex = -1;
    private List<Resolution> _resolutions = new List<Resolution>();

    void Awake()
    {
        // InitializeResolutions and SetSettingCurrent rely on a Slider on this object.
        if (GetComponent<Slider>() != null)
            _slider = GetComponent<Slider>();

        // Sets the hint text once now; later changes arrive through onModeChanged while the object
        // is enabled.
        OnControlModeUpdate(ControlModeManager.main.controlMode);
    }

    void OnEnable()
    {
        InitializeResolutions();
        ControlModeManager.main.onModeChanged += OnControlModeUpdate;
    }

    void OnDisable()
    {
        ControlModeManager.main.onModeChanged -= OnControlModeUpdate;
    }

    void OnControlModeUpdate(ControlMode newMode)
    {
        if (newMode == ControlMode.Controller) {
            applyText.text = "Press A to apply";
        } else {
            applyText.text = "Click or ENTER to apply";
        }
    }
    public void InitializeResolutions()
    {
        _currentHeight = Screen.currentResolution.height;
        _currentWidth = Screen.currentResolution.width;
        _currentRefresh = Screen.currentResolution.refreshRate;

        _resolutions = new List<Resolution>(Screen.resolutions);

        // Makes sure a 1280x720 option exists; the added entry has no refresh rate set, so its
        // rate stays 0.
        if (!_resolutions.Exists(r => r.height == 720)) {
            _resolutions.Add(new Resolution() {
                height = 720,
                width = 1280
            });
        }

        _currentResIndex = -1;
        // Matches width, height and refresh rate, and the last match wins; the index stays -1 if
        // the current mode is not listed.
        foreach (Resolution res in _resolutions) {
            if (res.height == _currentHeight && res.width == _currentWidth && res.refreshRate == _currentRefresh)
                _currentResIndex = _resolutions.IndexOf(res);
        }

        // Falls back to the values that ApplySetting saved in PlayerPrefs.
        if (_currentResIndex == -1) {
            foreach (Resolution res in _resolutions) {
                if (res.height == PlayerPrefs.GetInt("resolution_height", 0) && res.width == PlayerPrefs.GetInt("resolution_width", 0) && res.refreshRate == PlayerPrefs.GetInt("resolution_refresh", 0))
                    _currentResIndex = _resolutions.IndexOf(res);
            }
        }

        _slider.minValue = 0f;
        _slider.maxValue = _resolutions.Count - 1;
        // An index still at -1 is clamped to 0, so the slider sits on the first entry while the
        // text keeps showing the current screen size.
        _slider.value = Mathf.Clamp(_currentResIndex,_slider.minValue,_slider.maxValue);
        UpdateText();
    }

    void UpdateText()
    {
        resolutionText.text = _currentWidth + " x " + _currentHeight;
    }

    public void SetSetting(float sliderValue)
    {
        if (_resolutions.Count == 0)
            return;
        // Truncates the slider value to an index; the slider's range of 0 to Count - 1 keeps it in
        // bounds.
        _currentResIndex = (int)sliderValue;
        Resolution r = _resolutions[_currentResIndex];
        _currentHeight = r.height;
        _currentWidth = r.width;
        _currentRefresh = r.refreshRate;
        UpdateText();
        // The hint shows only when the choice differs from the live resolution in width, height or
        // refresh rate.
        if (_currentHeight != Screen.currentResolution.height || _currentWidth != Screen.currentResolution.width || _currentRefresh != Screen.currentResolution.refreshRate) {
            applyText.gameObject.SetActive(true);
        } else {
            applyText.gameObject.SetActive(false);
        }
    }

    public void SetSettingCurrent()
    {
        SetSetting(_slider.value);
    }

    public void ApplySetting()
    {
        if (_currentHeight != Screen.currentResolution.height || _currentWidth != Screen.currentResolution.width || _currentRefresh != Screen.currentResolution.refreshRate) {
            // Canvas scalers are disabled while the resolution changes and enabled again
            // afterwards.
            CanvasScaler[] allScalers = FindObjectsOfType<CanvasScaler>();
            foreach(CanvasScaler scaler in allScalers) {
                scaler.enabled = false;
            }
            Screen.SetResolution(_currentWidth,_currentHeight,Screen.fullScreen,_currentRefresh);
            foreach (CanvasScaler scaler in allScalers) {
                scaler.enabled = true;
            }
        }
        // Saved even when nothing changed, so InitializeResolutions can fall back to this choice
        // next time.
        PlayerPrefs.SetInt("resolution_width",_currentWidth);
        PlayerPrefs.SetInt("resolution_height",_currentHeight);
        PlayerPrefs.SetInt("resolution_refresh",_currentRefresh);
    }
}
