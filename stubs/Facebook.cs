// Stand-in for the Facebook SDK (Facebook.Unity): only the sign-in calls FacebookManager makes.
// It never signs anyone in on its own: a sign-in waits until the host finishes it with
// FB.FinishLogIn, and IsLoggedIn is what the host or that finish made it.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	public interface ILoginResult
	{
	}

	public static class FB
	{
		private static FacebookDelegate<ILoginResult> pendingLogIn;

		/// <summary>Host side: set it to start signed in.</summary>
		public static bool IsLoggedIn { get; set; }

		public static void LogOut()
		{
			IsLoggedIn = false;
		}

		/// <summary>Holds the callback until the host calls FinishLogIn.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			pendingLogIn = callback;
		}

		/// <summary>Host side: ends the waiting sign-in, signed in or not, and calls it back.</summary>
		public static void FinishLogIn(bool signedIn)
		{
			FacebookDelegate<ILoginResult> callback = pendingLogIn;
			pendingLogIn = null;
			IsLoggedIn = signedIn;
			if (callback != null)
				callback(new LoginResult());
		}

		private class LoginResult : ILoginResult
		{
		}
	}
}
