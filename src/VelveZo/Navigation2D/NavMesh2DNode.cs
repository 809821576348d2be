/*
 * Represents a navmesh vertex stored in the local space of its owning NavMesh2D, together with
 * link objects to neighbouring nodes. AddLink keeps links symmetric: both nodes hold the same
 * NavMesh2DNodeLink instance, so type and animation data set on it is seen from either end.
 * position converts through the owner's transform, so moving that transform moves every node in
 * world space. ToJSON and LoadFromJSON carry only position, colour and scale; links are stored and
 * restored separately through NavMesh2DNodeLink.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace VelveZo.Navigation2D
{
	public class NavMesh2DNode
	{
		NavMesh2D _navMeshRef;
		public float scale = 1f;
		public Color vertexColor = Color.black;

		List<NavMesh2DNodeLink> _links = new List<NavMesh2DNodeLink>();

		List<NavMesh2DFace> _bakedFaces = new List<NavMesh2DFace>();

		/// <summary>
		/// Kept in the owner's local space; the position property converts it to and from world
		/// space.
		/// </summary>
		Vector3 _localPosition = Vector3.zero;


		public NavMesh2DNode(NavMesh2D navRef)
		{
			_navMeshRef = navRef;
		}

		public List<NavMesh2DFace> bakedFaces
		{
			get
			{
				return _bakedFaces;
			}
		}

		public NavMesh2D navMeshRef
		{
			get
			{
				return _navMeshRef;
			}
		}

		public Vector3 localPosition
		{
			get
			{
				return _localPosition;
			}
			set
			{
				_localPosition = value;
			}
		}

		public Vector3 position
		{
			get
			{
				return _navMeshRef.transform.TransformPoint(_localPosition);
			}
			set
			{
				_localPosition = _navMeshRef.transform.InverseTransformPoint(value);
			}
		}

		public int linkCount
		{
			get
			{
				return _links.Count;
			}
		}

		public NavMesh2DNodeLink GetLink(int i)
		{
			return _links[i];
		}

		public NavMesh2DNode GetLinkedNode(int i)
		{
			// Links added through AddLink always include this node, so GetOther gives the
			// neighbour.
			return _links[i].GetOther(this);
		}

		public NavMeshSurfaceType GetLinkType(int i)
		{
			return _links[i].surfaceType;
		}

		public NavMesh2DNodeLink AddLink(NavMesh2DNode node, NavMeshSurfaceType type = NavMeshSurfaceType.Street)
		{
			// The link is refused when the node is null, is this node, is already linked, or
			// belongs to another NavMesh2D; the existing link to it, or null, is then returned. If
			// the other node already links back, its link object is reused, so each pair shares
			// one link.
			if (node != null && node != this && !IsLinkedTo(node) && _navMeshRef == node._navMeshRef)
			{
				NavMesh2DNodeLink link;
				if (node.IsLinkedTo(this))
				{
					link = node.GetLinkTo(this);
				}
				else
				{
					// The type argument applies only here; a reused link keeps the type it already
					// has.
					link = new NavMesh2DNodeLink(this, node, type);
					node._links.Add(link);
				}
				_links.Add(link);
				return link;
			}
			return GetLinkTo(node);
		}

		public bool IsLinkedTo(NavMesh2DNode node)
		{
			return IsLinkedToWithType(node, NavMeshSurfaceType.Any);
		}

		public bool IsLinkedToWithType(NavMesh2DNode node, NavMeshSurfaceType type)
		{
			for (int i = 0; i < _links.Count; i++)
			{
				NavMesh2DNodeLink link = _links[i];
				if (link.GetOther(this) == node)
				{
					// Passing Any matches a link of any type.
					if (link.surfaceType == type | type == NavMeshSurfaceType.Any)
					{
						return true;
					}
				}
			}
			return false;
		}

		public NavMesh2DNodeLink GetLinkOfType(NavMeshSurfaceType type)
		{
			// Returns the first link of exactly that type, or null; Any is compared literally
			// here, unlike in IsLinkedToWithType.
			return _links.Find((NavMesh2DNodeLink l) => {  return l.surfaceType == type; });
		}

		public NavMesh2DNodeLink GetLinkTo(NavMesh2DNode node)
		{
			for (int i = 0; i < _links.Count; i++)
			{
				if (_links[i].GetOther(this) == node)
				{
					return _links[i];
				}
			}
			return null;
		}

		public virtual string ToJSON()
		{
			var dict = new Dictionary<string, object>();
			dict.Add("localPos_x", _localPosition.x);
			dict.Add("localPos_y", _localPosition.y);
			dict.Add("localPos_z", _localPosition.z);

			dict.Add("vertCol_r", vertexColor.r);
			dict.Add("vertCol_g", vertexColor.g);
			dict.Add("vertCol_b", vertexColor.b);
			dict.Add("vertCol_a", vertexColor.a);

			dict.Add("scale", scale);

			return Json.Serialize(dict);
		}

		public void LoadFromJSON(string json)
		{
			var dict = (Dictionary<string, object>)Json.Deserialize(json);
			float x = MathExtensions.ParseFloat(dict["localPos_x"]);
			float y = MathExtensions.ParseFloat(dict["localPos_y"]);
			float z = MathExtensions.ParseFloat(dict["localPos_z"]);
			_localPosition = new Vector3(x, y, z);

			// Colour keys are optional and keep the current colour when absent; the position and
			// scale keys are required.
			if (dict.ContainsKey("vertCol_r"))
			{
				vertexColor.r = MathExtensions.ParseFloat(dict["vertCol_r"]);
				vertexColor.g = MathExtensions.ParseFloat(dict["vertCol_g"]);
				vertexColor.b = MathExtensions.ParseFloat(dict["vertCol_b"]);
				vertexColor.a = MathExtensions.ParseFloat(dict["vertCol_a"]);
			}

			scale = MathExtensions.ParseFloat(dict["scale"]);
		}
	}
}
