/*
 * Holds only a delay value, 2 by default, and has no behaviour of its own.
 */
using UnityEngine;

public class PlayMovie : MonoBehaviour
{
    public float delay = 2f;
}
