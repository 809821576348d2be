/*
 * Gathers once, in Awake, the child renderers and UI graphics whose material has an _Intensity
 * property, plus all child lights. It then pushes one shared color and intensity to them.
 * Intensity can be set directly, faded by a coroutine, or rewritten every LateUpdate when
 * constantUpdate is on. Color starts from startingColor. Children added after Awake are not
 * collected.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Controls the glow color and intensity of the renderers, UI graphics and lights beneath this object
/// </summary>
public class GlowingObject : MonoBehaviour {

    public bool constantUpdate;
	/// <summary>
	/// -100 stands for "never set", so the first real assignment differs from it and passes the
	/// equality check in SetIntesity.
	/// </summary>
	private float _intensity = -100f;

    public Color startingColor = Color.white;

    List<Renderer> _renderers = new List<Renderer>();
    List<Graphic> _uiGraphics = new List<Graphic>();
    List<Light> _lights = new List<Light>();

    /// <summary>
    /// Applies to lights only; intensity 2 with a multiplier of 0.5 gives the lights an intensity
    /// of 1.
    /// </summary>
    public float lightMultiplier = 1f;

    public float intensity
    {
        get
        {
            return _intensity;
        }
        set
        {
            // Uses the unforced path, so assigning the current value again does nothing.
            SetIntesity(value, false);
        }
    }

    public Color color
    {
        get { return _color; }
        set { SetColor(value); }
    }

    private Color _color = Color.white;

    private float _internalIntensity = 1f;

    void Awake()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        Light[] lights = GetComponentsInChildren<Light>();
        Graphic[] graphics = GetComponentsInChildren<Graphic>();

        foreach (var r in renderers)
        {
            // Reading material gives this renderer its own instance, so later color and float
            // changes affect only this object.
            if (r.material.HasProperty("_Intensity"))
            {
                _renderers.Add(r);
            }
        }

        foreach (var g in graphics)
        {
            if (g.material.HasProperty("_Intensity"))
            {
                _uiGraphics.Add(g);
            }
        }

        // Lights are not filtered, and unlike renderers and graphics they are updated even when
        // inactive.
        foreach (var l in lights)
        {
            _lights.Add(l);
        }

        SetColor(startingColor);
    }

    public void FadeIntensity(float target, float time)
    {
        StartCoroutine(_FadeIntensity(target, time));
    }

    /// <summary>
    /// t runs from 0 to 1 at 1/time per second; with time 2 at 60 fps it advances about 0.0083 per
    /// frame. A time near zero reaches the target in a single frame. Nothing stops an earlier fade,
    /// so overlapping fades write in turn.
    /// </summary>
    IEnumerator _FadeIntensity(float target, float time)
    {
        float t = 0f;
        float start = intensity;
        while (t < 1)
        {
            if (time > Mathf.Epsilon)
            {
                t = Mathf.MoveTowards(t, 1f, Time.deltaTime / time);
            }
            else
            {
                t = 1f;
            }
            intensity = Mathf.Lerp(start, target, t);
            yield return null;
        }
    }

    /// <summary>
    /// When constantUpdate is on, the value is written again every frame, so objects that
    /// reactivate pick up the current glow.
    /// </summary>
    void LateUpdate()
    {
        if (constantUpdate)
        {
            _internalIntensity = _intensity;
            SetIntesity(_intensity, true);
        }
    }

    /// <summary>
    /// Gives a graphic outside the collected lists the current color and intensity, through its
    /// rendering material.
    /// </summary>
    public void UpdateSprite(Graphic graphic)
    {
        graphic.color = _color;
        graphic.materialForRendering.SetFloat("_Intensity", _intensity);
    }

    void SetColor(Color col)
    {
        _color = col;
        for (int i = 0; i < _renderers.Count; i++)
        {
            // Inactive children are skipped and keep their old color until it is set again.
            if (_renderers[i].gameObject.activeInHierarchy)
            {
                _renderers[i].material.color = col;
            }
        }
        for (int i = 0; i < _lights.Count; i++)
        {
            _lights[i].color = col;
        }
        for (int i = 0; i < _uiGraphics.Count; i++)
        {
            if (_uiGraphics[i].gameObject.activeInHierarchy)
            {
                _uiGraphics[i].color = col;
            }
        }
    }

    public void SetIntesity(float intens, bool force)
    {
        // force skips the same-value shortcut; LateUpdate uses it to reach children that were
        // inactive when the value last changed.
        if (_intensity == intens && !force) { return; }
        _intensity = intens;
        for (int i = 0; i < _renderers.Count; i++)
        {
            if (_renderers[i].gameObject.activeInHierarchy && _renderers[i].material.HasProperty("_Intensity"))
            {
                _renderers[i].material.SetFloat("_Intensity", intens);
            }
        }
        for (int i = 0; i < _lights.Count; i++)
        {
            _lights[i].intensity = intens * lightMultiplier;
        }
        for (int i = 0; i < _uiGraphics.Count; i++)
        {
            if (_uiGraphics[i].gameObject.activeInHierarchy)
            {
                _uiGraphics[i].materialForRendering.SetFloat("_Intensity", intens);
            }
        }
    }

    /// <summary>
    /// Only renderers are affected; UI graphics and lights are left alone.
    /// </summary>
    public void SetProperty(string propName, float amt)
    {
        foreach (var r in _renderers)
        {
            if (r.material.HasProperty(propName))
            {
                r.material.SetFloat(propName, amt);
            }
        }
    }
}
