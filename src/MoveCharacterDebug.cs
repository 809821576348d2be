/*
 * Declares a state machine behaviour with no members of its own.
 */
using UnityEngine;

public class MoveCharacterDebug : StateMachineBehaviour 
{
}
