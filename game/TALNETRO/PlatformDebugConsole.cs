using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// The platform's log lines. important marks the lines a release build would keep; here every
	/// line is logged.
	/// </summary>
	public static class PlatformDebugConsole
	{
		public static void Print(string message, bool important = false)
		{
			Debug.Log(message);
		}

		public static void PrintError(string message)
		{
			Debug.LogError(message);
		}
	}
}
