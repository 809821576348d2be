using UnityEngine;

/// <summary>
/// Flow output of a node. It links only to LastPorts; a script follows its links to the nodes that
/// run next.
/// </summary>
public class NextPort : GraphNodePort {

	public NextPort(GraphNode node, string portName, Vector2 offst) : base(node, portName, offst) { }

	public override bool IsConnectionValidTo(GraphNodePort port) {
		return port is LastPort;
	}
}
