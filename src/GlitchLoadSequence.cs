/*
 * Grabs the current screen into a static texture before loading, stages through the glitch loading
 * scene, then flashes white and fades to black before activation and fades back in afterwards. The
 * grab stays in the static field until ClearScreengrab is called, so screengrab always returns the
 * last capture.
 */
using UnityEngine;
using System.Collections;

public class GlitchLoadSequence : LevelLoadSequence
{

    private static Texture2D _screengrab = null;
    public static Texture2D screengrab { get { return _screengrab; } }

    public void ClearScreengrab()
    {
        _screengrab = null;
    }

    public override string stagingLevel
    {
        get
        {
            return "LoadingScene-Glitch";
        }
    }


    public override IEnumerator OnPreLoad()
    {
        yield return WaitForUnscaledSeconds.Wait(0.5f);
        // ReadPixels copies from the frame buffer, so it has to run after rendering finishes,
        // which WaitForEndOfFrame gives; Apply then uploads the copied pixels to the texture.
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0 );
        texture.Apply();
        _screengrab = texture;
    }

    public override IEnumerator OnStartLoad()
    {
        yield break;
    }

    public override IEnumerator OnFinishLoad()
    {
        

        yield return ColorCard.FadeToColor(Color.white, 0.1f);
        // WaitForSeconds counts scaled time, and LevelLoader has already set timeScale to 1 by
        // now, so the white holds for a real 0.25 s.
        yield return new WaitForSeconds(0.25f);
        yield return ColorCard.FadeToColor(Color.black, 1f);
    }

    public override IEnumerator OnPostLoad()
    {
        yield return ColorCard.FadeToPicture(0.5f);
    }

}
