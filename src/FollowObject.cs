/*
 * Each LateUpdate puts this object at the target's world position plus an offset; rotation is
 * untouched, and nothing moves while no target is set.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    // Object to follow
    public Transform obj;
    public Vector3 offset = Vector3.zero;

    void LateUpdate()
    {
        if (obj != null)
        {
            this.transform.position = obj.transform.position + offset;
        }

    }
}
