using UnityEngine;

/// <summary>
/// Value input of a node. It links only to ReturnPorts (the ReturnPort decides which return types
/// fit parameterType) and pulls its value from the first one.
/// </summary>
public class ParameterPort : GraphNodePort {

	private System.Type _parameterType;

	public ParameterPort(GraphNode node, string portName, Vector2 offst, System.Type paramType) : base(node, portName, offst) {
		_parameterType = paramType;
	}

	public System.Type parameterType { get { return _parameterType; } }

	public override bool IsConnectionValidTo(GraphNodePort port) {
		return port is ReturnPort;
	}

	/// <summary>
	/// The value of the linked ReturnPort, or null when nothing is linked.
	/// </summary>
	public object PullValue() {
		ReturnPort source = mainConnection as ReturnPort;
		if(source == null) return null;
		return source.GetValue();
	}
}
