/*
 * Keeps a list of named, typed Parameter objects as global game variables, with typed get and set
 * helpers, adding, renaming and removal. In the editor the asset's list is saved through Unity
 * serialization as one JSON string per parameter in _serializedDefaults. At play time main returns
 * a clone of the asset, registered with SaveUtility under "GlobalVariables", so runtime changes
 * are made on the clone. That clone saves and loads its state as a JSON array of per-parameter
 * strings, and ResetState rebuilds it from the asset's defaults. The three attributes are empty
 * PropertyAttribute markers for fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using VelveZo.NightScript;

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableBoolAttribute : PropertyAttribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableIntegerAttribute : PropertyAttribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableStringAttribute : PropertyAttribute
{
}

public class GlobalVariableManager : SingletonAsset, ISerializationCallbackReceiver, ISaveable
{
    private static GlobalVariableManager _main = null;

    /// <summary>
    /// The play-mode clone; the asset held in _main stays the source of default values.
    /// </summary>
    private static GlobalVariableManager _runtimeMain;

    public static GlobalVariableManager main
    {
        get
        {
            // Outside play mode callers edit the asset itself, so values set in the editor end up
            // in its serialized defaults.
            if (!Application.isPlaying)
            {
                return getMain<GlobalVariableManager>(ref _main);
            }
            getMain<GlobalVariableManager>(ref _main);
            if (_runtimeMain == null)
            {
                // The clone is made and registered for saving only when none exists yet.
                _runtimeMain = Instantiate(_main);
                SaveUtility.RegisterSaveable("GlobalVariables", _runtimeMain);
            }
            return _runtimeMain;
        }
    }

    /// <summary>
    /// True once the asset has been resolved, even if no runtime clone exists yet.
    /// </summary>
    public static bool isInit
    {
        get { return _main != null; }
    }

    public List<string> GetVariableNameList()
    {
        List<string> keys = new List<string>();
        foreach (Parameter param in _variables)
        { keys.Add(param.name); }
        return keys;
    }

    /// <summary>
    /// Keeps names whose stored type is assignable from the given type: an int parameter matches
    /// type int, but a float parameter does not, because reflection ignores numeric conversions.
    /// backwards reverses the list order.
    /// </summary>
    public List<string> GetVariableNameList(System.Type type, bool backwards = false)
    {
        List<string> keys = new List<string>();
        foreach (Parameter param in _variables)
        {
            if (param.rawValueType.IsAssignableFrom(type))
            { keys.Add(param.name); }
        }
        if (backwards)
        {
            keys.Reverse();
        }
        return keys;
    }

    public Parameter this[string name]
    {
        get { return GetVariable(name); }
    }

    /// <summary>
    /// Linear search by exact name that returns the first match or null; the indexer uses it too,
    /// so each lookup is O(n).
    /// </summary>
    public Parameter GetVariable(string name)
    {
        foreach (Parameter param in _variables)
        {
            if (param.name == name)
            {
                return param;
            }
        }
        return null;
    }

    /// <summary>
    /// Checks the runtime type of the stored value. A missing name or a mismatch logs an error and
    /// returns def, so Get&lt;float&gt; on an int variable holding 3 returns def, because a boxed
    /// int is not a float.
    /// </summary>
    public T Get<T>(string name, T def)
    {
        Parameter param = GetVariable(name);

        if (param != null && typeof(T).IsAssignableFrom(param.value.GetType()))
        {
            return (T)param.value;
        }
        else
        {
            Debug.LogError("Error getting value of variable '" + name + "'. " + typeof(T) + " " + (param != null ? param.value.GetType().ToString() : string.Empty));
            return def;
        }
    }

    public int GetInt(string name)
    {
        return Get<int>(name, 0);
    }

    public float GetFloat(string name)
    {
        return Get<float>(name, 0f);
    }

    public bool GetFlag(string name)
    {
        return Get<bool>(name, false);
    }

    public string GetString(string name)
    {
        return Get<string>(name, string.Empty);
    }

    /// <summary>
    /// A missing name is first created with type T. An existing one is written only if T can hold
    /// its stored type, so SetInt on a float variable logs an error and leaves the value unchanged.
    /// </summary>
    public void Set<T>(string name, T value)
    {
        Parameter param = GetVariable(name);
        if (param == null)
        {
            AddVariable(name, typeof(T));
            param = GetVariable(name);
        }
        else if (!typeof(T).IsAssignableFrom(param.rawValueType))
        {
            Debug.LogError("Trying to set a parameter '" + name + "' of type '" + param.rawValueType + "' to a value of type '" + typeof(T) + "'.");
            return;
        }

        param.value = value;
    }

    public void SetInt(string name, int value)
    {
        Set<int>(name, value);
    }

    public void SetFloat(string name, float value)
    {
        Set<float>(name, value);
    }

    public void SetFlag(string name, bool value)
    {
        Set<bool>(name, value);
    }

    public void SetString(string name, string value)
    {
        Set<string>(name, value);
    }

    [HideInInspector, SerializeField]
    List<string> _serializedDefaults = new List<string>();
    /// <summary>
    /// The live parameter list, which is not serialized directly.
    /// </summary>
    List<Parameter> _variables = new List<Parameter>();

    const bool RETAIN_DISCONTINUED_VALUES = true;

    public void OnBeforeSerialize()
    {
        SaveToDefaults();
    }

    /// <summary>
    /// Edits to _variables reach the asset only through this rebuild.
    /// </summary>
    void SaveToDefaults()
    {
        List<string> newDefaults = new List<string>();
        foreach (var v in _variables)
        {
            newDefaults.Add(Json.Serialize(v.ToDict()));
        }

        _serializedDefaults.Clear();
        _serializedDefaults = newDefaults;
    }

    public void OnAfterDeserialize()
    {
        LoadDefaults();
    }

    /// <summary>
    /// Display names are reset to names, and when a name repeats only its first entry is kept.
    /// </summary>
    public void LoadDefaults()
    {
        _variables.Clear();
        foreach (var serializedParameter in _serializedDefaults)
        {
            Parameter param = Parameter.CreateDefaultParameter((Dictionary<string, object>)Json.Deserialize(serializedParameter));
            param.displayName = param.name;
            if (this[param.name] == null)
            {
                _variables.Add(param);
            }
        }
    }

    /// <summary>
    /// The result is a JSON array whose items are themselves JSON strings, which is why
    /// LoadStateFromJSON decodes each item a second time.
    /// </summary>
    public string SaveStateToJSON()
    {
        List<string> parameters = new List<string>();
        foreach (Parameter param in _variables)
        {
            parameters.Add(Json.Serialize(param.ToDict()));
        }
        return Json.Serialize(parameters);
    }

    /// <summary>
    /// Merges rather than replaces. Saved values overwrite parameters that exist by name, unknown
    /// saved parameters are appended, and variables missing from the save keep their current
    /// values. Null or non-array input does nothing.
    /// </summary>
    public void LoadStateFromJSON(string json)
    {
        var variables = Json.Deserialize(json);
        if (variables != null)
        {
            var list = variables as List<object>;
            if (list != null)
                foreach (var param in list)
                {
                    Parameter newParam = Parameter.CreateDefaultParameter((Dictionary<string, object>)Json.Deserialize((string)param));
                    Parameter existParam = GetVariable(newParam.name);
                    if (existParam != null)
                    {
                        existParam.LoadFromDict((Dictionary<string, object>)Json.Deserialize((string)param));
                        existParam.displayName = existParam.name;
                    }
                    else
                    {
                        _variables.Add(newParam);
                    }
                }
        }
    }

    /// <summary>
    /// Reads the defaults of the asset in _main rather than this instance's own, so on the runtime
    /// clone it discards every play-time change and addition. It needs _main to be resolved.
    /// </summary>
    public void ResetState()
    {
        _variables.Clear();
        foreach (string serializedParameter in _main._serializedDefaults)
        {
            Parameter param = Parameter.CreateDefaultParameter((Dictionary<string, object>)Json.Deserialize(serializedParameter));
            param.displayName = param.name;
            if (this[param.name] == null)
            {
                _variables.Add(param);
            }
        }
    }

    /// <summary>
    /// Null, empty or already used names are ignored.
    /// </summary>
    public void AddVariable(string name, System.Type type)
    {
        if (!string.IsNullOrEmpty(name) && this[name] == null)
        {
            var param = Parameter.CreateDefaultParameter(name, type);
            param.displayName = name;
            _variables.Add(param);
        }
    }

    public void RemoveVariable(string name)
    {
        if (this[name] != null)
        {
            _variables.Remove(this[name]);
        }
    }

    /// <summary>
    /// Renames only when the old name exists and the new name is non-empty and unused; otherwise it
    /// does nothing.
    /// </summary>
    public void RenameVariable(string oldName, string newName)
    {
        if (!string.IsNullOrEmpty(newName) && this[oldName] != null && this[newName] == null)
        {
            this[oldName].SetName(newName);
        }
    }
}
