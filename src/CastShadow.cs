using UnityEngine;

/// <summary>
/// A character's ground shadow (a blob, projector or any object under the character). The
/// locomotion states turn it on on the ground and off while climbing or jumping.
/// </summary>
public class CastShadow : MonoBehaviour
{
	public GameObject shadow;

	public void Enable(bool on)
	{
		if (shadow != null)
		{
			shadow.SetActive(on);
		}
	}
}
