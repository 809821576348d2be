using System;

/// <summary>
/// Use this attribute to specify the type of node the editor will use to paint it when in the editor.
/// 
/// It is best to derive your content painter from the default NodeContentPainter class. However if
/// it's too much custom work and your new painter doesn't have a required function... you'll need to 
/// deal with that.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class NodePainterTypeAttribute : Attribute
{
	private String _typeName = "EditorGraphNode";

	/// <summary>
	/// The attribute goes only on methods, at most one per method, and overrides inherit it.
	/// </summary>
	public NodePainterTypeAttribute(String type) {
		_typeName = type;
	}

	public String typeName {
		get { return _typeName; }
	}
}
