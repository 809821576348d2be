/*
 * Keeps a graph of nodes, links and triangular faces, builds a render mesh from it, and projects
 * positions onto it. Sampling narrows step by step: first an anchor node, then the link from it
 * that best points at the target, then a third node that closes a triangle; at each stage the
 * target is clamped onto that node, segment or triangle. When the clamped point lands outside, one
 * retry starts from the nearest endpoint or edge. Node and face lists live only in memory, and
 * Unity persists them through three JSON string lists that OnBeforeSerialize fills and
 * OnAfterDeserialize reads back in the order nodes, links, faces. Face lookups try each node's
 * bakedFaces first, then scan every face.
 */
using UnityEngine;

namespace VelveZo.Navigation2D
{
    using System.Collections.Generic;

    public class NavMesh2D : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// These three string lists are the only persisted state, with one JSON string per node,
        /// link or face; they are cleared and rebuilt on every serialize.
        /// </summary>
        [SerializeField] [HideInInspector] private List<string> _serializedNodes = new List<string>();
        [SerializeField] [HideInInspector] private List<string> _serializedLinks = new List<string>();
        [SerializeField] [HideInInspector] private List<string> _serializedFaces = new List<string>();

        /// <summary>
        /// The order of this list defines vertex indices in CreateMesh and the values returned by
        /// IndexOfNode.
        /// </summary>
        private List<NavMesh2DNode> _nodes = new List<NavMesh2DNode>();
        private List<NavMesh2DFace> _faces = new List<NavMesh2DFace>();

        public int nodeCount => _nodes.Count;
        public int faceCount => _faces.Count;

        public NavMesh2DNode GetNode(int i) { return _nodes[i]; }
        public NavMesh2DFace GetFace(int i) { return _faces[i]; }
        /// <summary>
        /// Returns -1 for a node that is not part of this mesh.
        /// </summary>
        public int IndexOfNode(NavMesh2DNode node) { return _nodes.IndexOf(node); }

        private void FixedUpdate()
        {
        }

        #region Mesh Construction

        /// <summary>
        /// Emits one vertex per node in _nodes order, with UVs from the node's local position and
        /// colors from its vertexColor. Each face becomes one triangle, with its winding chosen
        /// from its plane normal.
        /// </summary>
        public void CreateMesh()
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();

            var uvs = new List<Vector2>();
            var colors = new List<Color>();

            foreach (var node in _nodes)
            {
                vertices.Add(node.localPosition);
                uvs.Add(node.localPosition.xy());
                colors.Add(node.vertexColor);
            }

            foreach (var face in _faces)
            {
                var plane = new Plane(face.node1.localPosition, face.node2.localPosition, face.node3.localPosition);
                // Example: nodes at (0,0,0), (1,0,0) and (0,1,0) give normal (0,0,1), and its dot
                // with (0,0,-1) is -1, so the face is emitted as 1,3,2. Faces seen edge-on (dot 0)
                // keep their order.
                if (Vector3.Dot(plane.normal, -Vector3.forward) >= 0)
                {
                    // Every face node must be in _nodes, or IndexOf yields -1. Each lookup is a
                    // linear scan, so the cost grows with nodes times faces.
                    triangles.Add(_nodes.IndexOf(face.node1));
                    triangles.Add(_nodes.IndexOf(face.node2));
                    triangles.Add(_nodes.IndexOf(face.node3));
                }
                else
                {
                    triangles.Add(_nodes.IndexOf(face.node1));
                    triangles.Add(_nodes.IndexOf(face.node3));
                    triangles.Add(_nodes.IndexOf(face.node2));
                }
            }

            var newMesh = new Mesh();
            newMesh.vertices = vertices.ToArray();
            newMesh.triangles = triangles.ToArray();
            newMesh.colors = colors.ToArray();
            newMesh.uv = uvs.ToArray();
            // Normals are recalculated after the triangles are set, so they follow the chosen
            // winding. Optimize can reorder vertex data, so mesh vertex indices should not be
            // assumed to match _nodes afterwards.
            newMesh.RecalculateNormals();
            newMesh.Optimize();

            // GetComponentInChildren also checks this object itself. Only when no MeshFilter is
            // found is a child created, with an identity local transform so that node local
            // positions render in place.
            var meshFilter = GetComponentInChildren<MeshFilter>();
            if (meshFilter == null)
            {
                var newObject = new GameObject("testMesh");
                newObject.transform.SetParent(transform);
                newObject.transform.localPosition = Vector3.zero;
                newObject.transform.localRotation = Quaternion.identity;
                newObject.transform.localScale = Vector3.one;
                meshFilter = newObject.AddComponent<MeshFilter>();
                newObject.AddComponent<MeshRenderer>();
            }

            meshFilter.mesh = newMesh;
        }

        #endregion

        #region Position Sampling

        /// <summary>
        /// The seed data has no interp nodes and zero movement, so no adjustment happens and the
        /// target is sourcePos itself. With no previous nodes, the anchor comes from the global
        /// closest-node search.
        /// </summary>
        public NavMeshPositionData SamplePosition(Vector3 sourcePos, NavMeshSurfaceType surfaceTypeAllowed, Vector3 projectionDir, bool allowRecurse = true)
        {
            var posData = new NavMeshPositionData();
            posData.position = sourcePos;
            posData.interpNodes = new List<NavMesh2DNode>();

            return SampleMovementFromPosition(posData, Vector3.zero, surfaceTypeAllowed, projectionDir, allowRecurse);
        }
        /// <summary>
        /// Defaults to any surface type, projecting straight down.
        /// </summary>
        public NavMeshPositionData SamplePosition(Vector3 sourcePos) { return SamplePosition(sourcePos, NavMeshSurfaceType.Any, Vector3.down); }

        /// <summary>
        /// The movement is adjusted here once. The callee recomputes the movement from the
        /// resulting target and, with allowAdjust, adjusts it again.
        /// </summary>
        public NavMeshPositionData SampleMovementFromPosition(NavMeshPositionData oldPosData, Vector3 movement, NavMeshSurfaceType surfaceTypeAllowed, Vector3 projectionDir, bool allowRecurse = true, bool allowAdjust = true)
        {
            var adjustedMovement = projectionDir == Vector3.zero || !allowAdjust ? movement : AdjustMovementVector(oldPosData, movement, projectionDir.normalized);
            var target = oldPosData.position + adjustedMovement;

            return SamplePositionFromOldPosition(oldPosData, target, surfaceTypeAllowed, projectionDir, allowRecurse, allowAdjust);
        }

        /// <summary>
        /// interpNodes in the result holds one, two or three nodes, meaning the position sits on a
        /// node, a link or a face. It stays empty, with position left at its default, when the mesh
        /// has no nodes.
        /// </summary>
        public NavMeshPositionData SamplePositionFromOldPosition(NavMeshPositionData oldPosData, Vector3 newPosition, NavMeshSurfaceType surfaceTypeAllowed, Vector3 projectionDir, bool allowRecurse = true, bool allowAdjust = true)
        {
            var newPosData = new NavMeshPositionData();
            // Capacity 3 covers the anchor, its link partner and the third node.
            newPosData.interpNodes = new List<NavMesh2DNode>(3);

            var movement = newPosition - oldPosData.position;
            // A zero projectionDir disables adjustment.
            var adjustedMovement = projectionDir == Vector3.zero || !allowAdjust ? movement : AdjustMovementVector(oldPosData, movement, projectionDir.normalized);
            var target = oldPosData.position + adjustedMovement;

            // Anchors locally. With two or three previous nodes, the anchor is the nearer end of
            // the closest edge (for a face, only edges of the allowed surface type). With one
            // previous node, that node is the anchor. With none, the search falls back to the
            // global closest node.
            var closestNode = WhichNodeIsClosestOnClosestEdge(target, oldPosData.interpNodes, surfaceTypeAllowed);
            if(closestNode == null)
                closestNode = ClosestNodeTo(target);

            if (closestNode == null)
                return newPosData;

            // The first result is just the anchor node; it is returned as is when no link
            // qualifies.
            newPosData.interpNodes.Add(closestNode);
            newPosData.position = closestNode.position;

            var dir = target - closestNode.position;

            // When the target coincides with the anchor, dir is zero. Vector3.Angle then gives 0
            // for every link, so the first allowed link wins.
            var connection = GetConnectionClosestToAngle(closestNode, dir, surfaceTypeAllowed);

            if (connection == null)
                return newPosData;

            var isOnLine = false;
            newPosData.interpNodes.Add(connection);
            // isOnLine becomes false when the target's projection falls past either end and the
            // point was clamped to that endpoint.
            newPosData.position = GetPointOnLine(target, out isOnLine, newPosData.interpNodes);

            // Searches from the clamped point along the remaining offset to the target, so a
            // triangle on the target's side of the link is preferred.
            var thirdNode = FindThirdNode(closestNode, connection, newPosData.position, target - newPosData.position, surfaceTypeAllowed);

            if (thirdNode == null)
            {
                // Example: link A(0,0,0)-B(2,0,0) with target (3,0,0) clamps to B with isOnLine
                // false. The interp collapses to [B], and one retry picks B's link that best
                // points at the target.
                if (isOnLine || !allowRecurse) return newPosData;

                var closestNodeToPos = WhichNodeIsClosest(newPosData.position, newPosData.interpNodes.ToArray());
                newPosData.interpNodes[0] = closestNodeToPos;
                newPosData.interpNodes.RemoveAt(1);

                // Passing allowRecurse false caps the retry at one level. allowAdjust falls back
                // to its default of true here.
                return SamplePositionFromOldPosition(newPosData, target, surfaceTypeAllowed, projectionDir, false);
            }

            var isInsideFace = false;
            newPosData.interpNodes.Add(thirdNode);
            // Projects the target onto the triangle's plane and clamps it into the triangle.
            newPosData.position = GetPointOnTriangle(target, out isInsideFace, newPosData.interpNodes);

            if (isInsideFace || !allowRecurse) return newPosData;

            // Outside the face, the edge nearest the clamped point (of the allowed surface type)
            // becomes the two-node start for a single retry.
            var closestEdge = WhichEdgeIsClosest(newPosData.position, newPosData.interpNodes, surfaceTypeAllowed);
            newPosData.interpNodes[0] = closestEdge.node1;
            newPosData.interpNodes[1] = closestEdge.node2;
            newPosData.interpNodes.RemoveAt(2);

            return SamplePositionFromOldPosition(newPosData, target, surfaceTypeAllowed, projectionDir, false);
        }

        #endregion

        #region Interpolation Data
        /// <summary>
        /// Three linked nodes with no face over them are no surface: Blocked.
        /// </summary>
        public NavMeshSurfaceType EvaluateFaceSurfaceType(NavMesh2DNode node1, NavMesh2DNode node2, NavMesh2DNode node3)
        {
            return GetFaceForNodes(node1, node2, node3)?.surfaceType ?? NavMeshSurfaceType.Blocked;
        }

        /// <summary>
        /// Two nodes read the link's type, and three or more use only the first three. Zero or one
        /// node counts as Normal.
        /// </summary>
        public NavMeshSurfaceType EvaluateFaceSurfaceType(List<NavMesh2DNode> currentInterp)
        {
            if(currentInterp.Count == 2)
            {
                return currentInterp[0].GetLinkTo(currentInterp[1]).surfaceType;
            }
            else if(currentInterp.Count >= 3)
            {
                return EvaluateFaceSurfaceType(currentInterp[0], currentInterp[1], currentInterp[2]);
            }

            return NavMeshSurfaceType.Normal;
        }

        /// <summary>
        /// Keeps list1's order and repeats any duplicates in list1. Each Contains call is a linear
        /// scan.
        /// </summary>
        public static List<NavMesh2DNode> GetNodesInCommon(List<NavMesh2DNode> list1, List<NavMesh2DNode> list2)
        {
            var nodesInCommon = new List<NavMesh2DNode>();

            foreach (var node in list1)
            {
                if (list2.Contains(node))
                {
                    nodesInCommon.Add(node);
                }
            }

            return nodesInCommon;
        }

        /// <summary>
        /// On a link, the movement is turned to run along the link at its full length. Example: a
        /// link along X with movement (3,4,0) projects to (3,0,0) and is rescaled to (5,0,0). A
        /// perpendicular move projects to zero and stays zero; projectionDir is ignored in this
        /// case.
        /// </summary>
        public static Vector3 AdjustMovementVector(NavMeshPositionData oldPosData, Vector3 movement, Vector3 projectionDir)
        {
            var adjustedMovement = movement;

            if (oldPosData.interpNodes.Count == 2)
            {
                adjustedMovement = Vector3.Project(movement, (oldPosData.interpNodes[0].position - oldPosData.interpNodes[1].position).normalized);

                var sameDirection = Vector3.Dot(adjustedMovement.normalized, movement.normalized);
                if (sameDirection > 0)
                {
                    adjustedMovement = adjustedMovement.normalized * movement.magnitude;
                }
                else if (sameDirection <= 0)
                {
                    adjustedMovement = -adjustedMovement.normalized * movement.magnitude;
                }
                else
                {
                    adjustedMovement = Vector3.zero;
                }
            }
            else if (oldPosData.interpNodes.Count >= 3)
            {
                // On a face, a ray starts 10 units back against projectionDir from the moved point
                // and is cast onto the face's plane. Example: projection down, face on y=0, old
                // position at the origin, movement (3,4,0): the hit (3,0,0) is rescaled to
                // (5,0,0).
                var p = new Plane(oldPosData.interpNodes[0].position, oldPosData.interpNodes[1].position, oldPosData.interpNodes[2].position);
                var hitDist = 0f;
                var ray = new Ray(oldPosData.position + movement - projectionDir * 10f, projectionDir);
                // When the ray misses (parallel, or the hit lies behind its origin), the movement
                // is returned unchanged.
                if (p.Raycast(ray, out hitDist))
                {
                    var hitPoint = ray.GetPoint(hitDist);

                    adjustedMovement = hitPoint - oldPosData.position;
                    adjustedMovement = adjustedMovement.normalized * movement.magnitude;
                }
            }

            return adjustedMovement;
        }

        /// <summary>
        /// Angles never exceed 180, so the 999 start accepts any qualifying link. Ties keep the
        /// earlier link, and the result is null when no link has the allowed type.
        /// </summary>
        public static NavMesh2DNode GetConnectionClosestToAngle(NavMesh2DNode node, Vector3 direction, NavMeshSurfaceType allowedSurfaceType = NavMeshSurfaceType.Any)
        {
            NavMesh2DNode bestNode = null;
            var bestAngle = 999f;

            for (int i = 0; i < node.linkCount; i++)
            {
                var link = node.GetLink(i);
                if (link.surfaceType == allowedSurfaceType || allowedSurfaceType == NavMeshSurfaceType.Any)
                {
                    var angle = Vector3.Angle(direction, node.GetLinkedNode(i).position - node.position);
                    if (angle < bestAngle)
                    {
                        bestNode = node.GetLinkedNode(i);
                        bestAngle = angle;
                    }
                }
            }

            return bestNode;
        }

        /// <summary>
        /// Candidates are neighbours of node1 that are also linked to node2, so each one closes a
        /// triangle. With a specific allowed type, a triangle without a face evaluates as Blocked;
        /// with Any, a closed loop of links qualifies even without a face.
        /// </summary>
        public NavMesh2DNode FindThirdNode(NavMesh2DNode node1, NavMesh2DNode node2, Vector3 sourcePos, Vector3 direction, NavMeshSurfaceType allowedSurfaceType = NavMeshSurfaceType.Any)
        {
            NavMesh2DNode bestNode = null;
            var bestAngle = 999f;

            for (int i = 0; i < node1.linkCount; i++)
            {
                var secondNeighbour = node1.GetLinkedNode(i);
                if (secondNeighbour.IsLinkedTo(node2))
                {
                    if (allowedSurfaceType == NavMeshSurfaceType.Any || EvaluateFaceSurfaceType(node1, node2, secondNeighbour) == allowedSurfaceType)
                    {
                        var angle = Vector3.Angle(secondNeighbour.position - sourcePos, direction);
                        if (angle < bestAngle)
                        {
                            bestNode = secondNeighbour;
                            bestAngle = angle;
                        }
                    }
                }
            }

            return bestNode;
        }

        /// <summary>
        /// Same candidate rule as FindThirdNode, but returns all matches deduplicated and
        /// unordered.
        /// </summary>
        public List<NavMesh2DNode> GetPossibleThirdNodes(NavMesh2DNode node1, NavMesh2DNode node2, NavMeshSurfaceType allowedSurfaceType = NavMeshSurfaceType.Any)
        {
            var nodesToCheck = new List<NavMesh2DNode>();
            for (int i = 0; i < node1.linkCount; i++)
            {
                var secondNeighbour = node1.GetLinkedNode(i);
                if (secondNeighbour.IsLinkedTo(node2))
                {
                    if (allowedSurfaceType == NavMeshSurfaceType.Any || EvaluateFaceSurfaceType(node1, node2, secondNeighbour) == allowedSurfaceType)
                    {
                        if (!nodesToCheck.Contains(secondNeighbour))
                        {
                            nodesToCheck.Add(secondNeighbour);
                        }
                    }
                }
            }

            return nodesToCheck;
        }
        #endregion

        #region Utils
        /// <summary>
        /// Scans every node and returns null on an empty mesh.
        /// </summary>
        public NavMesh2DNode ClosestNodeTo(Vector3 pos)
        {
            return WhichNodeIsClosest(pos, _nodes.ToArray());
        }

        /// <summary>
        /// A face matches when all three of its nodes are in the list, in any order. With more than
        /// three nodes, any face built from them can match.
        /// </summary>
        public NavMesh2DFace GetFaceForNodes(List<NavMesh2DNode> nodes)
        {
            if (nodes.Count > 2)
            {
                var firstNode = nodes[0];
                for (int i = 0; i < firstNode.bakedFaces.Count; i++)
                {
                    var face = firstNode.bakedFaces[i];
                    if (face != null && nodes.Contains(face.node1) && nodes.Contains(face.node2) && nodes.Contains(face.node3))
                    {
                        return face;
                    }
                }
            }


            // The full scan also serves lists shorter than three and faces not yet registered in
            // bakedFaces, as during deserialization.
            for (int i = 0; i < _faces.Count; i++)
            {
                var face = _faces[i];
                if (nodes.Contains(face.node1) && nodes.Contains(face.node2) && nodes.Contains(face.node3))
                {
                    return face;
                }
            }

            return null;
        }

        /// <summary>
        /// Three or more nodes map to a face (possibly null) and two to their link. Faces and links
        /// share the NavMesh2DConstruct base.
        /// </summary>
        public NavMesh2DConstruct GetConstructForNodes(List<NavMesh2DNode> nodes)
        {
            if (nodes.Count >= 3)
            {
                return GetFaceForNodes(nodes);
            }
            else if (nodes.Count >= 2)
            {
                return nodes[0].GetLinkTo(nodes[1]);
            }

            return null;
        }

        /// <summary>
        /// Membership is tested through face.nodes, so argument order does not matter.
        /// </summary>
        public NavMesh2DFace GetFaceForNodes(NavMesh2DNode node1, NavMesh2DNode node2, NavMesh2DNode node3)
        {
            for (int i = 0; i < node1.bakedFaces.Count; i++)
            {
                var face = node1.bakedFaces[i];
                if (face != null && face.nodes.Contains(node1) && face.nodes.Contains(node2) && face.nodes.Contains(node3))
                {
                    return face;
                }
            }

            for (int i = 0; i < _faces.Count; i++)
            {
                var face = _faces[i];
                if (face.nodes.Contains(node1) && face.nodes.Contains(node2) && face.nodes.Contains(node3))
                {
                    return face;
                }
            }

            return null;
        }

        private static NavMesh2DNode WhichNodeIsClosestOnClosestEdge(Vector3 pos, List<NavMesh2DNode> possibleNodes, NavMeshSurfaceType surfaceAllowed = NavMeshSurfaceType.Any)
        {
            var closestEdge = WhichEdgeIsClosest(pos, possibleNodes, surfaceAllowed);
            return closestEdge == null ? WhichNodeIsClosest(pos, possibleNodes.ToArray()) : WhichNodeIsClosest(pos, closestEdge);
        }

        /// <summary>
        /// Ties go to node2 because the comparison is strict.
        /// </summary>
        private static NavMesh2DNode WhichNodeIsClosest(Vector3 pos, NavMesh2DNodeLink link)
        {
            return (link.node1.position - pos).sqrMagnitude < (link.node2.position - pos).sqrMagnitude ? link.node1 : link.node2;
        }

        /// <summary>
        /// The 999999 start is a squared distance, so nodes about 1000 units or more from pos are
        /// never chosen and the result is then null.
        /// </summary>
        private static NavMesh2DNode WhichNodeIsClosest(Vector3 pos, NavMesh2DNode[] possibleNodes)
        {
            var minDist = 999999f;
            NavMesh2DNode closestNode = null;
            NavMesh2DNode node = null;
            for (int i = 0; i < possibleNodes.Length; i++)
            {
                node = possibleNodes[i];
                if ((node.position - pos).sqrMagnitude < minDist)
                {
                    closestNode = node;
                    minDist = (node.position - pos).sqrMagnitude;
                }
            }

            return closestNode;
        }

        /// <summary>
        /// Links are checked before faces, and a face replaces the best link only when strictly
        /// closer. The same 999999 squared-distance cut-off applies.
        /// </summary>
        public NavMesh2DConstruct FindClosestConstruct(Vector3 pos)
        {
            var minDist = 999999f;
            NavMesh2DConstruct closestConstruct = null;
            NavMesh2DNodeLink link = null;
            NavMesh2DFace face = null;
            NavMesh2DNode node = null;

            for (int i = 0; i < _nodes.Count; i++)
            {
                node = _nodes[i];
                for (int j = 0; j < node.linkCount; j++)
                {
                    link = node.GetLink(j);
                    if ((link.position - pos).sqrMagnitude < minDist)
                    {
                        closestConstruct = link;
                        minDist = (link.position - pos).sqrMagnitude;
                    }
                }
            }

            for (int i = 0; i < _faces.Count; i++)
            {
                face = _faces[i];
                if ((face.position - pos).sqrMagnitude < minDist)
                {
                    closestConstruct = face;
                    minDist = (face.position - pos).sqrMagnitude;
                }
            }

            return closestConstruct;
        }

        /// <summary>
        /// With two nodes, their link is returned without the surface filter. With three, edges
        /// 0-1, 1-2 and 2-0 are compared, and only those of the allowed type can win.
        /// </summary>
        private static NavMesh2DNodeLink WhichEdgeIsClosest(Vector3 pos, List<NavMesh2DNode> possibleNodes, NavMeshSurfaceType surfaceAllowed = NavMeshSurfaceType.Any)
        {
            var minDist = 999999f;
            NavMesh2DNodeLink closestLink = null;
            if (possibleNodes.Count < 2)
            {
                             return null;
            }
            else if (possibleNodes.Count < 3)
            {
                return possibleNodes[0].GetLinkTo(possibleNodes[1]);
            }
            var edges = new List<NavMesh2DNodeLink>();
            edges.Add(possibleNodes[0].GetLinkTo(possibleNodes[1]));
            edges.Add(possibleNodes[1].GetLinkTo(possibleNodes[2]));
            edges.Add(possibleNodes[2].GetLinkTo(possibleNodes[0]));

            for (int i = 0; i < edges.Count; i++)
            {
                var distToEdge = DistanceToEdge(pos, edges[i]);
                if (distToEdge < minDist)
                {
                    if (edges[i].surfaceType == surfaceAllowed || surfaceAllowed == NavMeshSurfaceType.Any)
                    {
                        closestLink = edges[i];
                        minDist = distToEdge;
                    }
                }
            }

            return closestLink;
        }

        /// <summary>
        /// Measures to the infinite line through the link, not the segment. Example: link
        /// (0,0,0)-(2,0,0) and pos (5,1,0) give 1, though the segment's nearest point is sqrt(10)
        /// away.
        /// </summary>
        private static float DistanceToEdge(Vector3 pos, NavMesh2DNodeLink link)
        {
            var projectedPos = link.node1.position + Vector3.Project(pos - link.node1.position, link.node2.position - link.node1.position);
            return (pos - projectedPos).magnitude;
        }

        /// <summary>
        /// With one node, d1 is zero, so neither branch fires: the node's position is returned with
        /// isOnLine true.
        /// </summary>
        private Vector3 GetPointOnLine(Vector3 position, out bool isOnLine, List<NavMesh2DNode> interpPoints)
        {
            isOnLine = true;
            var node1 = interpPoints[0];
            var node2 = interpPoints.Count > 1 ? interpPoints[1] : node1;
            var d1 = node2.position - node1.position;
            var d2 = Vector3.Project(position - node1.position, d1.normalized);

            // A negative dot means the projection lies before node1.
            if (Vector3.Dot(d2, d1) < 0)
            {
                isOnLine = false;
                return node1.position;
            }
            else if (d2.sqrMagnitude > d1.sqrMagnitude)
            {
                isOnLine = false;
                return node2.position;
            }

            return node1.position + d2;
        }

        /// <summary>
        /// Projects position onto the triangle's plane along its normal, then decides whether that
        /// point lies inside. If it lies outside, the point is dropped onto the nearest edge line
        /// and clamped to that edge's ends.
        /// </summary>
        private Vector3 GetPointOnTriangle(Vector3 position, out bool isInside, List<NavMesh2DNode> interpPoints)
        {
            var node1 = interpPoints[0];
            var node2 = interpPoints.Count > 1 ? interpPoints[1] : node1;
            var node3 = interpPoints.Count > 2 ? interpPoints[2] : node2;

            var srcPos = position;
            var dest1 = node1.position;
            var dest2 = node2.position;
            var dest3 = node3.position;

            // Calculate perpendicular distance from plane
            var planeDir = Vector3.Cross(dest2 - dest1, dest3 - dest1);
            var angle = Mathf.Deg2Rad * Vector3.Angle(planeDir, dest1 - srcPos);
            // |dest1-src|·cos(angle) equals the projection of dest1-src onto the normal, so
            // projectedPoint lies in the plane.
            var distToPlane = (dest1 - srcPos).magnitude * Mathf.Cos(angle);
            var distVec = distToPlane * planeDir.normalized;
            var projectedPoint = srcPos + distVec;

            // Get nodes vectors
            var b1 = (dest1 - dest2).normalized + (dest1 - dest3).normalized;
            // Each b vector points outward from its vertex along the angle bisector. The signs of
            // d1..d3 tell which side of each bisector the point falls on, which selects the edge
            // region it sits in.
            var b2 = (dest2 - dest1).normalized + (dest2 - dest3).normalized;
            var b3 = (dest3 - dest1).normalized + (dest3 - dest2).normalized;

            // Dotproduct to determine inside or outside face
            var d1 = Vector3.Dot(Vector3.Cross(b1, projectedPoint - dest1), planeDir);
            var d2 = Vector3.Dot(Vector3.Cross(b2, projectedPoint - dest2), planeDir);
            var d3 = Vector3.Dot(Vector3.Cross(b3, projectedPoint - dest3), planeDir);

            var outLeft = Vector3.zero;
            var outRight = Vector3.zero;

            if (d1 > 0 && d2 < 0)
            {
                outLeft = dest1;
                outRight = dest2;
            }

            if (d2 > 0 && d3 < 0)
            {
                outLeft = dest2;
                outRight = dest3;
            }

            if (d3 > 0 && d1 < 0)
            {
                outLeft = dest3;
                outRight = dest1;
            }

            // When no pair above matched, both corners stay zero, the cross product vanishes and
            // the point counts as inside.
            var isOutside = Vector3.Dot(Vector3.Cross(outLeft - projectedPoint, outRight - projectedPoint), planeDir) < 0;

            isInside = !isOutside;
            var pos = projectedPoint;

            if (isOutside)
            {
                // distVec2 lies in the plane, perpendicular to the edge, so projectedPoint2 is the
                // foot of the perpendicular on the edge line.
                var distVec2 = Vector3.Cross(Vector3.Cross(outRight - projectedPoint, outLeft - projectedPoint), outRight - outLeft);
                angle = Mathf.Deg2Rad * Vector3.Angle(outLeft - projectedPoint, distVec2);
                var distToEdge = (outLeft - projectedPoint).magnitude * Mathf.Cos(angle);
                var edgeVec = distToEdge * distVec2.normalized;
                var projectedPoint2 = projectedPoint + edgeVec;
                // alpha is the signed fraction along the edge from outLeft. Example: an edge
                // (0,0,0)-(2,0,0) with foot (3,0,0) gives alpha 1.5, which clamps to outRight.
                var alpha = (projectedPoint2 - outLeft).magnitude / (outRight - outLeft).magnitude * Mathf.Sign(Vector3.Dot(outRight - outLeft, projectedPoint2 - outLeft));

                if (alpha <= 0)
                {
                    pos = outLeft;
                }
                else if (alpha >= 1)
                {
                    pos = outRight;
                }
                else
                {
                    pos = projectedPoint2;
                }
            }

            return pos;
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Refills the string lists on demand, without waiting for Unity's own callback.
        /// </summary>
        public void Serialize()
        {
            OnBeforeSerialize();
        }

        /// <summary>
        /// Nodes are written in _nodes order. A link reachable from several nodes is written once,
        /// because processedLinks compares by reference; that check is linear, so the pass is
        /// quadratic in links.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _serializedNodes.Clear();
            _serializedLinks.Clear();
            _serializedFaces.Clear();

            var processedLinks = new List<NavMesh2DNodeLink>();

            foreach (var node in _nodes)
            {
                _serializedNodes.Add(node.ToJSON());

                for (int j = 0; j < node.linkCount; j++)
                {
                    if (!processedLinks.Contains(node.GetLink(j)))
                    {
                        processedLinks.Add(node.GetLink(j));
                        _serializedLinks.Add(node.GetLink(j).ToJSON(this));
                    }
                }
            }

            for (int i = 0; i < _faces.Count; i++)
            {
                _serializedFaces.Add(_faces[i].ToJSON(this));
            }
        }

        /// <summary>
        /// Order matters: nodes are rebuilt first, then links are connected against this mesh, and
        /// only then are faces created.
        /// </summary>
        public void OnAfterDeserialize()
        {
            _nodes.Clear();
            _faces.Clear();

            for (int i = 0; i < _serializedNodes.Count; i++)
            {
                var node = new NavMesh2DNode(this);
                node.LoadFromJSON(_serializedNodes[i]);

                AddNode(node);
            }

            for (int i = 0; i < _serializedLinks.Count; i++)
            {
                NavMesh2DNodeLink.ConnectFromJSON(_serializedLinks[i], this);
            }

            for (int i = 0; i < _serializedFaces.Count; i++)
            {
                var face = NavMesh2DFace.CreateFromJSON(_serializedFaces[i], this);

                // A face whose node set matches an existing face, in any order, is dropped.
                // Accepted faces are added to each node's bakedFaces, which feeds the fast lookup
                // path.
                if (GetFaceForNodes(face.nodes) == null)
                {
                    face.node1.bakedFaces.Add(face);
                    face.node2.bakedFaces.Add(face);
                    face.node3.bakedFaces.Add(face);
                    _faces.Add(face);
                }
            }
        }

        /// <summary>
        /// Only appends the node; no links or faces are created.
        /// </summary>
        public void AddNode(NavMesh2DNode node)
        {
            _nodes.Add(node);
        }
        #endregion

        /// <summary>
        /// Types without a case, such as Normal or Any, come out white, and every color takes the
        /// same alpha.
        /// </summary>
        public static Color GetColorForSurfaceType(NavMeshSurfaceType type, float alpha = 0.5f)
        {
            var myColor = new Color(1, 1, 1, alpha);
            switch (type)
            {
                case NavMeshSurfaceType.RootAnimation:
                    myColor = new Color(0.4f, 0.4f, 0.9f, alpha);
                    break;
                case NavMeshSurfaceType.Climb:
                    myColor = new Color(0.4f, 0.9f, 0.4f, alpha);
                    break;
                case NavMeshSurfaceType.AIOnly:
                    myColor = new Color(0.9f, 0.8f, 0.3f, alpha);
                    break;
                case NavMeshSurfaceType.Blocked:
                    myColor = new Color(0.9f, 0.2f, 0.2f, alpha);
                    break;
            }

            return myColor;
        }
    }
}
