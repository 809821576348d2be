using UnityEngine;

/// <summary>
/// Flow input of a node. It links only to NextPorts.
/// </summary>
public class LastPort : GraphNodePort {

	public LastPort(GraphNode node, string portName, Vector2 offst) : base(node, portName, offst) { }

	public override bool IsConnectionValidTo(GraphNodePort port) {
		return port is NextPort;
	}
}
