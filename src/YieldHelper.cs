/*
 * Lets static code run coroutines: the static StartCoroutine and StopCoroutine forward to one
 * instance fetched through getMain on first use.
 */
using UnityEngine;
using System.Collections;

public class YieldHelper : SingletonBehaviour
{
	static YieldHelper _main = null;
	static YieldHelper main
	{
		get
		{
			if(_main == null)
				getMain(ref _main, true, true, true);
			return _main;
		}
	}
	Coroutine _StartCoroutine(IEnumerator routine)
	{
		return base.StartCoroutine(routine);
	}
	void _StopCoroutine(IEnumerator routine)
	{
		 base.StopCoroutine(routine);
	}
	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		return main._StartCoroutine(routine);
	}
	public static void StopCoroutine(IEnumerator routine)
	{
		// Stopping by IEnumerator only stops a routine started with that same enumerator object.
		main._StopCoroutine(routine);
	}
}
