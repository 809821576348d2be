using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

//NOTE: Creation of parameters out of editor stuff should only occur through this class right now, until
//binding is added

namespace VelveZo.NightScript
{

	/// <summary>
	/// New class for the new node editor and I guess the new nightscript.
	/// 
	/// A parameter is an associated name - value pair with some utility for templated variable reference 
	/// that call methods requires
	/// </summary>
	public class Parameter
	{
		public string displayName = string.Empty;
		protected object _value = null;

		protected IUnityObjectReference _objectRef = null;

		protected string _name = string.Empty;

		public Parameter(String paramName, object def = null)
		{
			_name = paramName;
			displayName = paramName.Nicify();
			// A null default leaves _value null.
			if(def != null) {
				_value = def;
			}
		}

		public String name
		{
			get
			{
				return _name;
			}
		}

		public virtual object value
		{
			get
			{
				return _value;
			}
			set
			{
				// Values not assignable to rawValueType are ignored without notice. Null clears a
				// value of a reference type.
				if(value == null ? !rawValueType.IsValueType : rawValueType.IsAssignableFrom(value.GetType())) {
					_value = value;
				}
			}
		}

		public virtual int height { get { return 18; } }

		public virtual Type rawValueType { get { return typeof(System.Object); } }

		public void SetName(String newName)
		{
			_name = newName;
		}

		public void SetSerializableObjectReference(IUnityObjectReference _ref) {
			_objectRef = _ref;
		}

		/// <summary>
		/// Will create a parameter using the default constructor, based on param type, enabling easier editing.
		/// 
		/// Will fail for types which do not have default constructors, types it can't handle will be some sort of
		/// base type - right now, strings if it doesn't match anything else
		/// </summary>
		public static Parameter CreateDefaultParameter(ParameterInfo info)
		{
			return CreateDefaultParameter(info.Name, info.ParameterType, info.DefaultValue);
		}

		/// <summary>
		/// Creates a parameter from a dictionary formed from a prior save of that parameter type. Should 
		/// be used to deserialize saved nodes.
		/// </summary>
		public static Parameter CreateDefaultParameter(Dictionary<string, object> data)
		{
			// Type.GetType returns null for an unknown name. A null type matches no branch below
			// and ends as UnsupportedParameter.
			Type valueType = System.Type.GetType((string)data["valueType"]);
			string name = (string)data["name"];

			Parameter newParam = CreateDefaultParameter(name, valueType);

			// This calls LoadValueFromDict directly, so a load failure propagates instead of being
			// logged as in LoadFromDict.
			newParam.LoadValueFromDict(data);

			return newParam;
		}

		public static Parameter CreateDefaultParameter(String pName, Type paramType)
		{
			// DBNull.Value means "no default", matching ParameterInfo.DefaultValue for parameters
			// without one. That lets null remain a real default.
			return CreateDefaultParameter(pName, paramType, DBNull.Value);
		}

		public static Parameter CreateDefaultParameter(String pName, Type paramType, object def)
		{
			// The checks run in order and the first match wins: exact primitives, then
			// UnityEngine.Object, IList, Enum, ScriptThreadMetaData.
			if (paramType == typeof(int))
			{
				return new IntegerParameter(pName, def == DBNull.Value ? 0 : (int)def);
			}
			else if (paramType == typeof(float))
			{
				return new NumberParameter(pName, def == DBNull.Value ? 0f : (float)def);
			}
			else if (paramType == typeof(String))
			{
				return new StringParameter(pName, def == DBNull.Value ? string.Empty : (string)def);
			}
			else if (paramType == typeof(bool))
			{
				return new BooleanParameter(pName, def == DBNull.Value ? false : (bool)def);
			}
			else if (typeof(UnityEngine.Object).IsAssignableFrom(paramType))
			{
				return new UnityObjectParameter(pName, def == DBNull.Value ? null: (UnityEngine.Object)def, paramType);
			}
			else if (typeof(System.Collections.IList).IsAssignableFrom(paramType))
			{
				// The element type is an array's element type or a generic list's first generic
				// argument, e.g. int for int[] and List<int>.
				return new ListParameter(pName, null, paramType.IsArray ? paramType.GetElementType() : paramType.GetGenericArguments()[0]);
			}
			else if (typeof(System.Enum).IsAssignableFrom(paramType))
			{
				return new EnumParameter(pName, def == DBNull.Value ? null : (Enum)def, paramType);
			}
			else if (typeof(ScriptThreadMetaData).IsAssignableFrom(paramType))
			{
				return new MetaDataParameter(pName);
			}

			// Any type not matched above keeps its default here.
			return new UnsupportedParameter(pName, def);
		}

		public static Parameter CreateCustomParameter(ParameterInfo info, ParameterClassTypeAttribute parameterClassTypeAtt)
		{
			return CreateCustomParameter(info.Name, info.ParameterType,
				parameterClassTypeAtt.parameterClassType, info.DefaultValue, parameterClassTypeAtt.constructorParams);
		}

		public static Parameter CreateCustomParameter(String pName, Type paramType,
			Type parameterClassType, object def, object[] ctorParams)
		{
			object newParam = null;

			//should do a custom anaylsis here - just hardcoded for now
			if(typeof(ListParameter).IsAssignableFrom(parameterClassType)) {
				newParam = Activator.CreateInstance(parameterClassType, new object[] { pName, null, paramType.GetGenericArguments()[0] });
			} else if(typeof(UnityObjectParameter).IsAssignableFrom(parameterClassType)){
				newParam = Activator.CreateInstance(parameterClassType, new object[] { pName, def == DBNull.Value ? null : def, paramType});
			}else if(typeof(Parameter).IsAssignableFrom(parameterClassType)) {
				//assumes the first two are always a name and value - just in use here, maybe should put elsewhere?
				List<object> paramList = new List<object>();
				paramList.Add(pName);
				// Value types get their zero value, e.g. 0 for int, and reference types get null.
				// info.DefaultValue is not used in this branch.
				paramList.Add(paramType.IsValueType ? Activator.CreateInstance(paramType) : null);
				// ctorParams must not be null. The constructor chosen must take name, value, then
				// these extra arguments in this order.
				paramList.AddRange(ctorParams);

				newParam = Activator.CreateInstance(parameterClassType, paramList.ToArray(), new object[0]);
			}

			if(newParam != null) {
				return (Parameter)newParam;
			}

			// Null when parameterClassType is not a Parameter type.
			return null;
		}

		public virtual Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("name", _name);
			dict.Add("value", _value);
			dict.Add("paramType", this.GetType().ToString());
			// The Type object itself is stored, not its name.
			dict.Add("valueType", rawValueType);

			return dict;
		}

		public void LoadFromDict(Dictionary<string, object> data)
		{
			// The name is assigned before the value is loaded, so it survives a failed value load.
			this._name = (string)data["name"];
			try {
				LoadValueFromDict(data);
			} catch(Exception e) {
				Debug.LogWarning("Value for parameter '" + _name + "' could not be loaded from JSON file.\n\n" + e.Message + "\n\n" + e.StackTrace);
				//pass & do nothing
			}
		}

		protected virtual void LoadValueFromDict(Dictionary<string, object> data)
		{
			this._value = data["value"];		
		}
	}
}
