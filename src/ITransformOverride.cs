using UnityEngine;

/// <summary>
/// A component that draws its own transform GUI in the editor's inspector. Nothing calls it at run
/// time.
/// </summary>
public interface ITransformOverride
{
	void OnTransformGUI(Transform t);
}
