/*
 * Base for the walkable pieces a path is made of, holding shared surface, stairs and animation
 * settings plus a lazily computed centroid of the construct's nodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Navigation2D
{
	public abstract class NavMesh2DConstruct 
	{

		public NavMeshSurfaceType surfaceType;

		public int transitionAnimationIndexIn;
		public int transitionAnimationIndexOut = 1;

		public bool isStairs = false;
		public bool isFlat = false;
		public bool collidable = false;

		public abstract List<NavMesh2DNode> nodes { get; }

		public abstract Vector3 naturalNormal { get; }

		/// <summary>
		/// _oblivion is a sentinel: while _cachedPos equals it, the position getter recomputes the
		/// centroid, and UpdatePosition sets it back to force that.
		/// </summary>
		Vector3 _cachedPos = new Vector3(10000f, 10000f, 10000f);
		Vector3 _oblivion = new Vector3(10000f, 10000f, 10000f);
		public NavMesh2DConstruct()
		{
			_cachedPos = _oblivion;
		}

		public Vector3 position
		{
			get
			{
				// Outside play mode the centroid is recomputed on every read, so edited nodes show
				// at once. Example: nodes at (0,0,0), (3,0,0) and (0,3,0) average to (1,1,0).
				if (_cachedPos == _oblivion || !Application.isPlaying)
				{
					_cachedPos = Vector3.zero;
					for (int i = 0; i < nodes.Count; i++)
					{
						_cachedPos += nodes[i].position;
					}
					_cachedPos /= nodes.Count;
				}
				return _cachedPos;
			}
		}

		public void UpdatePosition()
		{
			_cachedPos = _oblivion;
		}
	}
}
