using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Navigation2D
{
    /// <summary>
    /// Transition data used on the OnSurfaceTypeChange callback
    /// </summary>
    public struct NavMeshTransitionData
    {
        public NavMeshSurfaceType newSurface;
        public List<NavMesh2DNode> nodesCrossed;
        public Vector3 direction;
        public List<NavMesh2DNode> newNodes;
        public Vector3 newPos;
        /// <summary>
        /// Average of the new nodes' positions. An empty newNodes list divides by zero.
        /// </summary>
        public Vector3 newMidPos
        {
            get
            {
                var midPos = Vector3.zero;
                foreach (var node in newNodes)
                {
                    midPos += node.position;
                }
                return midPos / newNodes.Count;
            }
        }
    }

    /// <summary>
    /// Moves the object onto the NavMesh.
    /// </summary>
    [ExecuteInEditMode]
    public class NavMesh2DAgent : MonoBehaviour
    {
        public delegate void SurfaceTypeTransitionDelegate(NavMeshTransitionData transition);
        public event SurfaceTypeTransitionDelegate onSurfaceTypeChange;

        /// <summary>
        /// NavMesh to set object on.
        /// </summary>
        public NavMesh2D navMesh;

        /// <summary>
        /// The current surface type this agent is allowed to travel on.
        /// </summary>
        public NavMeshSurfaceType currentSurfaceTypeAllowed
        {
            get { return _currentSurfaceType; }
            set { _currentSurfaceType = value; }
        }

        public NavMeshPositionData currentPosData
        {
            get { return _currentPosData; }
        }

        public Vector3 currentPos
        {
            get { return _currentPosData.position; }
        }

        /// <summary>
        /// Returned by reference: callers of currentInterp share this list with the agent.
        /// </summary>
        public List<NavMesh2DNode> currentInterp
        {
            get { return _currentPosData.interpNodes; }
        }

        private NavMeshSurfaceType _currentSurfaceType;
        private Rigidbody _rigidbody;
        private NavMeshPositionData _currentPosData = new NavMeshPositionData();

        /// <summary>
        /// Down by default. A zero vector turns off movement adjustment when sampling.
        /// </summary>
        private Vector3 _projectionDir = Vector3.down;
        public float scaleMultiplier = 1f;

        void Awake()
        {
            if (navMesh == null)
            {
                navMesh = GameObject.FindObjectOfType<NavMesh2D>();
            }

            if (navMesh != null)
            {
                // The first placement only accepts Normal surfaces.
                _currentPosData = navMesh.SamplePosition(transform.position, NavMeshSurfaceType.Normal, _projectionDir);

                UpdateObjectPosition();
            }

            _rigidbody = GetComponent<Rigidbody>();
        }

        void Start()
        {
            if (navMesh == null)
            {
                navMesh = GameObject.FindObjectOfType<NavMesh2D>();
            }
        }

        void Reset()
        {
            if (navMesh == null)
            {
                navMesh = GameObject.FindObjectOfType<NavMesh2D>();
            }
        }

        void Update()
        {
            // In the editor, dragging the agent snaps it back onto Normal mesh surfaces whenever
            // its transform moves away from the sampled spot.
            if (!Application.isPlaying)
            {
                if (navMesh != null && transform.position != currentPos)
                {
                    _currentPosData = navMesh.SamplePosition(transform.position, NavMeshSurfaceType.Normal, Vector3.down);
                    UpdateObjectPosition();
                }
            }
        }

        /// <summary>
        /// Changes the projection direction of the agent
        /// </summary>
        /// <param name="dir">New direction to project agent onto the surface</param>
        public void SetProjectionDir(Vector3 dir)
        {
            _projectionDir = dir;
        }

        /// <summary>
        /// Updates the object to be at the agents current position.
        /// </summary>
        /// <param name="weight">Weight for the Lerp</param>
        private void UpdateObjectPosition(float weight = 1)
        {
            if (navMesh != null)
            {
                // Weight is clamped to 0..1, where 1 snaps straight to the sampled position.
                transform.position = Vector3.Lerp(transform.position, currentPos, Mathf.Clamp01(weight));
            }
        }

        /// <summary>
        /// Places the Agent at a specific position.
        /// </summary>
        /// <param name="position">New Position</param>
        /// <param name="soft">If true, the position won't be visually updated.</param>
        public void Place(Vector3 position, NavMeshSurfaceType surfaceType = NavMeshSurfaceType.Any, bool soft = false)
        {
            // Needs navMesh to be set, since it is not null-checked here, unlike the other
            // methods.
            _currentPosData = navMesh.SamplePosition(position, surfaceType, _projectionDir);
            if (!soft)
            {
                UpdateObjectPosition();
            }
        }

        /// <summary>
        /// Updates the position of the agent based on the current position.
        /// </summary>
        /// <param name="position">New position to update the agent to.</param>
        /// <param name="surfaceAllowed">The surface type allowed for the position.</param>
        /// <param name="soft">If true, the position won't be visually updated.</param>
        /// <param name="weight">The weight to place the object down with. Used if soft is false.</param>
        /// <param name="allowAdjust">If true, allows the path to be adjust into a realistic location on the NavMesh.</param>
        public void SetPositionFromCurrent(Vector3 position, NavMeshSurfaceType surfaceAllowed, bool soft = false, bool allowTransitions = true, float weight = 1, bool allowAdjust = true)
        {
            if (navMesh != null)
            {
                // With transitions allowed, one retry stage when the target leaves the current link
                // or face; without, the position stays clamped to it.
                _currentPosData = navMesh.SamplePositionFromOldPosition(_currentPosData, position, surfaceAllowed, _projectionDir, allowTransitions, allowAdjust);

                if (!soft)
                {
                    UpdateObjectPosition(weight);
                }
            }
        }

        /// <summary>
        /// Updates the scale of the agent based on the currently interpolated NavMesh data.
        /// </summary>
        public void UpdateScale()
        {
            if (currentInterp.Count == 1)
            {
                var newScale = currentInterp[0].scale;

                transform.localScale = Vector3.one * newScale * scaleMultiplier;
            }
            else if (currentInterp.Count == 2)
            {
                var totalDist = (currentInterp[0].position - currentInterp[1].position).magnitude;
                var distFromNode1 = (currentPos - currentInterp[0].position).magnitude;

                // Linear blend along the link. For example, 3 units from node1 on a 4-unit link
                // gives node1 weight 0.25.
                var node1Weight = 1 - distFromNode1 / totalDist;

                var newScale = node1Weight * currentInterp[0].scale + (1 - node1Weight) * currentInterp[1].scale;

                transform.localScale = Vector3.one * newScale * scaleMultiplier;
            }
            else if (currentInterp.Count == 3)
            {
                var node1 = currentInterp[0].position;
                var node2 = currentInterp[1].position;
                var node3 = currentInterp[2].position;

                // Each plane holds the edge opposite one node and stands perpendicular to the
                // triangle. Distance ratios to it give barycentric weights, about 1/3 each at the
                // centroid.
                var plane1 = new Plane(node2, node3, node2 + Vector3.Cross(node2 - node3, node2 - node1));
                var plane2 = new Plane(node3, node1, node3 + Vector3.Cross(node3 - node1, node3 - node2));
                var plane3 = new Plane(node1, node2, node1 + Vector3.Cross(node1 - node2, node1 - node3));

                var plane1Weight = plane1.GetDistanceToPoint(currentPos) / plane1.GetDistanceToPoint(node1);
                var plane2Weight = plane2.GetDistanceToPoint(currentPos) / plane2.GetDistanceToPoint(node2);
                var plane3Weight = plane3.GetDistanceToPoint(currentPos) / plane3.GetDistanceToPoint(node3);

                // Normalizing by the sum keeps the scale correct even when the position lies
                // slightly off the face.
                var totalWeight = plane1Weight + plane2Weight + plane3Weight;

                var newScale = (currentInterp[0].scale * plane1Weight + currentInterp[1].scale * plane2Weight + currentInterp[2].scale * plane3Weight) / totalWeight;
                transform.localScale = Vector3.one * newScale * scaleMultiplier;
            }
        }
    }
}
