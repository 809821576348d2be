/*
 * An Animator state behaviour that overrides no callbacks and adds no behaviour.
 */
using UnityEngine;

public class CompleteScan : StateMachineBehaviour { }
