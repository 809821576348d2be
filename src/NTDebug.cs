/*
 * Both Assert overloads have empty bodies, so calling them has no effect.
 */
using UnityEngine;
using System;

public static class NTDebug
{
	public static void Assert(bool test, System.Exception e)
	{
	}
	public static void Assert(bool test, string message = "Assert failed.")
	{
	}
}
