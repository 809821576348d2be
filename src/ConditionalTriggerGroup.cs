/*
 * Activates or deactivates its GameObject once in Awake from the condition, unless a test mode
 * forces the result.
 */
using UnityEngine;

public class ConditionalTriggerGroup : MonoBehaviour
{
	public enum TestMode
	{
		None,
		ForceOn,
		ForceOff
	}

	public NestedTriggerCondition condition;
	public TestMode testMode;

	void Awake()
	{
		bool isTrue = testMode == TestMode.None ? condition.isTrue : testMode == TestMode.ForceOn;

		gameObject.SetActive(isTrue);
	}
}
