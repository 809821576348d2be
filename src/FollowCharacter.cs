/*
 * Moves this object each LateUpdate to a character's live actor, or to one of its humanoid bones,
 * plus an offset. It either snaps there or moves there at a capped speed. The actor is looked up
 * again every frame while none is found, so a character spawned later is picked up.
 */
using UnityEngine;

public class FollowCharacter : MonoBehaviour
{
    [CharacterReference]
    public string characterID = string.Empty;
    public bool followBodyPart = false;
    public HumanBodyBones boneToFollow = HumanBodyBones.Head;
    public Vector3 offset = Vector3.zero;
    public bool moveTowards = false;
    public float moveTowardsSpeed = 5;
    public bool normalizeRotation = false;

    Actor _actorRef;

    private void LateUpdate()
    {
        // A destroyed actor also compares equal to null, which starts a new lookup, e.g. after the
        // character is spawned again.
        if (_actorRef == null)
        {
            CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
            if (entry != null)
                _actorRef = entry.runtimeActor;
        }

        if (_actorRef != null)
        {
            Vector3 targetPos = _actorRef.transform.position;
            // Needs an Animator on the actor's own object and a humanoid rig that has this bone.
            if (followBodyPart)
                targetPos = _actorRef.GetComponent<Animator>().GetBoneTransform(boneToFollow).position;

            // MoveTowards moves at most moveTowardsSpeed × deltaTime units per frame, e.g. 5 ×
            // 0.02 = 0.1 units, and never overshoots.
            if (!moveTowards)
                transform.position = targetPos + offset;
            else
                transform.position = Vector3.MoveTowards(this.transform.position, targetPos + offset, Time.deltaTime * moveTowardsSpeed);

            // Sets world rotation to identity every frame, whatever the parent's rotation.
            if (normalizeRotation)
                transform.rotation = Quaternion.identity;
        }
    }
}
