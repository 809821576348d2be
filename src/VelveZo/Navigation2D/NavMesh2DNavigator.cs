/*
 * Plans and follows a route across the navmesh as a list of constructs, faces and links, between a
 * current sample and a target sample. SetPathFromTo runs a best-first search over constructs into
 * _rawPath, whose head is the next construct to reach. UpdatePathHead pops constructs as the agent
 * enters them, and UpdateDestination trims or replans when the goal moves. After each path change,
 * UpdateDistance refreshes the approximate remaining length. Only the constructor taking a
 * NavMesh2D sets _navRef, which the search and UpdateDestination both read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace VelveZo.Navigation2D
{
	public class NavMesh2DNavigator
	{
		/// <summary>
		/// Samples are matched to constructs by the membership of their interpNodes, not by their
		/// positions.
		/// </summary>
		NavMeshPositionData _currentPos;
		NavMeshPositionData _targetPos;

		NavMesh2D _navRef;

		bool _isPathSet = false;
		float _approxDistance;

		/// <summary>
		/// Constructs still ahead, nearest first; right after a search, element 0 is the construct
		/// the agent starts on.
		/// </summary>
		List<NavMesh2DConstruct> _rawPath = new List<NavMesh2DConstruct>();

		public NavMesh2DNavigator()
		{
			_currentPos = new NavMeshPositionData();
			_targetPos = new NavMeshPositionData();
			_currentPos.interpNodes = new List<NavMesh2DNode>();
			_targetPos.interpNodes = new List<NavMesh2DNode>();
		}

		public NavMesh2DNavigator(NavMesh2D nav)
		{
			_currentPos = new NavMeshPositionData();
			_targetPos = new NavMeshPositionData();
			_currentPos.interpNodes = new List<NavMesh2DNode>();
			_targetPos.interpNodes = new List<NavMesh2DNode>();
			_navRef = nav;
		}

		public int nodeCount
		{
			get
			{
				return _rawPath.Count;
			}
		}

		public Vector3 currentTarget
		{
			get
			{
				return _targetPos.position;
			}
		}

		public float approxDistance
		{
			get
			{
				return _approxDistance;
			}
		}

		public bool isPathSet
		{
			get
			{
				return _isPathSet;
			}
		}

		public void SetPathFromTo(NavMeshPositionData current, NavMeshPositionData target)
		{
			// Replaces both samples and rebuilds the whole path. If the search returns an empty
			// list, steering falls back to heading straight at the target.
			_isPathSet = true;
			_currentPos = current;
			_targetPos = target;

			_rawPath = AStarConstructs(_currentPos, _targetPos);
			UpdateDistance();
		}

		public Vector3 GetCurrentDirection()
		{
			if (_rawPath.Count > 0)
			{
				// Already standing on the head construct, so steer toward its centroid.
				if (_currentPos.IsSameConstructAs(_rawPath[0]))
				{
					return (_rawPath[0].position - _currentPos.position).normalized;
				}
				// Otherwise find the head construct's node that is nearest the agent.
				float best = 999999f;
				NavMesh2DNode closest = null;
				foreach (NavMesh2DNode node in _rawPath[0].nodes)
				{
					float dist = (_currentPos.position - node.position).magnitude;
					if (dist < best)
					{
						best = dist;
						closest = node;
					}
				}

				// If the agent is more than 0.2 farther from the head's centroid than that node
				// is, steer to the node first. Example: the agent is 5 from the centroid and the
				// node is 3 from it; since 5 - 0.2 > 3, the agent heads to the node.
				if ((_currentPos.position - _rawPath[0].position).magnitude - 0.2f > (closest.position - _rawPath[0].position).magnitude)
				{
					return (closest.position - _currentPos.position).normalized;
				}

				return (_rawPath[0].position - _currentPos.position).normalized;
			}
			else
			{
				// No constructs are left: go straight for the target, returning zero once the
				// squared distance is under 0.1, about 0.316 units.
				Vector3 delta = _targetPos.position - _currentPos.position;
				if (delta.sqrMagnitude < 0.1f)
				{
					return Vector3.zero;
				}
				return delta.normalized;
			}


		}

		public NavMesh2DConstruct GetNextNode()
		{
			if (_rawPath.Count > 0)
			{
				return _rawPath[0];
			}
			return null;
		}

		public Vector3 GetNextPosition()
		{
			if (_rawPath.Count > 0)
			{
				return _rawPath[0].position;
			}
			return _targetPos.position;
		}

		public NavMeshPositionData GetTargetPos()
		{
			return _targetPos;
		}

		/// <summary>
		/// Pops the head without updating _currentPos or _approxDistance; UpdatePathHead also
		/// refreshes both.
		/// </summary>
		public void AdvanceNode()
		{
			if (_rawPath.Count > 0)
			{
				_rawPath.RemoveAt(0);
			}
		}

		public List<NavMeshSurfaceType> GetSurfaceTypesOnPath()
		{
			// Distinct surface types in path order, keeping the first occurrence of each.
			var surfaceTypes = new List<NavMeshSurfaceType>();
			for (int i = 0; i < _rawPath.Count; i++)
			{
				NavMeshSurfaceType surface = _rawPath[i].surfaceType;
				if (!surfaceTypes.Contains(surface))
				{
					surfaceTypes.Add(surface);
				}
			}
			return surfaceTypes;
		}

		public void UpdatePathHead(NavMeshPositionData position)
		{
			// After ClearPath the flag stays false and the head is left as it is.
			if (_isPathSet)
			{
				// Checks run in this order: reaching the target's construct empties the path,
				// landing on the second construct also drops the skipped head, and landing on the
				// head pops it. Any other move only stores the new sample, leaving the distance
				// unchanged until the next path change.
				if (position.IsSameConstructAs(_targetPos))
				{
					_currentPos = position;
					_rawPath.Clear();
					UpdateDistance();
				}
				else if (_rawPath.Count > 1 && position.IsSameConstructAs(_rawPath[1]))
				{
					// The agent passed the head without being sampled on it, so both the head and
					// the construct it now stands on are removed.
					_rawPath.RemoveAt(0);
					_rawPath.RemoveAt(0);
					_currentPos = position;
					UpdateDistance();
				}
				else if (_rawPath.Count > 0 && position.IsSameConstructAs(_rawPath[0]))
				{
					_rawPath.RemoveAt(0);
					_currentPos = position;
					UpdateDistance();
				}
				else if (position.IsSameConstructAs(_currentPos))
				{
					_currentPos = position;
				}
				else
				{
					_currentPos = position;
				}
			}
		}

		void UpdateDistance()
		{
			_approxDistance = 0f;
			// Starting at -1 adds the agent-to-head leg, then the legs between constructs, then
			// the last construct to the target. Example: current (0,0,0), centroids (3,0,0) and
			// (3,4,0), target (6,4,0) gives 3 + 4 + 3 = 10. With an empty path, the result is the
			// straight-line distance.
			for (int i = -1; i < _rawPath.Count; i++)
			{
				if (i == -1) //first node
				{
					if (_rawPath.Count > 0)
					{
						_approxDistance += (_currentPos.position - _rawPath[0].position).magnitude;
					}
					else
					{
						_approxDistance = (_currentPos.position - _targetPos.position).magnitude;
						break;
					}
				}
				else if (i == _rawPath.Count - 1) //last node
				{
					_approxDistance += (_targetPos.position - _rawPath[_rawPath.Count - 1].position).magnitude;
				}
				else
				{
					_approxDistance += (_rawPath[i].position - _rawPath[i + 1].position).magnitude;
				}
			}
		}

		public void UpdateDestination(Vector3 pos)
		{
			// The new goal is sampled through _navRef, so this needs a navigator built with a
			// NavMesh2D.
			NavMeshPositionData target = _navRef.SamplePosition(pos, NavMeshSurfaceType.Any, Vector3.down, true);
			_isPathSet = true;
			if (_isPathSet)
			{
				// Mirrors UpdatePathHead at the tail. A goal on the agent's own construct empties
				// the path, and a goal on the second-to-last or last construct trims the tail. A
				// goal still on the old target's construct keeps the path and refreshes the
				// distance. Anything else replans from the current sample.
				if (target.IsSameConstructAs(_currentPos))
				{
					_targetPos = target;
					_rawPath.Clear();
					UpdateDistance();
				}
				else if (_rawPath.Count > 1 && target.IsSameConstructAs(_rawPath[_rawPath.Count - 2]))
				{
					_rawPath.RemoveAt(_rawPath.Count - 1);
					_rawPath.RemoveAt(_rawPath.Count - 1);
					_targetPos = target;
					UpdateDistance();
				}
				else if (_rawPath.Count > 0 && target.IsSameConstructAs(_rawPath[_rawPath.Count - 1]))
				{
					_rawPath.RemoveAt(_rawPath.Count - 1);
					_targetPos = target;
					UpdateDistance();
				}
				else if (target.IsSameConstructAs(_targetPos))
				{
					_targetPos = target;
					UpdateDistance();
				}
				else
				{
					_targetPos = target;
					SetPathFromTo(_currentPos, target);
				}
			}
		}

		/// <summary>
		/// Spends distance leg by leg along the centroids. Example: legs of 3 and 4 with distance 5
		/// give a point 2 along the second leg. Beyond the last centroid it returns that centroid,
		/// not the target, and with no path it returns the agent's position.
		/// </summary>
		public Vector3 GetPointAtDistanceAlongPath(float distance)
		{
			Vector3 currentPos = _currentPos.position;
			float diff;
			foreach (NavMesh2DConstruct path in _rawPath)
			{
				diff = (currentPos - path.position).magnitude;
				if (distance - diff < 0)
				{
					return Vector3.MoveTowards(currentPos, path.position, distance);
				}
				distance -= diff;
				currentPos = path.position;
			}
			return currentPos;
		}

		public void ClearPath()
		{
			_rawPath.Clear();
			// _targetPos is kept and _approxDistance is not recomputed.
			_isPathSet = false;
		}

		#region Algorithms
		/// <summary>
		/// Start and goal constructs are looked up from each sample's interpNodes. Successors are
		/// the neighbouring faces and links. Each step picks the open construct whose centroid is
		/// closest in a straight line to the target, so gScore only decides whether a neighbour
		/// gets a new parent. Returns the chain from start to goal inclusive, or an empty list if
		/// there is no start construct or the open set runs out.
		/// </summary>
		List<NavMesh2DConstruct> AStarConstructs(NavMeshPositionData start, NavMeshPositionData target)
		{
			List<NavMesh2DConstruct> closedSet = new List<NavMesh2DConstruct>();
			List<NavMesh2DConstruct> openSet = new List<NavMesh2DConstruct>();
			Dictionary<NavMesh2DConstruct, float> fScore = new Dictionary<NavMesh2DConstruct, float>();
			Dictionary<NavMesh2DConstruct, float> gScore = new Dictionary<NavMesh2DConstruct, float>();
			Dictionary<NavMesh2DConstruct, NavMesh2DConstruct> cameFrom = new Dictionary<NavMesh2DConstruct, NavMesh2DConstruct>();


			//Add nodes of interest
			var targetConstruct = _navRef.GetConstructForNodes(target.interpNodes);
			var startConstruct = _navRef.GetConstructForNodes(start.interpNodes);
			if (startConstruct == null)
			{
				Debug.LogWarning("Starting NavMesh construct is null!");
				return new List<NavMesh2DConstruct>();
			}
			openSet.Add(startConstruct);
			// Only the start construct is open at this point; its gScore is the distance from the
			// sample point to its centroid.
			foreach (NavMesh2DConstruct node in openSet)
			{
				gScore[node] = Heuristic(start.position, node.position);
				fScore[node] = Heuristic(node.position, target.position);
			}


			while (openSet.Count > 0)
			{
				NavMesh2DConstruct current = FindBestOptionConstruct(openSet, target.position);
				if (current == targetConstruct) // Target Node reached
				{
					// Follow cameFrom back to the start, inserting at the front so the list runs
					// from start to goal.
					List<NavMesh2DConstruct> reverse = new List<NavMesh2DConstruct>();
					reverse.Add(current);
					while (cameFrom.ContainsKey(current))
					{
						current = cameFrom[current];
						reverse.Insert(0, current);
					}
					return reverse;
				}

				openSet.Remove(current);
				closedSet.Add(current);

				List<NavMesh2DConstruct> successors = GetSuccessorsConstruct(current);
				for (int k = 0; k < successors.Count; k++)
				{
					NavMesh2DConstruct neighbour = successors[k];
					if (closedSet.Contains(neighbour))
						continue;
					// Each step costs the distance between the two centroids.
					float tentativeScore = gScore[current] + Heuristic(current.position, neighbour.position);
					if (!openSet.Contains(neighbour) || tentativeScore < gScore[neighbour])
					{
						cameFrom[neighbour] = current;
						gScore[neighbour] = tentativeScore;
						fScore[neighbour] = tentativeScore + Heuristic(current.position, target.position);
						if (!openSet.Contains(neighbour))
							openSet.Add(neighbour);
					}
				}
			}
			return new List<NavMesh2DConstruct>();
		}

		/// <summary>
		/// Does the same search over individual nodes: it is seeded with every node of the start
		/// sample, stops at any node of the target sample, and costs links by node-to-node
		/// distance.
		/// </summary>
		List<NavMesh2DNode> AStar(NavMeshPositionData start, NavMeshPositionData target)
		{
			List<NavMesh2DNode> closedSet = new List<NavMesh2DNode>();
			List<NavMesh2DNode> openSet = new List<NavMesh2DNode>();
			Dictionary<NavMesh2DNode, float> fScore = new Dictionary<NavMesh2DNode, float>();
			Dictionary<NavMesh2DNode, float> gScore = new Dictionary<NavMesh2DNode, float>();
			Dictionary<NavMesh2DNode, NavMesh2DNode> cameFrom = new Dictionary<NavMesh2DNode, NavMesh2DNode>();

			//Add nodes of interest
			openSet.AddRange(start.interpNodes);
			foreach (NavMesh2DNode node in openSet)
			{
				gScore[node] = Heuristic(start.position, node.position);
				fScore[node] = Heuristic(node.position, target.position);
			}


			while (openSet.Count > 0)
			{
				NavMesh2DNode current = FindBestOption(openSet, target.position);
				if (target.interpNodes.Contains(current)) // Target Node reached
				{
					List<NavMesh2DNode> reverse = new List<NavMesh2DNode>();
					reverse.Add(current);
					while (cameFrom.ContainsKey(current))
					{
						current = cameFrom[current];
						reverse.Insert(0, current);
					}

					return reverse;
				}

				openSet.Remove(current);
				closedSet.Add(current);

				List<NavMesh2DNode> successors = GetSuccessors(current);
				for (int k = 0; k < successors.Count; k++)
				{
					NavMesh2DNode neighbour = successors[k];
					if (closedSet.Contains(neighbour))
						continue;
					float tentativeScore = gScore[current] + Heuristic(current, neighbour);
					if (!openSet.Contains(neighbour) || tentativeScore < gScore[neighbour])
					{
						cameFrom[neighbour] = current;
						gScore[neighbour] = tentativeScore;
						fScore[neighbour] = tentativeScore + Heuristic(current.position, target.position);
						if (!openSet.Contains(neighbour))
							openSet.Add(neighbour);
					}
				}
			}
			return new List<NavMesh2DNode>();
		}

		float Heuristic(NavMesh2DNode current, NavMesh2DNode target)
		{
			return (current.position - target.position).magnitude;
		}

		float Heuristic(Vector3 current, Vector3 target)
		{
			return (current - target).magnitude;
		}

		List<NavMesh2DNode> GetSuccessors(NavMesh2DNode fromNode)
		{
			List<NavMesh2DNode> successors = new List<NavMesh2DNode>();
			for (int i = 0; i < fromNode.linkCount; i++)
			{
				successors.Add(fromNode.GetLinkedNode(i));
			}
			return successors;
		}

		/// <summary>
		/// For every link from one of this construct's nodes to a node outside it, each face formed
		/// with a possible third node is a neighbour; if no third node exists, the link itself is
		/// the neighbour. Duplicates are dropped because several corners can reach the same face.
		/// </summary>
		List<NavMesh2DConstruct> GetSuccessorsConstruct(NavMesh2DConstruct fromConstruct)
		{
			List<NavMesh2DConstruct> successors = new List<NavMesh2DConstruct>();
			foreach (NavMesh2DNode node1 in fromConstruct.nodes)
			{
				for (int i = 0; i < node1.linkCount; i++)
				{
					NavMesh2DNode node2 = node1.GetLinkedNode(i);
					if (!fromConstruct.nodes.Contains(node2))
					{
						//If there are three nodes in total
						List<NavMesh2DNode> node3Possible = _navRef.GetPossibleThirdNodes(node1, node2, NavMeshSurfaceType.Any);
						foreach (NavMesh2DNode node3 in node3Possible)
						{
							NavMesh2DFace newFace = _navRef.GetFaceForNodes(node1, node2, node3);
							if (!successors.Contains(newFace))
								successors.Add(newFace);
						}
						if (node3Possible.Count == 0)
						{
							NavMesh2DNodeLink newLink = node1.GetLinkTo(node2);
							if (!successors.Contains(newLink))
								successors.Add(newLink);
						}
					}
				}
			}
			return successors;
		}

		NavMesh2DNode FindBestOption(List<NavMesh2DNode> possible, Vector3 target)
		{
			// Returns the entry straight-line closest to the target, with ties keeping the
			// earliest. An empty list returns null, and only entries nearer than 999999 can win.
			float shortest = 999999f;
			NavMesh2DNode best = null;
			foreach (NavMesh2DNode node in possible)
			{
				if (Heuristic(node.position, target) < shortest)
				{
					best = node;
					shortest = Heuristic(node.position, target);
				}
			}
			return best;
		}

		NavMesh2DConstruct FindBestOptionConstruct(List<NavMesh2DConstruct> possible, Vector3 target)
		{
			float shortest = 999999f;
			NavMesh2DConstruct best = null;
			foreach (NavMesh2DConstruct node in possible)
			{
				if (Heuristic(node.position, target) < shortest)
				{
					best = node;
					shortest = Heuristic(node.position, target);
				}
			}
			return best;
		}
		#endregion

		#region Gizmos
		public void DrawGizmos()
		{
			Gizmos.color = Color.yellow;
			if (_rawPath.Count > 0)
			{
				// The agent and target ends are drawn at their true height, while the path points
				// are lifted 0.2 up.
				Gizmos.DrawLine(_currentPos.position, _rawPath[0].position + Vector3.up * 0.2f);
				for (int i = 0; i < _rawPath.Count; i++)
				{
					if (i == 0)
					{
						// The head's sphere is red and the rest are yellow.
						Gizmos.color = Color.red;
					}
					Gizmos.DrawSphere(_rawPath[i].position + Vector3.up * 0.2f, 0.225f);
					Gizmos.color = Color.yellow;
					if (i < _rawPath.Count - 1)
					{
						Gizmos.DrawLine(_rawPath[i].position + Vector3.up * 0.2f, _rawPath[i + 1].position + Vector3.up * 0.2f);
					}
				}
				Gizmos.DrawLine(_rawPath[_rawPath.Count - 1].position + Vector3.up * 0.2f, _targetPos.position);
			}
			else
			{
				Gizmos.DrawLine(_currentPos.position, _targetPos.position);
			}
		}
		#endregion
	}
}
