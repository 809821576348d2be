/*
 * Wraps one public method of StaticScriptCommands, found by name through reflection, as a command
 * whose arguments are Parameter objects. Init must run before GetParameter or Execute. It builds a
 * custom Parameter for each argument named by a ParameterClassTypeAttribute and a default one for
 * the rest, gives each the object reference, and applies display names. Execute reads each
 * parameter's value and invokes the method statically, returning whatever it returns.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

namespace VelveZo.NightScript {
	public class ScriptCommand {
		
		private MethodInfo _methodInfo;
		private System.Reflection.ParameterInfo[] _paramInfo;
		private IUnityObjectReference _objRef;
		
		private Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();

		public ScriptCommand (string name, IUnityObjectReference objRef) {
			// A name with no matching public method leaves _methodInfo null, and the next line
			// then throws.
			_methodInfo = typeof(StaticScriptCommands).GetMethod(name);
			_objRef = objRef;
			_paramInfo = _methodInfo.GetParameters();
		}

		public string methodName { get { return _methodInfo.Name; } }
		public int parameterCount { get { return _paramInfo.Length; } }
		public System.Type returnType { get { return _methodInfo.ReturnType; } }

		#region Parameters

		public void Init () {
			UpdateParameters();
		}

		public Parameter GetParameter (int i) {
			// Builds a fresh list on each call, and index i follows the dictionary's enumeration
			// of its values.
			var parameters = new List<Parameter>();
			parameters.AddRange(_parameters.Values);
			return parameters[i];
		}

		public Parameter GetParameter (string name) {
			if (_parameters.ContainsKey(name)) return _parameters[name];
			return null;
		}
		
		#endregion

		#region Execute

		public object Execute () {
			// The array is sized from the built parameters, so before Init no arguments are
			// passed.
			var parameters = new object[_parameters.Count];
			for (int i=0; i<parameters.Length; i++) {
				parameters[i] = GetParameter(i).value;
			}

			return Execute(parameters);
		}

		private object Execute (object[] parameters) {
			// The target is null because the method is static.
			return _methodInfo.Invoke(null, parameters);
		}

		public void UpdateMetaDataRef (ScriptThreadMetaData meta) {
			// Gives every metadata parameter the calling thread's metadata, so the command can
			// report back to that thread.
			for (int i = 0; i < parameterCount; i++) {
				var p = GetParameter(i);
				if (p != null && typeof(MetaDataParameter).IsAssignableFrom(p.GetType())) {
					((MetaDataParameter)p).metaData = meta;
				}
			}
		}

		#endregion
		
		private void UpdateParameters () {
			_parameters.Clear();
			var classTypeAtts = GetAttributes<ParameterClassTypeAttribute>();
			foreach (var info in _paramInfo) {
				// Matches the attribute to the method argument by name.
				var paramAtt = classTypeAtts.Find((ParameterClassTypeAttribute att) => { return att.paramName == info.Name; });
				if (paramAtt != null) {
					var p = Parameter.CreateCustomParameter(info, paramAtt);
					p.SetSerializableObjectReference(_objRef);
					_parameters.Add(info.Name, p);
				}
				else {
					var p = Parameter.CreateDefaultParameter(info);
					p.SetSerializableObjectReference(_objRef);
					_parameters.Add(info.Name, p);
				}
			}

			// Display names are applied after all parameters exist, and a name with no matching
			// parameter is ignored.
			var displayNameAtts = GetAttributes<ParamDisplayNameAttribute>();
			foreach (var att in displayNameAtts) {
				var p = GetParameter(att.paramName);
				if (p != null) {
					p.displayName = att.niceName;
				}
			}
		}

		public List<T> GetAttributes<T> () where T : System.Attribute {
			// Attributes from inherited declarations are included.
			var atts = (T[])_methodInfo.GetCustomAttributes(typeof(T), true);
			var result = new List<T>();
			foreach (var att in atts) {
				result.Add(att);
			}
			return result;
		}

		public T GetAttribute<T> () where T : System.Attribute {
			var list = GetAttributes<T>();
			if (list.Count > 0) return list[0];
			return null;
		}
	}
}
