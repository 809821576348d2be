/*
 * Requires a NavMesh2D on the same object and does nothing itself.
 */
using UnityEngine;

namespace VelveZo.Navigation2D
{
    [RequireComponent(typeof(NavMesh2D))]
    public class NavPlane2D : MonoBehaviour
    {
        void Awake()
        {
        }

    }

}
