/*
 * Mirrors SettingsData onto the settings screen's toggles and writes toggle changes back, saving
 * after each change. Each setting has an on toggle and an off toggle. UpdateAllSettings pushes the
 * stored values into both toggles, setting them to opposite states. UpdateSetting takes the
 * changed toggle, and SkipToDay restarts the story at a given day.
 */
using UnityEngine;
using UnityEngine.UI;
using VelveZo.NightScript;

public class SettingManager : MonoBehaviour
{
    [SerializeField]
    [Header("UI Elements")]
    private Toggle textToggle;
    [SerializeField]
    private Toggle musicToggle;
    [SerializeField]
    private Toggle alertToggle;
    [SerializeField]
    private Toggle typingToggle;
    
    [SerializeField]
    private Toggle textToggleOff;
    [SerializeField]
    private Toggle musicToggleOff;
    [SerializeField]
    private Toggle alertToggleOff;
    [SerializeField]
    private Toggle typingToggleOff;

    [Header("Debug References")]
    public Script[] dayScripts;
    
    public void UpdateAllSettings()
    {
        SettingsData sd = FlipperGameManager.settings;
        
        musicToggle.isOn = sd.music;
        musicToggleOff.isOn = !sd.music;
        
        alertToggle.isOn = sd.alertSfx;
        alertToggleOff.isOn = !sd.alertSfx;
        
        typingToggle.isOn = sd.typingSfx;
        typingToggleOff.isOn = !sd.typingSfx;

        // The font pair is also applied through SetBigText, which resizes the text and saves the
        // settings.
        textToggle.isOn = sd.bigFont;
        textToggleOff.isOn = !sd.bigFont;
        SetBigText(sd.bigFont);
        
        //hack for updating toggles
        FlipperGameManager.settings.music = sd.music;
        FlipperGameManager.settings.alertSfx = sd.alertSfx;
        FlipperGameManager.settings.typingSfx = sd.typingSfx;
    }
    
    public void UpdateSetting(Toggle setting)
    {
        // Dispatch is by the toggle's GameObject name; any other name changes nothing but still
        // reaches the save below.
        switch (setting.name) 
        {
            case "MusicOn":
            ChangeMusic(setting.isOn);
            break;
            
            case "AlertOn":
            FlipperGameManager.settings.alertSfx = setting.isOn;
            break;
            
            case "KeyboardOn":
            FlipperGameManager.settings.typingSfx = setting.isOn;
            break;
            
        }
        
        FlipperGameManager.main.SaveSettings();
    }
    
    private void ChangeMusic(bool value)
    {
        if(value == false)
        {
            AudioManager.main.StopMusic();
            FlipperGameManager.settings.music = false;
        }
        else
        {
            FlipperGameManager.settings.music = true;
            AudioManager.main.PlayMusic();
        }
    }
    
    #region Hidden Debug Settings
    public void SkipToDay(int dayNumber)
    {
        //if day exists
        if(dayNumber > 0 && dayNumber <= dayScripts.Length)
        {
            Debug.LogWarning("Setting script to Day " + dayNumber);
            
            Script[] scripts = Object.FindObjectsOfType<Script>();
            foreach (Script script in scripts)
            {
                script.Stop(false);
            }
            
            // Clearing the saved script states keeps StartupSavedScriptState from resuming the
            // stopped scripts at their old nodes.
            FlipperGameManager.main.gameState.scriptStates.Clear();
            FlipperGameManager.main.ResetAllCharacterQueues();
            dayScripts[dayNumber - 1].Run();
        }
    }
    #endregion
    public void SetBigText(bool on)
    {
        // The boost is 2 when big text is on and 0 when it is off.
        ResizableText.UpdateTextSizeBoost(on ? 2f : 0f);
        FlipperGameManager.settings.bigFont = on;
        FlipperGameManager.main.SaveSettings();
    }
}
