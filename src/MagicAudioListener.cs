using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class MagicAudioListener : MonoBehaviour
{
	[Range(0,1)]
	public float playerToCamRatio = 0.2f; //0 locked to player, 1 locked to camera.
	public float speed = 5;
	void LateUpdate()
	{
		if(PlayerCharacter.main != null && Camera.main != null)
		{
			// Only x and y follow the camera. z stays at the player's depth, so the listener is
			// never pulled to the camera's depth.
			Vector3 target = Camera.main.transform.position;
			target.z = PlayerCharacter.main.transform.position.z; //our z is PLAYER's z
			// With a ratio of 0.2, the listener sits one fifth of the way from the player towards
			// the camera.
			transform.position = Vector3.Lerp(PlayerCharacter.main.transform.position, target, playerToCamRatio);
		}
	}
}
