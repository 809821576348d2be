/*
 * Turns an object's public fields into a JSON string and rebuilds an object of the recorded
 * runtime type from such a string. Fields that hold Unity objects are not written directly. An
 * IUnityObjectReference hands out an integer id for each one on save and resolves the id on load.
 * SetObjectReference must therefore be called before Serialize whenever such fields exist,
 * otherwise those fields are only logged and left out.
 */
using System;
using System.Reflection;
using UnityEngine;
using MiniJSON;

public class SoftSerializableObject
{
	private FieldInfo[] _fieldInfo;
	private IUnityObjectReference _objectRef;

	public SoftSerializableObject()
	{
		// Taken from the runtime type, so a subclass's public fields are included too.
		_fieldInfo = GetType().GetFields();
	}

	public FieldInfo[] fields { get { return _fieldInfo; } }

	public void SetObjectReference(IUnityObjectReference objRef)
	{
		_objectRef = objRef;
	}

	#region Save and Load
	public string Serialize()
	{
		DataHelper data = new DataHelper();
		// The full type name is stored because Deserialize later passes it to Type.GetType.
		data.SetValue<string>("__type", GetType().ToString());

		foreach(FieldInfo field in GetType().GetFields())
		{
			if(typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
			{
				if(_objectRef == null)
				{
					Debug.Log("ObjectRef not set!");
				}
				else
				{
					UnityEngine.Object obj = (UnityEngine.Object)field.GetValue(this);
					int id = _objectRef.AddObjectReference(obj);
					data.SetValue<int>(field.Name, id);
				}
			}
			else
			{
				data.SetValue(field.Name, field.GetValue(this));
			}
		}

		return Json.Serialize(data.data);
	}

	public static SoftSerializableObject Deserialize(string json, IUnityObjectReference objRef)
	{
		DataHelper data = new DataHelper(Json.Deserialize(json));
		// A missing "__type" falls back to the base class, and the resolved type needs a
		// parameterless constructor for CreateInstance.
		Type type = Type.GetType(data.GetValue<string>("__type", "SoftSerializableObject"));

		SoftSerializableObject result = (SoftSerializableObject)Activator.CreateInstance(type);
		result._objectRef = objRef;

		foreach(FieldInfo field in result.GetType().GetFields())
		{
			object value = data.GetValue(field.Name, (object)null);
			// Absent or null entries are skipped, so those fields keep their constructor defaults.
			if(value == null) continue;

			if(typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
			{
				if(result._objectRef == null)
				{
					Debug.LogError("ObjectRef not set!");
				}
				else
				{
					field.SetValue(result, result._objectRef.GetObjectReference((int)value));
				}
			}
			else
			{
				field.SetValue(result, value);
			}
		}

		return result;
	}
	#endregion
}
