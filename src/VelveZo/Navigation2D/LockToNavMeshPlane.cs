/*
 * Sets the object's z to its NavMesh2D's z minus 2 every Update, in edit mode too, and removes
 * itself at play start when onlyInEditor is set.
 */
using UnityEngine;

namespace VelveZo.Navigation2D
{
	[ExecuteInEditMode]
	public class LockToNavMeshPlane : MonoBehaviour 
	{
		public NavMesh2D navMesh;
		public bool onlyInEditor = true;
		void OnValidate()
		{
			if(navMesh == null)
			{
				navMesh = FindObjectOfType<NavMesh2D>();
			}
		}
		void Reset()
		{
			OnValidate();
		}
		void Start()
		{
			if(onlyInEditor && Application.isPlaying)
			{
				Destroy(this);
			}
		}
		void Update()
		{
			if(navMesh != null)
			{
				//match position.z
				var pos = transform.position;
				pos.z = navMesh.transform.position.z - 2; //little bit behind so objects can be behind.
				transform.position = pos;
			}
			else
			{
				// While no mesh is found, the scene search repeats each Update.
				OnValidate();
			}
		}
	}
}
