using UnityEngine;

/// <summary>
/// Music and sound effects of the phone app, following the player's settings: music plays only
/// with the music setting on, notification and receive sounds only with alert sounds on, and the
/// keyboard sounds only with typing sounds on. Found in the scene, or created bare (and silent)
/// on first use.
/// </summary>
public class AudioManager : SingletonBehaviour
{
    static AudioManager _main = null;
    public static AudioManager main { get { return getMain(ref _main); } }

    public AudioSource musicSource;
    public AudioSource sfxSource;

    [Header("Music")]
    public AudioClip[] musicTracks;

    [Header("Sound Effects")]
    public AudioClip ecorpSfx;
    public AudioClip notifSfx;
    public AudioClip receiveSfx;
    public AudioClip typeSfx;
    public AudioClip deleteSfx;

    /// <summary>
    /// Starts a random track on a loop. Music already playing goes on.
    /// </summary>
    public void PlayMusic()
    {
        if (FlipperGameManager.settings != null && !FlipperGameManager.settings.music)
        {
            return;
        }
        if (musicSource == null || musicTracks == null || musicTracks.Length == 0 || musicSource.isPlaying)
        {
            return;
        }
        musicSource.clip = musicTracks[Random.Range(0, musicTracks.Length)];
        musicSource.loop = true;
        musicSource.Play();
    }

    public void StopMusic()
    {
        if (musicSource != null)
        {
            musicSource.Stop();
        }
    }

    public void PlayEcorpSFX()
    {
        PlaySfx(ecorpSfx, true);
    }

    public void PlayNotifSFX()
    {
        PlaySfx(notifSfx, FlipperGameManager.settings == null || FlipperGameManager.settings.alertSfx);
    }

    public void PlayReceiveSFX()
    {
        PlaySfx(receiveSfx, FlipperGameManager.settings == null || FlipperGameManager.settings.alertSfx);
    }

    public void TypeOneCharacter()
    {
        PlaySfx(typeSfx, FlipperGameManager.settings == null || FlipperGameManager.settings.typingSfx);
    }

    public void DeleteOneCharacter()
    {
        PlaySfx(deleteSfx, FlipperGameManager.settings == null || FlipperGameManager.settings.typingSfx);
    }

    void PlaySfx(AudioClip clip, bool allowed)
    {
        if (allowed && sfxSource != null && clip != null)
        {
            sfxSource.PlayOneShot(clip);
        }
    }
}
