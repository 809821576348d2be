using UnityEngine;

public class DebugItem
{
	readonly string _label = string.Empty;
	public string label { get { return _label; } }

	MessageDelegate onSelect;

	public DebugItem(string labelStr, MessageDelegate onSelectCallback = null)
	{
		_label = labelStr;

		onSelect = onSelectCallback;
	}

	/// <summary>
	/// Runs the passed callback first, then the subclass OnSelect override; either one may be
	/// empty.
	/// </summary>
	public void Select()
	{
		if (onSelect != null)
		{
			onSelect();
		}

		OnSelect();
	}

	// define this function within the item itself, instead of passing a callback
	protected virtual void OnSelect() {}
}
