/*
 * Base for a component in the loading scene that LevelLoader finds. LevelLoader passes it the
 * target scene name through Setup and runs its OnPreLoad before and its OnPostLoad after the
 * background load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LoadScreen : MonoBehaviour
{

    protected string _currentLoadingScene = string.Empty;

    public abstract IEnumerator OnPreLoad();
    public abstract IEnumerator OnPostLoad();

    public void Setup(string loadingScene)
    {
        _currentLoadingScene = loadingScene;
    }
}
