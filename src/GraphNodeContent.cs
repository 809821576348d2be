using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Interface for representing a node's contents and functionality. Also Attribute saving.
/// </summary>
public class GraphNodeContent
{
	private GraphNode _nodeRef;

	/// <summary>
	/// The default starting implementation of a node content
	/// </summary>
	public GraphNodeContent() {
		//default implementation
	}

	/// <summary>
	/// Returns the port for flow, which is next. Convenience method. If you do not have a port
	/// or name your flow port different, override this method to return something correct!
	/// </summary>
	public virtual GraphNodePort next {
		// Returns null when the node has no port named "Next".
		get { return nodeRef.GetPort("Next"); }
	}

	public GraphNode nodeRef {
		get { return _nodeRef; }
	}

	public virtual Vector2 nodeSize {
		// Default node size is 260 by 100.
		get { return new Vector2(260, 100); }
	}

	/// <summary>
	/// Implement: Initialize the fields in this contents with data here
	/// </summary>
	/// <param name="data"></param>
	public virtual void InitWithData(Dictionary<string, object> data) {
		// LoadFromDict is reached only through this base call, so overrides should call the base
		// or load the fields themselves.
		LoadFromDict(data);
	}

	/// <summary>
	/// GraphNode sets this before InitWithData and InitializePorts. Until then nodeRef is null.
	/// </summary>
	public void SetNode(GraphNode nd) {
		_nodeRef = nd;
	}

	/// <summary>
	/// Implement: Returns the value this node holds
	/// </summary>
	/// <returns></returns>
	public virtual object GetValue() {
		return null;
	}
	
	/// <summary>
	/// Implement: provide a default node painter type, which can be overridden per-node-instance in the editor, so
	/// custom behavior can be decided per node.
	/// </summary>
	/// <returns></returns>
	public virtual string GetPainterType() {
		return "NodeContentPainter";
	}
	
	/// <summary>
	/// Implement, if you want to be able to save node contents, but here so you can easily generate your dictionary
	/// of node attributes as a base, then add onto it.
	/// </summary>
	/// <returns></returns>
	public virtual Dictionary<string, object> ToDict() {
		// A fresh empty dictionary is returned on each call, so overrides can add their keys to
		// the base result.
		Dictionary<string, object> dict = new Dictionary<string, object>();
		return dict;

	}

	/// <summary>
	/// Implement: Populate the fields in this node with values from the provided data, restored from JSON!
	/// </summary>
	/// <param name="dict"></param>
	protected virtual void LoadFromDict(Dictionary<string, object> dict) {
		
	}

	/// <summary>
	/// Implement: Create your ports here
	/// </summary>
	public virtual void InitializePorts() {
		//pass
	}

	/// <summary>
	/// Implement: Called once the port connections have been restored
	/// </summary>
	public virtual void OnPostDeserializePortConnections() {
		//pass
	}

}
