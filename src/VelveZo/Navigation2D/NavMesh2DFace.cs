/*
 * Represents a triangular navmesh construct made of three nodes, with a normal taken from their
 * cross product. Setting any corner rebuilds the node list and resets the cached centroid, so
 * position follows the current corners. ToJSON and CreateFromJSON round-trip a face by storing
 * each corner as its index in the owning NavMesh2D, plus its surface type, flags and animation
 * indices, and rebuild it by looking those indices up again.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace VelveZo.Navigation2D
{
	public class NavMesh2DFace : NavMesh2DConstruct
	{
		public NavMesh2DNode _node1;
		public NavMesh2DNode _node2;
		public NavMesh2DNode _node3;
		List<NavMesh2DNode> _nodes = new List<NavMesh2DNode>();

		public NavMesh2DFace(NavMesh2DNode n1, NavMesh2DNode n2, NavMesh2DNode n3)
		{
			// Each setter rebuilds the list while later corners are still null, so the list holds
			// all three nodes only once node3 has been set.
			node1 = n1;
			node2 = n2;
			node3 = n3;
		}

		public NavMesh2DNode node1
		{
			get { return _node1; }
			private set { _node1 = value; _nodes = new List<NavMesh2DNode> { node1, node2, node3 }; UpdatePosition(); }
		}
		public NavMesh2DNode node2
		{
			get { return _node2; }
			private set { _node2 = value; _nodes = new List<NavMesh2DNode> { node1, node2, node3 }; UpdatePosition(); }
		}
		public NavMesh2DNode node3
		{
			get { return _node3; }
			private set { _node3 = value; _nodes = new List<NavMesh2DNode> { node1, node2, node3 }; UpdatePosition(); }
		}

		public override List<NavMesh2DNode> nodes
		{
			get
			{
				return _nodes;
			}
		}

		public override Vector3 naturalNormal
		{
			get
			{
				// Winding order matters here: swapping any two corners flips the sign of the
				// normal.
				return Vector3.Cross(node1.position - node3.position, node1.position - node2.position).normalized;
			}
		}


		public virtual string ToJSON(NavMesh2D navRef)
		{
			var dict = new Dictionary<string, object>();
			// Corners are stored as indices, so loading needs a NavMesh2D whose node order matches
			// the one used when saving.
			dict.Add("nodeIndex1", navRef.IndexOfNode(node1));
			dict.Add("nodeIndex2", navRef.IndexOfNode(node2));
			dict.Add("nodeIndex3", navRef.IndexOfNode(node3));
			dict.Add("surfaceType", (int)surfaceType);
			dict.Add("isStairs", isStairs);
			dict.Add("collidable", collidable);

			dict.Add("animIn", transitionAnimationIndexIn);
			dict.Add("animOut", transitionAnimationIndexOut);

			return Json.Serialize(dict);
		}

		public static NavMesh2DFace CreateFromJSON(string json, NavMesh2D navRef)
		{
			var dict = (Dictionary<string, object>)Json.Deserialize(json);
			int index1 = (int)dict["nodeIndex1"];
			int index2 = (int)dict["nodeIndex2"];
			int index3 = (int)dict["nodeIndex3"];

			NavMesh2DNode node1 = navRef.GetNode(index1);
			NavMesh2DNode node2 = navRef.GetNode(index2);
			NavMesh2DNode node3 = navRef.GetNode(index3);

			var fac = new NavMesh2DFace(node1, node2, node3);
			// animIn, isStairs and collidable are optional keys; when missing, the fields keep
			// their defaults, so animOut stays 1. The surfaceType key and the three node indices
			// are required.
			if (dict.ContainsKey("animIn"))
			{
				fac.transitionAnimationIndexIn = (int)dict["animIn"];
				fac.transitionAnimationIndexOut = (int)dict["animOut"];
			}
			fac.surfaceType = (NavMeshSurfaceType)(int)dict["surfaceType"];
			if (dict.ContainsKey("isStairs"))
				fac.isStairs = (bool)dict["isStairs"];

			if (dict.ContainsKey("collidable"))
				fac.collidable = (bool)dict["collidable"];

			return fac;
		}
	}
}
