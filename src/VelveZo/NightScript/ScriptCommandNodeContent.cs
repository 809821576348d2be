using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace VelveZo.NightScript {
	/// <summary>
	/// A node that runs one command of StaticScriptCommands. InitWithCommand builds the command and its
	/// parameters; InitializePorts (called by the GraphNode) then gives it, in this order:
	/// "Last" and "Next" (none with [HideNextLastPorts], no "Next" with [HideDefaultNextNode]), one
	/// ParameterPort per parameter, named as the parameter (none for [HideParamPort] names and for the
	/// ScriptThreadMetaData argument), "Next_" + name for each [MultipleChoiceNode] name, "Next_" + index
	/// for each entry of the [VariableChoiceNode] list, and "Return", typed as the command's return
	/// type (none for void and IEnumerator commands).
	/// </summary>
	public class ScriptCommandNodeContent : GraphNodeContent {

		private const float PORT_TOP = 30f;
		private const float PORT_SPACING = 18f;

		private ScriptCommand _command;
		private string _commandName = string.Empty;
		private bool _active = true;

		private ReturnPort _returnPort;
		private Dictionary<string, ParameterPort> _parameterPorts = new Dictionary<string, ParameterPort>();

		public ScriptCommandNodeContent () : base() { }

		public ScriptCommand command { get { return _command; } }
		public string commandName { get { return _commandName; } }

		/// <summary>
		/// An inactive node is skipped when the script runs, but its Next is still followed.
		/// [AlwaysActive] commands are always active.
		/// </summary>
		public bool active {
			get { return _active || (_command != null && _command.GetAttribute<AlwaysActiveAttribute>() != null); }
			set { _active = value; }
		}

		/// <summary>
		/// The "Return" port, or null for void and IEnumerator commands.
		/// </summary>
		public ReturnPort returnPort { get { return _returnPort; } }

		public override Vector2 nodeSize {
			get {
				var widthAtt = _command != null ? _command.GetAttribute<NodeWidthAttribute>() : null;
				float width = widthAtt != null ? widthAtt.width : 200f;
				float height = Mathf.Max(PORT_TOP + PORT_SPACING * Mathf.Max(VisibleParameters().Count, ChoicePortNames().Count), VariableChoiceBottom()) + 10f;
				return new Vector2(width, Mathf.Max(height, 60f));
			}
		}

		public override string GetPainterType () {
			var painterAtt = _command != null ? _command.GetAttribute<NodePainterTypeAttribute>() : null;
			if (painterAtt != null) return painterAtt.typeName;
			return "ScriptCommandNodeContentPainter";
		}

		/// <summary>
		/// Builds the command named (a public static method of StaticScriptCommands) with its default
		/// parameters. objRef keeps the ids of the Unity objects the parameters hold (the Script's
		/// serializedObjects). Call it before the node is made, so that the ports fit the command.
		/// </summary>
		public void InitWithCommand (string name, IUnityObjectReference objRef) {
			if (string.IsNullOrEmpty(name) || typeof(StaticScriptCommands).GetMethod(name) == null) {
				throw new ArgumentException("There is no script command named '" + name + "'.");
			}
			_commandName = name;
			_command = new ScriptCommand(name, objRef);
			_command.Init();
		}

		#region Ports

		public override void InitializePorts () {
			_parameterPorts.Clear();
			_returnPort = null;
			if (_command == null) return;

			float width = nodeSize.x;
			if (_command.GetAttribute<HideNextLastPortsAttribute>() == null) {
				nodeRef.RegisterPort(new LastPort(nodeRef, "Last", new Vector2(-4f, 8f)));
				if (_command.GetAttribute<HideDefaultNextNodeAttribute>() == null) {
					nodeRef.RegisterPort(new NextPort(nodeRef, "Next", new Vector2(width + 4f, 8f)));
				}
			}

			var types = ParameterTypes();
			var parameters = VisibleParameters();
			for (int i = 0; i < parameters.Count; i++) {
				var port = new ParameterPort(nodeRef, parameters[i].name, new Vector2(-4f, PORT_TOP + PORT_SPACING * i), types[parameters[i].name]);
				nodeRef.RegisterPort(port);
				_parameterPorts[parameters[i].name] = port;
			}

			var choices = ChoicePortNames();
			for (int i = 0; i < choices.Count; i++) {
				nodeRef.RegisterPort(new NextPort(nodeRef, "Next_" + choices[i], new Vector2(width + 4f, PORT_TOP + PORT_SPACING * i)));
			}

			var variableChoice = _command.GetAttribute<VariableChoiceNodeAttribute>();
			var entries = VariableChoiceEntries();
			for (int i = 0; i < entries; i++) {
				nodeRef.RegisterPort(new NextPort(nodeRef, "Next_" + i, new Vector2(width + 4f, variableChoice.yBase + variableChoice.yInterval * i)));
			}

			var returnType = _command.returnType;
			if (returnType != typeof(void) && !typeof(IEnumerator).IsAssignableFrom(returnType)) {
				_returnPort = new ReturnPort(nodeRef, "Return", new Vector2(width + 4f, nodeSize.y - 10f), returnType);
				nodeRef.RegisterPort(_returnPort);
			}
		}

		/// <summary>
		/// The port a command fires with TriggerParallelThread(id): "Next_" + id; null when the node
		/// has no such port.
		/// </summary>
		public NextPort GetParallelPort (string id) {
			return nodeRef.GetPort("Next_" + id) as NextPort;
		}

		/// <summary>
		/// The parameters that get a port, in argument order.
		/// </summary>
		private List<Parameter> VisibleParameters () {
			var result = new List<Parameter>();
			if (_command == null) return result;
			var hidden = _command.GetAttributes<HideParamPortAttribute>();
			for (int i = 0; i < _command.parameterCount; i++) {
				var p = _command.GetParameter(i);
				if (p is MetaDataParameter) continue;
				if (hidden.Exists((HideParamPortAttribute att) => { return att.paramName == p.name; })) continue;
				result.Add(p);
			}
			return result;
		}

		private List<string> ChoicePortNames () {
			var att = _command != null ? _command.GetAttribute<MultipleChoiceNodeAttribute>() : null;
			return att != null ? new List<string>(att.choices) : new List<string>();
		}

		private int VariableChoiceEntries () {
			var att = _command != null ? _command.GetAttribute<VariableChoiceNodeAttribute>() : null;
			if (att == null) return 0;
			var list = _command.GetParameter(att.listParameterName);
			var entries = list != null ? list.value as IList : null;
			return entries != null ? entries.Count : 0;
		}

		private float VariableChoiceBottom () {
			var att = _command != null ? _command.GetAttribute<VariableChoiceNodeAttribute>() : null;
			if (att == null) return 0f;
			return att.yBase + att.yInterval * VariableChoiceEntries();
		}

		/// <summary>
		/// The argument types of the command's method by name (ports take the method's types, which a
		/// custom parameter class may not show).
		/// </summary>
		private Dictionary<string, Type> ParameterTypes () {
			var types = new Dictionary<string, Type>();
			foreach (var info in typeof(StaticScriptCommands).GetMethod(_commandName).GetParameters()) {
				types[info.Name] = info.ParameterType;
			}
			return types;
		}

		#endregion

		#region Run

		/// <summary>
		/// Gives each parameter whose port is linked the value pulled from that link. An int feeds a
		/// float parameter, and a Component feeds another Component parameter through GetComponent on
		/// its GameObject.
		/// </summary>
		public void LoadParameters () {
			if (_command == null) return;
			foreach (var pair in _parameterPorts) {
				var parameter = _command.GetParameter(pair.Key);
				if (parameter == null || pair.Value.connectionCount == 0) continue;

				object value = ConvertForParameter(pair.Value.PullValue(), pair.Value.parameterType);
				if (value != null || parameter is UnityObjectParameter) parameter.value = value;
			}
		}

		/// <summary>
		/// Runs the command with its parameters (linked ones pulled first) and returns its result.
		/// </summary>
		public override object GetValue () {
			if (_command == null) return null;
			LoadParameters();
			return _command.Execute();
		}

		private static object ConvertForParameter (object value, Type parameterType) {
			if (value == null || parameterType == null) return value;
			if (parameterType == typeof(float) && value is int) return (float)(int)value;
			if (typeof(Component).IsAssignableFrom(parameterType) && value is Component && !parameterType.IsInstanceOfType(value)) {
				var component = (Component)value;
				return component != null ? component.GetComponent(parameterType) : null;
			}
			return value;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Saves "command", "active" and "parameters" (each Parameter's ToDict; Unity objects as ids of
		/// the Script's serializedObjects).
		/// </summary>
		public override Dictionary<string, object> ToDict () {
			var dict = base.ToDict();
			dict.Add("command", _commandName);
			dict.Add("active", _active);
			var parameters = new List<object>();
			if (_command != null) {
				for (int i = 0; i < _command.parameterCount; i++) {
					parameters.Add(_command.GetParameter(i).ToDict());
				}
			}
			dict.Add("parameters", parameters);
			return dict;
		}

		/// <summary>
		/// Rebuilds the command and loads the saved parameter values by name. Saved parameters the
		/// command no longer has are dropped; new ones keep their defaults.
		/// </summary>
		protected override void LoadFromDict (Dictionary<string, object> dict) {
			base.LoadFromDict(dict);
			InitWithCommand((string)dict["command"], GraphObjectReference());
			if (dict.ContainsKey("active") && dict["active"] is bool) _active = (bool)dict["active"];

			var parameters = dict.ContainsKey("parameters") ? dict["parameters"] as List<object> : null;
			if (parameters == null) return;
			foreach (var p in parameters) {
				var paramDict = p as Dictionary<string, object>;
				if (paramDict == null || !(paramDict.ContainsKey("name") && paramDict["name"] is string)) continue;
				var parameter = _command.GetParameter((string)paramDict["name"]);
				if (parameter != null && paramDict.ContainsKey("value")) parameter.LoadFromDict(paramDict);
			}
		}

		/// <summary>
		/// The object table of the Script that owns the graph (or of any owner that is one itself).
		/// </summary>
		private IUnityObjectReference GraphObjectReference () {
			if (nodeRef == null || nodeRef.graphRef == null) return null;
			var owner = nodeRef.graphRef.referenceObject;
			if (owner is Script) return ((Script)owner).serializedObjects;
			return owner as IUnityObjectReference;
		}

		#endregion
	}
}
