/*
 * Shows and hides one full-screen story panel, with an optional movie, music and slide transition.
 * OnEnter activates the panel and starts whatever its options ask for. OnExit schedules
 * DisableAfterDelay one second later, which can stop the movie before deactivating the panel.
 * RegisterForNotifications sets the preference key that FlipperGameState.SetNotifications reads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using monoflow;

public class StoryBoard : MonoBehaviour
{
    [Header("Inspector Hookups")]
    public MPMP player;
    public RawImage image;
    public Button continueButton;
    
    [Header("Options")]
    [SerializeField]
    private bool motionTransition = false;
    [SerializeField]
    private bool playMusicOnEnter = false;
    [SerializeField]
    private bool playMovieOnEnter = false;
    [SerializeField]
    private bool stopMovieOnExit = false;
    [SerializeField]
    private bool skipMovieOniOS = false;
    [SerializeField]
    private bool buttonNotVisibleOnEnter = false;

    public bool isNotificationsScreen = false;

    public void OnEnter()
    {
        gameObject.SetActive(true);
        // A screen entered again before the delayed disable of its exit ran stays up.
        StopCoroutine("DisableAfterDelay");
        
        if(continueButton != null)
        {
            continueButton.gameObject.SetActive(!buttonNotVisibleOnEnter);
        }

        if(playMovieOnEnter)
        {
            StartCoroutine(DoPlayMovie());   
        }
        if(playMusicOnEnter)
        {
            PlayMusic();
        }

        if (motionTransition)
        {
            // With a motion transition the manager animates this screen in over 0.2 seconds;
            // otherwise the screen is only recorded as the current one.
            FlipperGameManager.main.TransitionScreens(GetComponent<RectTransform>(), true, 0.2f);
        }
        else
        {
            FlipperGameManager.main.currentScreen = GetComponent<RectTransform>();
        }
    }
    
    public void OnExit()
    {
        // Coroutines can't be started on an inactive GameObject, so a panel that is already hidden
        // is left alone.
        if (!gameObject.activeInHierarchy) 
        {
            return;
        }
        // Started by name so that the StopCoroutine(string) call in OnEnter can cancel it.
        StartCoroutine("DisableAfterDelay", 1.0f);
    }

    IEnumerator DoPlayMovie()
    {
        if (player == null || player.IsPlaying())
        {
            yield break;
        }
        
        player.Load();
        while(player.IsLoading())
        {
            yield return null;   
        }
        player.Play();
        // The image turns white only once playback has begun, and DisableAfterDelay turns it black
        // again.
        image.color = Color.white;
    }

    void PlayMusic()
    {
        AudioManager.main.PlayMusic();
    }

    public void RegisterForNotifications()
    {
        RegisterForNotificationsStatic();
    }

    public static void RegisterForNotificationsStatic()
    {
        Debug.Log("Setting Notifications to On");
        PlayerPrefs.SetInt("notif_enabled_", 1);
    }

    IEnumerator DisableAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if(stopMovieOnExit)
        {
            image.color = Color.black;
            player.Stop();
        }
        gameObject.SetActive(false);
    }
}
