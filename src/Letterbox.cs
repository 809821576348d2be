/*
 * Singleton letterbox overlay driven by the Animator bool "Engaged". On every access, the main
 * accessor gets the instance from the default prefab and moves it to 10000, 10000.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Letterbox : SingletonBehaviour
{
    private static Letterbox _main = null;
    public static Letterbox main {
        get { 
            SingletonBehaviour.getMain<Letterbox>(ref _main, GlobalValueManager.main.defaultLetterbox);
            _main.transform.position = new Vector3(10000f, 10000f,0f);
            return _main;
        }
    }

    public void Enable(bool enable) {
        GetComponent<Animator>().SetBool("Engaged",enable);
    }
    public bool isEnabled {
        // Reads the animator parameter, so it reports the requested state, not whether the
        // animation has finished.
        get { return GetComponent<Animator>().GetBool("Engaged"); }
    }
}
