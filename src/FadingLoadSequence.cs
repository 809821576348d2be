/*
 * Fades the screen to black before and after the staging scene and back to the picture in between,
 * using ColorCard. After the real scene activates, it fades in over 0.5 s when play begins, over 2
 * s when only the menu is shown, and otherwise leaves the screen black.
 */
using UnityEngine;
using System.Collections;

public class FadingLoadSequence : LevelLoadSequence
{

    public override IEnumerator OnPreLoad()
    {
        yield return ColorCard.FadeToBlack(0.5f);
    }

    public override IEnumerator OnStartLoad()
    {
        yield return ColorCard.FadeToPicture(0.5f);
    }

    public override IEnumerator OnFinishLoad()
    {
        yield return ColorCard.FadeToBlack(0.5f);
    }

    public override IEnumerator OnPostLoad()
    {
        if (LevelLoader.main.beginSceneOnLoad)
        {
            yield return null;
            yield return ColorCard.FadeToPicture(0.5f);
        }
        else if (LevelLoader.main.showMenuOnLoad)
        {
            yield return null;
            yield return ColorCard.FadeToPicture(2f);
        }
    }

}
