/*
 * One transition step as an asset; the base Execute ends at once, and parallel marks a step that
 * is not waited for.
 */
using UnityEngine;
using System.Collections;

namespace VelveZo.ZoneManagement
{
	[CreateAssetMenu(menuName = "VelveZo/Load Action")]
	public class LoadAction : ScriptableObject
	{
		public bool parallel = false;

		public virtual IEnumerator Execute()
		{
			yield break;
		}
	}
}
