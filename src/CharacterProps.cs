/*
 * Manages named props and mount points on a character. Awake hides all props and reads two shader
 * values from the character's material. Enabling and disabling props keeps a count of visible
 * props. When that count goes from 0 to 1, _Flat and _VertOffset are set to zero to ghost the
 * mesh, and when it falls back to 0 the values read in Awake are restored. SetPropToMount moves a
 * prop under its mount's parent: a hidden prop snaps into place and a visible one is tweened
 * there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterProps : MonoBehaviour
{
    /// <summary>
    /// Name lookups over these lists are linear, so with duplicate names the first entry wins.
    /// </summary>
    [System.Serializable]
    public struct CharacterPropEntry
    {
        public GameObject obj;
        public string name;
    }

    public List<CharacterPropEntry> props = new List<CharacterPropEntry>();
    public List<CharacterPropEntry> propMounts = new List<CharacterPropEntry>();
    public Renderer characterRenderer;

    /// <summary>
    /// Number of props counted as visible; only its changes to exactly 1 and to exactly 0 touch the
    /// material.
    /// </summary>
    int _enabledCount = 0;
    float _initFlatAmt;
    float _initVertOffset;

    private void Awake()
    {
        if (characterRenderer == null)
            characterRenderer = GetComponentInChildren<Renderer>();

        if (characterRenderer != null)
        {
            // These are the baseline values that DecreaseCount restores. Reading renderer.material
            // gives this renderer its own material instance, so the changes don't affect other
            // users of the shared material.
            _initVertOffset = characterRenderer.material.GetFloat("_VertOffset");
            _initFlatAmt = characterRenderer.material.GetFloat("_Flat");
        }

        // Hiding every prop here makes the count's start value of 0 match the number of visible
        // props.
        foreach (CharacterPropEntry entry in props)
        {
            entry.obj.SetActive(false);
        }
    }

    /// <summary>
    /// Logs an error and returns null for an unknown name, so HasProp also logs an error whenever
    /// it returns false.
    /// </summary>
    public GameObject GetProp(string name)
    {
        foreach (CharacterPropEntry entry in props)
        {
            if (entry.name == name)
                return entry.obj;
        }

        Debug.LogError("Prop '" + name + "' was not found on '" + this.gameObject.name + "'.");
        return null;
    }

    public bool HasProp(string name)
    {
        return GetProp(name) != null;
    }

    public GameObject GetMount(string name)
    {
        foreach (CharacterPropEntry entry in propMounts)
        {
            if (entry.name == name)
                return entry.obj;
        }

        Debug.LogError("Prop mount '" + name + "' was not found on '" + this.gameObject.name + "'.");
        return null;
    }

    /// <summary>
    /// Counts only the hidden-to-visible change, so enabling the same prop twice adds one. E.g.
    /// enable A, enable A, enable B gives a count of 2.
    /// </summary>
    public void EnableProp(string name)
    {
        GameObject propObj = GetProp(name);
        if (propObj != null)
        {
            // First incarnation, is now visible
            if (!propObj.activeSelf)
                IncreaseCount();

            propObj.SetActive(true);
        }
    }

    /// <summary>
    /// Counts only the visible-to-hidden change, mirroring EnableProp, so disabling a prop that is
    /// already hidden leaves the count alone.
    /// </summary>
    public void DisableProp(string name)
    {
        GameObject propObj = GetProp(name);
        if (propObj != null)
        {
            // Final incarnation is now invisible
            if (propObj.activeSelf)
                DecreaseCount();

            propObj.SetActive(false);
        }
    }

    // Ghosting effect that vanishes the original character mesh
    public void IncreaseCount()
    {
        // Only the step from 0 to 1 flattens the mesh; later increments just raise the count. The
        // method is public, so outside calls also shift when the restore happens.
        _enabledCount++;

        if (_enabledCount == 1 && characterRenderer != null)
        { 
            if(characterRenderer.material.HasProperty("_Flat"))
                characterRenderer.material.SetFloat("_Flat", 0);
            if(characterRenderer.material.HasProperty("_VertOffset"))
                characterRenderer.material.SetFloat("_VertOffset", 0);
        }
    }

    // Bring back character mesh once all props are disabled
    public void DecreaseCount()
    {
        // The material is restored only on reaching exactly 0. An extra decrement below zero is
        // clamped back to 0 without touching the material, so the next prop enabled again gives
        // the 0 to 1 step.
        _enabledCount--;

        if (_enabledCount == 0)
        {
            if (characterRenderer != null)
            {
                // Return character's material back to its original state once all props are gone
                if (characterRenderer.material.HasProperty("_Flat"))
                    characterRenderer.material.SetFloat("_Flat", _initFlatAmt);
                if (characterRenderer.material.HasProperty("_VertOffset"))
                    characterRenderer.material.SetFloat("_VertOffset", _initVertOffset);

            }
        }
        else if (_enabledCount < 0)
        {
            _enabledCount = 0;
        }
    }

    /// <summary>
    /// The copy is placed at the prop's world pose with no parent and is made active, but it is not
    /// counted in the visible-prop count.
    /// </summary>
    public void CloneProp(string name)
    {
        GameObject propObj = GetProp(name);
        if (propObj != null)
        {
            GameObject o = Instantiate(propObj, propObj.transform.position, propObj.transform.rotation);
            o.SetActive(true);
        }
    }

    /// <summary>
    /// An empty mount name returns silently, while an unknown prop or mount is logged by the
    /// getters. The prop is neither activated nor counted here.
    /// </summary>
    public void SetPropToMount(string prop, string mount)
    {
        if (string.IsNullOrEmpty(mount))
            return;

        GameObject propObj = GetProp(prop);
        if (propObj != null)
        {
            // This must be read before reparenting. A hidden prop snaps to the mount's local pose,
            // and a visible one is tweened over 0.35 s. Assigning transform.parent keeps the world
            // pose, so the tween starts from where the prop was.
            bool isNew = !propObj.activeSelf;
            GameObject propMount = GetMount(mount);
            if (propMount != null)
            {
                // Parent it to the same parent as the prop mount obj
                propObj.transform.parent = propMount.transform.parent;

                if(isNew)
                {
                    propObj.transform.localPosition = propMount.transform.localPosition;
                    propObj.transform.localRotation = propMount.transform.localRotation;
                }
                else
                {
                    // Tween the prop in to local position 0 (same as propMount)
                    iTween.MoveTo(propObj, new Hashtable()
                    {
                        {"position", propMount.transform.localPosition},
                        {"islocal", true},
                        {"time", 0.35f},
                        {"easeType", iTween.EaseType.easeInOutSine},
                    });

                    // Tween prop to transform in upon parenting
                    iTween.RotateTo(propObj, new Hashtable()
                    {
                        {"rotation", propMount.transform.localEulerAngles},
                        {"islocal", true},
                        {"time", 0.35f},
                        {"easeType", iTween.EaseType.easeInOutSine},
                    });
                }
                
            }
        }
    }

    /// <summary>
    /// Names come back in list order, with duplicates kept.
    /// </summary>
    public List<string> GetPropList()
    {
        List<string> names = new List<string>();
        foreach (CharacterPropEntry entry in props)
        {
            names.Add(entry.name);
        }
        return names;
    }
}
