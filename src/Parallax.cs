/*
 * Shifts this object in x and y as the main camera moves, scaled per axis by parallaxMultiplier,
 * in both Update and just before rendering; z is kept.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
	Vector3 _initPos = Vector3.zero;
	Vector3 _posLastFrame = Vector3.zero;
	public Vector3 parallaxMultiplier = Vector3.zero;
	public float scaleRatio;

	public float zoomRatio;
	public float zoomOffset;

	public bool relative;
	public Transform cameraAnchor;
	void Awake()
	{
		_initPos = transform.position;
		_posLastFrame = Camera.main.transform.position;
	}
	void Update()
	{
		UpdatePosition();
	}	
	void OnWillRenderObject()
	{
		UpdatePosition();	
	}
	public void UpdatePosition()
	{
		if(relative)
		{
			
			// Previous minus current camera position, so a multiplier of 1 moves the object
			// opposite to the camera, and a repeat call with an unmoved camera adds nothing.
			Vector3 movement = _posLastFrame - Camera.main.transform.position;
			movement.z = 0;
			transform.position += Vector3.Scale(movement,parallaxMultiplier);
		}
		else
		{
			Vector3 movement = cameraAnchor == null ? Camera.main.transform.position - _initPos : Camera.main.transform.position - cameraAnchor.position;
			movement.z = 0;
			Vector3 newPos = _initPos + Vector3.Scale(movement, parallaxMultiplier);
			transform.position = newPos;
		}
		_posLastFrame = Camera.main.transform.position;
	}
}
