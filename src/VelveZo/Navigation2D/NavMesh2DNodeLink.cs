/*
 * Represents an edge between two navmesh nodes that also serves as a walkable construct on a path,
 * with helpers to pick an end by x or y. Its JSON holds the two node indices plus the surface
 * type, stairs flag and animation indices. ConnectFromJSON restores it through AddLink, so both
 * nodes end up sharing the link.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

namespace VelveZo.Navigation2D
{
	public class NavMesh2DNodeLink : NavMesh2DConstruct
	{
		public NavMesh2DNode _node1;
		public NavMesh2DNode _node2;

		List<NavMesh2DNode> _nodes = new List<NavMesh2DNode>();

		public NavMesh2DNodeLink(NavMesh2DNode n1, NavMesh2DNode n2, NavMeshSurfaceType t)
		{
			node1 = n1;
			node2 = n2;

			surfaceType = t;
		}

		public NavMesh2DNode node1
		{
			get { return _node1; }
			private set { _node1 = value; _nodes = new List<NavMesh2DNode> { node1, node2 }; UpdatePosition(); }
		}

		public NavMesh2DNode node2
		{
			get { return _node2; }
			private set { _node2 = value; _nodes = new List<NavMesh2DNode> { node1, node2 }; UpdatePosition(); }
		}

		public NavMesh2DNode rightmostNode
		{
			get
			{
				// On ties, rightmost and higherNode return node2 while leftmost and lowerNode
				// return node1, so each pair always names opposite ends.
				return node1.position.x > node2.position.x ? node1 : node2;
			}
		}

		public NavMesh2DNode leftmostNode
		{
			get
			{
				return node1.position.x > node2.position.x ? node2 : node1;
			}
		}

		public NavMesh2DNode higherNode
		{
			get
			{
				return node1.position.y > node2.position.y ? node1 : node2;
			}
		}

		public NavMesh2DNode lowerNode
		{
			get
			{
				return node1.position.y > node2.position.y ? node2 : node1;
			}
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
				// The double cross with up gives a vector perpendicular to the link in the
				// vertical plane through it. Example: d = (1,0,0); d × up = (0,0,1); (0,0,1) × d =
				// (0,1,0), straight up.
				return Vector3.Cross(Vector3.Cross(node1.position - node2.position, Vector3.up), node1.position - node2.position).normalized;
			}
		}

		public NavMesh2DNode GetOther(NavMesh2DNode node)
		{
			if (node == node1)
			{
				return node2;
			}
			else if (node == node2)
			{
				return node1;
			}
			else
			{
				return null;
			}
		}

		public virtual string ToJSON(NavMesh2D navRef)
		{
			var dict = new Dictionary<string, object>();
			dict.Add("nodeIndex1", navRef.IndexOfNode(node1));
			dict.Add("nodeIndex2", navRef.IndexOfNode(node2));
			
			// Key names differ from faces: nodeLinkType, animUp and animDown, and collidable is
			// not written.
			dict.Add("nodeLinkType", (int)surfaceType);

			dict.Add("isStairs", isStairs);

			dict.Add("animUp", transitionAnimationIndexIn);
			dict.Add("animDown", transitionAnimationIndexOut);

			return Json.Serialize(dict);
		}

		public static void ConnectFromJSON(string json, NavMesh2D navRef)
		{
			var dict = (Dictionary<string, object>)Json.Deserialize(json);
			int index1 = (int)dict["nodeIndex1"];
			int index2 = (int)dict["nodeIndex2"];
			

			NavMesh2DNode node1 = navRef.GetNode(index1);
			NavMesh2DNode node2 = navRef.GetNode(index2);

			// If the nodes are already linked, AddLink returns that link and ignores the stored
			// type, but the animation and stairs values are still applied to it.
			var link = node1.AddLink(node2, (NavMeshSurfaceType)(int)dict["nodeLinkType"]);
			if (dict.ContainsKey("animUp"))
			{
				link.transitionAnimationIndexIn = (int)dict["animUp"];
				link.transitionAnimationIndexOut = (int)dict["animDown"];
			}
			if (dict.ContainsKey("isStairs"))
				link.isStairs = (bool)dict["isStairs"];
		}
	}
}
