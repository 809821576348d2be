/*
 * Load sequence with no staging scene and no fades: the current scene stays up while the target
 * loads. OnFinishLoad waits for LevelLoader's ready flag, plays a glitch animation on the main
 * camera, starts a sound that survives the scene switch and turns off LevelLoader's buffer.
 * OnPostLoad destroys that sound. The clip and mixer group are static and have to be set before a
 * load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class SeamlessGlitchLoadSequence : LevelLoadSequence
{

    private static Texture2D _screengrab = null;
    public static Texture2D screengrab { get { return _screengrab; } }
    public static bool readyToLoad = false;

    private static GameObject _soundObject;

    public static AudioClip clip;
    public static AudioMixerGroup mixerGroup;

    public void ClearScreengrab()
    {
        _screengrab = null;
    }

    public override string stagingLevel
    {
        get
        {
            // An empty staging name makes LevelLoader skip its synchronous staging load.
            return string.Empty;
        }
    }


    public override IEnumerator OnPreLoad()
    {
        yield break;
    }

    public override IEnumerator OnStartLoad()
    {
        yield break;
    }

    public override IEnumerator OnFinishLoad()
    {
        // Holds scene activation until readyToLoad is set (LevelLoader sets it once the background
        // load is ready). It is reset below so the next use waits again.
        while (!readyToLoad)
        {
            yield return null;
        }

        // Plays the state "VCRGlitchEnd" on animator layer 1, so the main camera has to carry an
        // Animator.
        Camera.main.GetComponent<Animator>().Play("VCRGlitchEnd", 1);

        yield return new WaitForSeconds(1f);

        // Marked DontDestroyOnLoad so the sound keeps playing through the activation; otherwise
        // the scene switch would destroy it.
        _soundObject = new GameObject();
        AudioSource s = _soundObject.AddComponent<AudioSource>();
        s.clip = clip;
        s.outputAudioMixerGroup = mixerGroup;
        s.Play();
        GameObject.DontDestroyOnLoad(_soundObject);

        LevelLoader.useBuffer = false;
        readyToLoad = false;
    }

    public override IEnumerator OnPostLoad()
    {
        // Removes the sound as soon as LevelLoader reaches the post-load hook, which can cut the
        // clip short.
        if (_soundObject != null)
        {
            Object.Destroy(_soundObject);
        }

        // Delays one frame, 0.1 s and one frame before LevelLoader clears its loading flag and
        // runs the queued callbacks.
        yield return null;
        yield return new WaitForSeconds(0.1f);
        yield return null;

    }

}
