using UnityEngine;
using System.Collections;

/// <summary>
/// The staging scene's load screen: its group fades in before the background load and out once the
/// scene is ready, and the label names what is loading.
/// </summary>
public class FadingLoadScreen : LoadScreen
{
    public CanvasGroup group;
    public UnityEngine.UI.Text label;
    public float fadeTime = 0.25f;

    public override IEnumerator OnPreLoad()
    {
        if (label != null)
        {
            label.text = "Loading " + _currentLoadingScene + "...";
        }
        if (group != null)
        {
            group.alpha = 0f;
            yield return group.Fade(1f, fadeTime);
        }
    }

    public override IEnumerator OnPostLoad()
    {
        if (group != null)
        {
            yield return group.Fade(0f, fadeTime);
        }
    }
}
