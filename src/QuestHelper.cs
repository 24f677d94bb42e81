/*
 * Both Log overloads have empty bodies, so calls to them produce no output.
 */
using UnityEngine;

public static class QuestHelper
{
	public static void Log(string msg)
	{
	}

	public static void Log(string msg, params object[] args)
	{
	}
}
