/*
 * Holds a sampled point plus the nodes it lies between, with checks for whether two samples, or a
 * sample and a construct, cover the same node set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Navigation2D
{
	public struct NavMeshPositionData
	{
		public Vector3 position;
		public List<NavMesh2DNode> interpNodes;

		public bool IsSameConstructAs(NavMeshPositionData otherPos)
		{
			// Order is ignored and an empty set never matches; equal counts plus containment means
			// equal sets when the entries are distinct.
			if (otherPos.interpNodes.Count != interpNodes.Count || interpNodes.Count == 0)
			{
				return false;
			}

			for (int i = 0; i < interpNodes.Count; i++)
				if (!otherPos.interpNodes.Contains(interpNodes[i]))
					return false;

			return true;
		}

		public bool IsSameConstructAs(NavMesh2DConstruct construct)
		{
			if (construct.nodes.Count != interpNodes.Count || interpNodes.Count == 0)
			{
				return false;
			}

			for (int i = 0; i < interpNodes.Count; i++)
				if (!construct.nodes.Contains(interpNodes[i]))
					return false;

			return true;
		}
	}
}
