/*
 * Editor helper for keeping an object near a NavMesh2D; it runs in edit mode and removes itself at
 * play start when onlyInEditor is set.
 */
using UnityEngine;

namespace VelveZo.Navigation2D
{
	[ExecuteInEditMode]
	public class LockToNavMesh : MonoBehaviour
	{
		public NavMesh2D navMesh;
		public bool onlyInEditor = true;
		public float offsetAllowed = 0.5f;
		void OnValidate()
		{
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
			OnValidate();
		}
		void MoveToNavMesh()
		{
			if(navMesh != null)
			{
				var data = navMesh.SamplePosition(transform.position, NavMeshSurfaceType.Any, Vector3.down, true);
				var offset = transform.position - data.position;
				if(offset.magnitude > offsetAllowed)
				{
					// Keeps the direction but caps the distance: a point 2 units from the sampled
					// position with offsetAllowed 0.5 ends 0.5 units away.
					transform.position = data.position + offset.normalized*offsetAllowed;
				}
			}
		}
		void FindNavMesh()
		{
			if(navMesh == null)
			{
				var nm = FindObjectOfType<NavMesh2D>();
				if(nm.enabled)
				{
					navMesh = nm;
				}
			}
		}
	}
}
