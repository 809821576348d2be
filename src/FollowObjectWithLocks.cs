/*
 * Follows a target's world position each LateUpdate. Each locked axis is set to zero before the
 * offset is added, so that axis takes the offset's value.
 */
using UnityEngine;

public class FollowObjectWithLocks : MonoBehaviour 
{
    // Object to follow
    public Transform obj;
    public Vector3 offset = Vector3.zero;

    // Lock Toggles
    public bool lockX = false;
    public bool lockY = false;
    public bool lockZ = false;
    
    private Vector3 followPos;

    void LateUpdate()
    {
        if (obj != null)
        {

            // Recomputed from scratch each frame, so nothing carries over between frames.
            followPos = obj.transform.position;

            //Locks based on toggles
            if(lockX == true)
            {
                followPos = new Vector3(0, followPos.y, followPos.z);
            }
            if(lockY == true)
            {
                followPos = new Vector3(followPos.x, 0, followPos.z);
            }
            if(lockZ == true)
            {
                followPos = new Vector3(followPos.x, followPos.y, 0);
            }
            else
            {
                followPos = new Vector3(followPos.x, followPos.y, followPos.z);
            }

            this.transform.position = followPos + offset;
        }
        
    }
}
