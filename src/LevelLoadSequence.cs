/*
 * Base load sequence whose four hooks LevelLoader runs in order around a load. Each hook does
 * nothing by default, and the staging scene defaults to the global loading scene.
 */
using UnityEngine;
using System.Collections;

public class LevelLoadSequence
{

    public virtual string stagingLevel
    {
        get
        {
            return GlobalValueManager.main.loadingScene;
        }
    }

    public virtual IEnumerator OnPreLoad() { yield break; }
    public virtual IEnumerator OnStartLoad() { yield break; }
    public virtual IEnumerator OnFinishLoad() { yield break; }
    public virtual IEnumerator OnPostLoad() { yield break; }
}
