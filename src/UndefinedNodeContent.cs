using System.Collections.Generic;

/// <summary>
/// Stands in for a node whose content could not be rebuilt from its saved data (an unknown type or
/// a failed load). It keeps the node's raw data, has no ports and does nothing when run.
/// </summary>
public class UndefinedNodeContent : GraphNodeContent {

	private Dictionary<string, object> _rawNodeData;

	public UndefinedNodeContent(Dictionary<string, object> rawNodeData) : base() {
		_rawNodeData = rawNodeData != null ? rawNodeData : new Dictionary<string, object>();
	}

	/// <summary>
	/// Saves the original content data again, so re-saving the graph loses nothing but the type.
	/// </summary>
	public override Dictionary<string, object> ToDict() {
		var content = _rawNodeData.ContainsKey("_content") ? _rawNodeData["_content"] as Dictionary<string, object> : null;
		return content != null ? new Dictionary<string, object>(content) : base.ToDict();
	}
}
