/*
 * Each frame, in edit mode too, sets the world rotation to face +Z or -Z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FaceCamera : MonoBehaviour
{
    public bool away;

    void Update()
    {
        transform.rotation = Quaternion.LookRotation(away ? Vector3.forward : -Vector3.forward);
    }
}
