using UnityEngine;

/// <summary>
/// A component that draws its own transform GUI in the editor's inspector.
/// </summary>
public interface ITransformOverride
{
	void OnTransformGUI(Transform t);
}
