using UnityEngine;

namespace TALNETRO
{
	public static class OpenAppStore
	{
		/// <summary>
		/// Opens the app's store page: the Play store by package on Android, the App Store by id on
		/// iOS.
		/// </summary>
		public static void Open(string appleId, string androidPackage)
		{
#if UNITY_ANDROID
			Application.OpenURL("market://details?id=" + androidPackage);
#else
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appleId);
#endif
		}
	}
}
