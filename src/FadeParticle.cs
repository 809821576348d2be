using System.Collections;
using UnityEngine;

public class FadeParticle : MonoBehaviour
{
    private float _current = 1f;

    void Awake()
    {
    }

    public void SetEmission(float percent)
    {
    }

    /// <summary>
    /// Steps emission from its current level to the target over time seconds; the last level is
    /// written again after the loop so it ends exactly on the target.
    /// </summary>
    public IEnumerator FadeEmission(float targetPercent, float time)
    {
        float t = 0f;
        float start = _current;
        while (t < time)
        {
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            _current = Mathf.Lerp(start, targetPercent, t / time);
            SetEmission(_current);
            yield return null;
        }
        _current = targetPercent;
        SetEmission(_current);
    }
}
