using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The representation of each individual node in a graph
/// </summary>
public class GraphNode
{
	/// <summary>A reference to the graph which created us</summary>
	private SerializableGraph _graphRef;

	/// <summary>The node's content, which describes what type of node we are</summary>
	private GraphNodeContent _content;

	/// <summary>The node's id, which is distinct and not reusable and separate from the node's index in the graph</summary>
	private int _id = -1;
	/// <summary>The node's position</summary>
	private Vector2 _position = Vector2.zero;

	/// <summary>A dictionary of our ports, mapping port name to port object</summary>
	private Dictionary<string, GraphNodePort> _ports = new Dictionary<string, GraphNodePort>();
	/// <summary>A list representation of the dictionary, as a way to keep our ports sorted</summary>
	private List<GraphNodePort> _portList = new List<GraphNodePort>();

	private static System.Random _rand = null;

	/// <summary>Temporarily stores our serialized data from when we were last serialized, so deserializing port
	/// connections is possible. This is pretty hacky.</summary>
	private string _serializedJSON = String.Empty;

	#region constructors

	/// <summary>
	/// Generates a new node with the specified content
	/// </summary>
	/// <param name="content">The initial content for this node, which will specify which type of content this node
	/// will hold</param>
	public GraphNode(SerializableGraph graph, GraphNodeContent content) {
		_graphRef = graph;

		// _id still holds its initial -1 in this constructor, so a fresh id is always drawn from
		// the graph.
		if (_id <= 0) {
			_id = _graphRef.GetNewNodeID();
		}

		_content = content;
		// The content is linked to this node before InitializePorts, because ports are created
		// through nodeRef.
		_content.SetNode(this);
		_content.InitializePorts();
	}

	/// <summary>
	/// A blank constructor which simplifies deserialization 
	/// </summary>
	public GraphNode(SerializableGraph graph) {
		_graphRef = graph;
	}

	/// <summary>
	/// A copy constructor - used to duplicate nodes. 
	/// </summary>
	public GraphNode(GraphNode otherNode) {
		// The source is serialized again first, so the copy takes its current state and not its
		// last saved JSON.
		otherNode._serializedJSON = otherNode.Serialize();

		_graphRef = otherNode._graphRef;
		_serializedJSON = otherNode._serializedJSON;
		// The new id is set before Deserialize, which only reads "_id" while _id is negative, so
		// the copy never takes the source's id.
		_id = _graphRef.GetNewNodeID();
		// DeserializePortConnections is not called here, so the copy starts with no connections.
		Deserialize(_serializedJSON);
		Serialize();
	}
	#endregion

	#region properties
	/// <summary>
	/// The graph that created this node
	/// </summary>
	public SerializableGraph graphRef {
		get { return _graphRef; }
	}
	
	/// <summary>
	/// This node's content, which describes our type and data
	/// </summary>
	public GraphNodeContent content {
		get { return _content; }
	}

	/// <summary>
	/// A unique identifier for the node, unlike the node's index, which gets changed often
	/// </summary>
	public int id {
		get { return _id; }
	}

	/// <summary>
	/// The node's position on the canvas
	/// </summary>
	public Vector2 position {
		get { return _position; }
		set { _position = value; }
	}
	/// <summary>
	/// How many ports we have
	/// </summary>
	public int portCount {
		get { return _ports.Count; }
	}
	#endregion

	#region port management
	/// <summary>
	/// Registers a port by name with this node, so it is tracked
	/// </summary>
	public GraphNodePort RegisterPort(GraphNodePort port) {
		// Port names are unique. A second port with a taken name is not registered, but it is
		// still returned. _portList keeps the registration order that GetPort(int) indexes.
		if(!_ports.ContainsKey(port.name)) {
			_ports.Add(port.name, port);
			_portList.Add(port);
		}

		return port;
	}

	/// <summary>
	/// Unregisters a port, even if it still has dangling connections
	/// </summary>
	public void RemovePort(string portName) {
		if(_ports.ContainsKey(portName)) {
			_portList.Remove(_ports[portName]);
			// Clearing also removes this port from each peer's list, so no peer keeps a link to
			// the removed port.
			_ports[portName].ClearAllConnections();
			_ports.Remove(portName);
		}
	}

	/// <summary>
	/// Clears all connections to each of our ports
	/// </summary>
	public void ClearAllPortConnections() {
		foreach(GraphNodePort port in _ports.Values) {
			port.ClearAllConnections();
		}
	}

	/// <summary>
	/// Gets a port by name, null if not found
	/// </summary>
	public GraphNodePort GetPort(string name) {
		if(_ports.ContainsKey(name)) {
			return _ports[name];
		}
		return null;
	}

	/// <summary>
	/// Gets a port by index, null if not found
	/// </summary>
	public GraphNodePort GetPort(int index) {
		if(index >= 0 && index < _portList.Count) {
			return _portList[index];
		}
		return null;
	}
	#endregion

	#region serialization
	/// <summary>
	/// Serializes this node to a JSON string representation
	/// </summary>
	public String Serialize() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("_id", _id);
		// Positions are cast to int, which truncates toward zero: 12.7 is saved as 12 and -3.5 as
		// -3.
		dict.Add("_position_x", (int)_position.x);
		dict.Add("_position_y", (int)_position.y);
		// The full type name is stored. Deserialize tries the namespace-prefixed lookups first and
		// then this name as it stands.
		dict.Add("_type", _content.GetType().ToString());
		dict.Add("_content", _content.ToDict());

		List<object> portList = new List<object>();
		if(_ports == null) {
			_ports = new Dictionary<string, GraphNodePort>();
		}
		// Each connection is saved as the peer node id plus the peer port name. Links are mutual,
		// so every link appears under both of its ends.
		foreach(string key in _ports.Keys) {
			GraphNodePort port = _ports[key];
			var portDict = new Dictionary<string, object>();
			portDict.Add("name", key);

			List<object> connectionList = new List<object>();
			for(int i = 0; i < port.connectionCount; i++) {
				Dictionary<string, object> connDict = new Dictionary<string, object>();
				connDict.Add("nodeID", port.GetConnection(i).selfNode._id);
				connDict.Add("portName", port.GetConnection(i).name);
				connectionList.Add(connDict);
			}
			portDict.Add("connections", connectionList);
			portList.Add(portDict);
		}
		dict.Add("_ports", portList);

		return MiniJSON.Json.Serialize(dict);

	}

	/// <summary>
	/// This node will listen for its serialized property and all necessary information from the serializable
	/// object, except for the port connections, which requires all nodes to be deserialized first due
	/// to their codependency
	/// </summary>
	/// <param name="json"></param>
	public void Deserialize(String json) {
		// Null or empty input becomes "{}". The missing keys then throw, and the catch below swaps
		// in UndefinedNodeContent.
		if(json == null || json == String.Empty) {
			json = "{}";
		}

		// Kept for DeserializePortConnections, which reads the "_ports" section only after every
		// node exists.
		_serializedJSON = json;
		try {
			var dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);

			// Only a node without an id takes the saved one. The copy constructor presets a fresh
			// id before calling this.
			if(_id < 0) {
				_id = (int)dict["_id"];
			}

			int posX = (int)dict["_position_x"];
			int posY = (int)dict["_position_y"];
			_position = new Vector2(posX, posY);

			// The lookup order is: "VelveZo.NightScript." plus the name, then
			// "VelveZo.NightScript.Editor." plus the name, then the bare stored name. A plain
			// name passed to Type.GetType is only searched in the calling assembly and mscorlib.
			Type nodeContentType = System.Type.GetType("VelveZo.NightScript." + (string)dict["_type"]);

			if(nodeContentType == null) {
				nodeContentType = System.Type.GetType("VelveZo.NightScript.Editor." + (string)dict["_type"]);
			}

			//Because nightscript now treats events and vars like normal nodes,
			//we need to provide updates (hacky right now) so anyone
			//with older versions running will have their graphs updated.
			if(nodeContentType == null) {
				nodeContentType = Type.GetType((string)dict["_type"]);
			}

			Dictionary<string, object> contentDict = (Dictionary<string, object>)dict["_content"];


			// This needs a public parameterless constructor. A null type throws here and falls
			// into the catch.
			_content = (GraphNodeContent)Activator.CreateInstance(nodeContentType);
			
			if(_rand == null) {
				_rand = new System.Random();
			}
			
			
			// The node link comes first, then the saved data, then the ports, so ports are built
			// from restored field values.
			_content.SetNode(this);
			_content.InitWithData(contentDict);
			_content.InitializePorts();

		} catch (Exception e) {
			UnityEngine.Debug.LogError("Error deserializing SerializableGraphNode on " + graphRef.referenceObject.name + ".\n\n" + e.Message + "\n\n" + e.StackTrace, this.graphRef.referenceObject);
		
			// Whatever fails, the raw data is kept in UndefinedNodeContent, so the node stays in
			// the graph.
			_content = new UndefinedNodeContent((Dictionary<string, object>)MiniJSON.Json.Deserialize(json));
			_content.SetNode(this);

		}
	}

	/// <summary>
	/// Should be called after all nodes are deserialized, since the nodes have codependent references
	/// </summary>
	public void DeserializePortConnections() {
		// Call this only after Deserialize and after every node has been added to the graph.
		// Otherwise GetNode misses peers, and those links are skipped without notice.
		Dictionary<string, object> dict =
			(Dictionary<string, object>)MiniJSON.Json.Deserialize(_serializedJSON);

		// A node loaded from empty JSON has no saved ports.
		List<object> portList = dict.ContainsKey("_ports") ? (List<object>)dict["_ports"] : new List<object>();
		foreach(object p in portList) {
			Dictionary<string, object> portDict = (Dictionary<string, object>)p;
			string portName = (string)portDict["name"];

			// Saved ports that the current content no longer creates are dropped together with
			// their connections.
			if(_ports.ContainsKey(portName)) {
				//load connections
				List<object> connections = (List<object>)portDict["connections"];
				foreach(object conn in connections) {
					Dictionary<string, object> connDict = (Dictionary<string, object>)conn;
					int nodeId = (int)connDict["nodeID"];
					string port = (string)connDict["portName"];

					GraphNode connectionNode = _graphRef.GetNode(nodeId);
					if(connectionNode != null) {
						GraphNodePort connectionPort = connectionNode.GetPort(port);
						if(connectionPort != null) {
							// AddConnection links both sides and refuses a repeat, so a link saved
							// under both ends is added only once.
							_ports[portName].AddConnection(connectionPort);
						}
					}
				}
			}
		}

		_content.OnPostDeserializePortConnections();
	}
	#endregion

}
