/*
 * Links one named port on a node to ports on other nodes. Each link is stored on both ports, so
 * AddConnection and RemoveConnection update the pair together. A new link must pass the
 * overridable IsConnectionValidTo of both ports and the fixed rule against same-node, self and
 * repeated links. Size, icon and connection colour are virtual, so subclasses can restyle them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GraphNodePort
{
	private GraphNode _selfNode;

	private string _name = String.Empty;
	private Vector2 _offset = Vector2.zero;

	private List<GraphNodePort> _connections = new List<GraphNodePort>();

	public GraphNodePort(GraphNode node, String portName, Vector2 offst) {
		_selfNode = node;
		_offset = offst;
		_name = portName;
	}

	public Vector2 offset {
		get { return _offset; }
		set { _offset = value; }
	}

	public int connectionCount {
		get { return _connections.Count; }
	}

	public GraphNode selfNode {
		get { return _selfNode; }
	}
	
	public string name {
		get { return _name; }
	}
	
	public virtual string icon {
		get { return "port_default.png"; }
	}

	public virtual Vector2 size {
		get { return new Vector2(24, 24); }
	}

	/// <summary>
	/// The first connection, or null when there is none, because GetConnection returns null for any
	/// out-of-range index.
	/// </summary>
	public GraphNodePort mainConnection {
		get { return GetConnection(0); }
	}

	public GraphNodePort GetConnection(int i) {
		if(i < 0 || i >= _connections.Count) {
			return null;

		} else {
			return _connections[i];
		}
	}

	public virtual Color GetConnectionColor(int i) {
		return new Color(.6f, .6f, .6f);
	}

	public virtual Texture GetConnectionIcon(int i) {
		return null;
	}

	public virtual void OnConnectionClick(GraphNodePort port) {
		//pass
	}

	public virtual bool IsConnectionValidTo(GraphNodePort port) {
		//NOTE: port return type should already take duplicates 
		//into account for the returned port
		return true;
	}

	/// <summary>
	/// This rule can't be overridden: it rejects a port on the same node, this port itself, and a
	/// port already linked.
	/// </summary>
	private bool IsConnectionEverValidTo(GraphNodePort port) {
		return (port._selfNode != _selfNode) && (port != this) && !_connections.Contains(port);
	}

	/// <summary>
	/// Adds a connection to this port. 
	/// </summary>
	/// <param name="port"></param>
	public void AddConnection(GraphNodePort port) {
		//this check is in there because some sloopy callers could add invalid ports in
		//bad situations - only a framework problem
		if(!IsConnectionValidTo(port)) {
			return;
		}
		if(!IsConnectionEverValidTo(port)) {
			return;
		}
		// Both ports' checks run, in both directions, so a subclass on either side can veto the
		// link.
		if(!port.IsConnectionValidTo(this)) {
			return;
		}
		if(!port.IsConnectionEverValidTo(this)) {
			return;
		}

		// The lists are updated as a pair, so each port lists the other.
		if(!_connections.Contains(port)) {
			_connections.Add(port);
		}
		if(!port._connections.Contains(this)) {
			port._connections.Add(this);
		}
	}

	/// <summary>
	/// Removes the link from both sides; a port that isn't linked leaves both lists unchanged.
	/// </summary>
	public void RemoveConnection(GraphNodePort port) {
		if(_connections.Contains(port)) {
			_connections.Remove(port);
		}
		if(port._connections.Contains(this)) {
			port._connections.Remove(this);
		}
	}

	/// <summary>
	/// Removes index 0 each pass instead of enumerating, because RemoveConnection shrinks this list
	/// during the loop and a foreach would fail on the modified list.
	/// </summary>
	public void ClearAllConnections() {
		while(_connections.Count > 0) {
			RemoveConnection(_connections[0]);
		}
	}
}
