/*
 * Renders the attached camera into a square RenderTexture created in Awake and assigns it to the
 * destination renderer's material, as main texture or under textureShaderTag. Start assigns it
 * unless setOnStart is off, and Update turns the camera off while the destination is disabled or
 * unseen.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class RenderToMaterial : MonoBehaviour
{
	public Renderer destination;
	Camera _camera;
	RenderTexture _rendTex;
	public string textureShaderTag = string.Empty;
	public bool setOnStart = true;
	[Range(2,4096)]
	public int size = 1024;
	void Awake()
	{
		_camera = GetComponent<Camera>();
		_rendTex = new RenderTexture(size,size,24);
		_rendTex.name = "RenderTex_" + gameObject.name;
		_camera.targetTexture = _rendTex;
	}
	void Start()
	{
		if(setOnStart)
		{
			SetDestinationMaterial();
		}
	}
	public void SetDestinationMaterial()
	{
		if(destination != null)
		{
			destination.gameObject.SetActive(true);
			if(textureShaderTag == string.Empty)
			{
				destination.material.mainTexture = _rendTex;
			}
			else
			{
				destination.material.SetTexture(textureShaderTag,_rendTex);
			}
		}
		if(destination == null)
		{
			Debug.LogWarning("'destination' not set on RenderToMaterial!");
		}
	}
	void OnDestroy()
	{
		// The texture was made for this camera, so it goes with it.
		Destroy(_rendTex);
	}
	void Update()
	{
		if(destination != null)
		{
			_camera.enabled = destination.enabled && destination.isVisible;
		}
	}
}
