using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class defining a serializable graph collection.
/// </summary>
[Serializable]
public class SerializableGraph : IEnumerable, ISerializationCallbackReceiver
{
	private UnityEngine.Object _referenceObject;

	[HideInInspector]
	[SerializeField]
	private List<String> _serializedGraphList = new List<String>();

	/// <summary>
	/// Keyed by node id. Unity does not serialize this; OnAfterDeserialize rebuilds it from
	/// _serializedGraphList.
	/// </summary>
	private Dictionary<int, GraphNode> _nodeLibrary = new Dictionary<int, GraphNode>();

	/// <summary>
	/// Set while the last OnAfterDeserialize failed, so the saved list is not overwritten with the
	/// nodes loaded before the failure.
	/// </summary>
	private bool _loadFailed;


	public SerializableGraph() {
		//pass
	}

	public SerializableGraph(UnityEngine.Object refObj) {
		_referenceObject = refObj;
	}

	public UnityEngine.Object referenceObject {
		get { return _referenceObject; }
	}

	public IEnumerator GetEnumerator() {
		return _nodeLibrary.Values.GetEnumerator();
	}

	public void SetReferenceObject(UnityEngine.Object obj) {
		_referenceObject = obj;
	}

	public void Serialize() {
		OnBeforeSerialize();
	}

	/// <summary>
	/// Unity calls this before saving. Each node becomes one JSON string, in dictionary enumeration
	/// order. A graph that failed to load keeps its saved list.
	/// </summary>
	public void OnBeforeSerialize() {
		if (_loadFailed) return;
		var serializableNodes = new List<String>();
		foreach (var node in _nodeLibrary.Values)
		{
			serializableNodes.Add(node.Serialize());
		}
		
		this._serializedGraphList = serializableNodes;
	}
	
	public void OnAfterDeserialize() {
		try {
			// Two passes: every node is added first, then connections are resolved, since a link
			// may point to a node later in the list.
			_nodeLibrary.Clear();
			_loadFailed = false;
		
			foreach (String serializedNode in _serializedGraphList) {
				GraphNode node = new GraphNode(this);
				node.Deserialize(serializedNode);
				// A node whose saved id already exists is logged and left out.
				AddNode(node);
			}
			
			//now deserialize connections since all nodes exist
			foreach(var node in _nodeLibrary.Values) {
				node.DeserializePortConnections();
			}

		} catch(Exception e) {
			// An exception stops the remaining nodes and connections, and the nodes already added
			// stay in the library; the saved list is kept until a load succeeds.
			_loadFailed = true;
			UnityEngine.Debug.LogError("Error deserializing graph. Graph will not be saved until correctly deserialized.\n\n" +
			e.Message + "\n\n" + e.StackTrace);
		}
	}

	/// <summary>
	/// Returns a random, unused integer to use as an id for a node created for this graph
	/// </summary>
	public int GetNewNodeID() {
		// Range(int, int) excludes the maximum, so ids run from 1 to 9999998. Ids are never zero
		// or negative, which lets a negative _id mean unset.
		int id = UnityEngine.Random.Range(1, 9999999);
		while(_nodeLibrary.ContainsKey(id)) {
			id = UnityEngine.Random.Range(1, 9999999);
		}
		return id;
	}

	/// <summary>
	/// Gets the node by id
	/// </summary>
	public GraphNode GetNode(int id) {
		if(!_nodeLibrary.ContainsKey(id)) {
			return null;
		}
		return _nodeLibrary[id];
	}

	/// <summary>
	/// Adds the node to the graph
	/// </summary>
	/// <param name="node"></param>
	public void AddNode(GraphNode node) {
		if(_nodeLibrary.ContainsKey(node.id)) {
			Debug.LogError("Node with id " + node.id + " already exists! Node not added.", this._referenceObject);

		} else {
			_nodeLibrary.Add(node.id, node);
		}
	}

	/// <summary>
	/// Deletes a node from this collection
	/// </summary>
	public void RemoveNode(GraphNode node) {
		// Connections are cleared first, so no remaining node points at the removed one.
		node.ClearAllPortConnections();
		_nodeLibrary.Remove(node.id);
	}

}
