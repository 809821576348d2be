/*
 * Scales the emission rate of the ParticleSystem on the same object, as a fraction of the rate it
 * had in Awake. The scaling is applied either at once or by a coroutine that ramps from the last
 * faded level.
 */
using System.Collections;
using UnityEngine;

public class FadeParticle : MonoBehaviour
{
    private float _current = 1f;
    ParticleSystem _particles;
    float _fullRate;

    void Awake()
    {
        _particles = GetComponent<ParticleSystem>();
        _fullRate = _particles.emission.rateOverTimeMultiplier;
    }

    public void SetEmission(float percent)
    {
        var emission = _particles.emission;
        emission.rateOverTimeMultiplier = _fullRate * percent;
    }

    public IEnumerator FadeEmission(float targetPercent, float time)
    {
        float t = 0f;
        // Starts from the level the last fade left, since only the coroutine updates _current and
        // direct SetEmission calls do not.
        float start = _current;
        // With a time of zero or less the loop is skipped and the target applies at once.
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
