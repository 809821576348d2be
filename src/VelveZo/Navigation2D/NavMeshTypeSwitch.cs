/*
 * Links an object to a group of nav mesh nodes so that the surface type of the construct those
 * nodes form can be changed. The nodes are stored as indices into the NavMesh2D for serialization
 * and turned back into node objects on first use. SetClosestNodes snaps the object to the nearest
 * construct and records that construct's nodes. It runs in edit mode, so the mesh reference is
 * filled in inside the editor too.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Navigation2D
{
    [ExecuteInEditMode]
    public class NavMeshTypeSwitch : MonoBehaviour
    {

        public NavMesh2D navMesh;
        List<NavMesh2DNode> _nodes;
        public List<int> nodeIndices = new List<int>();

        /// <summary>
        /// _nodes is not serialized, so after loading it is rebuilt from nodeIndices when first
        /// needed.
        /// </summary>
        bool isSet
        {
            get
            {
                return _nodes != null;
            }
        }

        public NavMesh2DConstruct construct
        {
            get
            {
                // Lazy rebuild: once the list is set, the cached nodes are used even if
                // nodeIndices changes later.
                if (!isSet)
                    Deserialize();

                return navMesh.GetConstructForNodes(_nodes);
            }
        }

        void Awake()
        {
            // Awake, Start, Reset and editor validation all search the scene for a NavMesh2D, and
            // only when none is assigned.
            OnValidate();
        }

        void Start()
        {
            OnValidate();
        }

        void Reset()
        {
            OnValidate();
        }

        void OnValidate()
        {
            if (navMesh == null)
            {
                navMesh = FindObjectOfType<NavMesh2D>();
            }
        }

        void Deserialize()
        {
            _nodes = new List<NavMesh2DNode>();
            for (int i = 0; i < nodeIndices.Count; i++)
            {
                int index = nodeIndices[i];
                NavMesh2DNode node = navMesh.GetNode(index);
                // Indices that no longer resolve to a node are skipped, so the rebuilt list can be
                // shorter than nodeIndices.
                if (node != null)
                    _nodes.Add(node);
            }
        }

        void Serialize()
        {
            nodeIndices.Clear();
            foreach (NavMesh2DNode node in _nodes)
            {
                nodeIndices.Add(navMesh.IndexOfNode(node));
            }
        }

        public void SetClosestNodes()
        {
            NavMesh2DConstruct construct = navMesh.FindClosestConstruct(transform.position);
            if (construct != null)
            {
                transform.position = construct.position;
            
                _nodes = construct.nodes;
                // Converts the chosen nodes back to indices so the selection is saved with the
                // object.
                Serialize();
            }
        }

        public void SetConstructNavType(NavMeshSurfaceType surfaceType)
        {
            NavMesh2DConstruct construct = this.construct;
            if (construct != null)
            {
                // Changes the construct that navMesh returns for these nodes; when none is found,
                // an error is logged with this object as context.
                construct.surfaceType = surfaceType;
            }
            else Debug.LogError("NavMeshTypeSwitch has not found a construct to attatch to.", gameObject);
        }

    }

}
