using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// A popup's texts: title, message (may hold {0}-style places for the values) and one label per
	/// button.
	/// </summary>
	public class PopupInfo
	{
		public string title;
		public string message;
		public string[] buttons;
	}

	public static class Constants
	{
		/// <summary>
		/// The backend's address; the host points it at the server it runs.
		/// </summary>
		public static string SERVER_URL = "http://127.0.0.1:8080";

		public static bool IS_FIRST_TIME_TUTORIAL;
		public static bool IS_DRAWING;

		public const string FULL_VERSION = ExclusiveConstants.DB_APP_VERSION;
#if UNITY_ANDROID
		public const string OS = "Android";
		public const string PLATFORM = "android";
#else
		public const string OS = "iOS";
		public const string PLATFORM = "ios";
#endif

		private static Dictionary<string, Dictionary<string, PopupInfo>> _popupTexts;

		public static PopupInfo GetSpecialInfo(string key)
		{
			return GetPopupInfo("special", key);
		}

		public static PopupInfo GetSimpleInfo(string key)
		{
			return GetPopupInfo("simple", key);
		}

		/// <summary>
		/// Texts from Resources/PopupTexts, read once; a key it lacks is logged and gives empty texts.
		/// </summary>
		private static PopupInfo GetPopupInfo(string kind, string key)
		{
			if (_popupTexts == null)
			{
				TextAsset json = Resources.Load<TextAsset>("PopupTexts");
				_popupTexts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, PopupInfo>>>(json.text);
			}

			Dictionary<string, PopupInfo> texts;
			PopupInfo info;
			if (_popupTexts.TryGetValue(kind, out texts) && texts.TryGetValue(key, out info))
			{
				return info;
			}

			Debug.LogError("Constants::GetPopupInfo - no " + kind + " popup text for " + key);
			return new PopupInfo { title = string.Empty, message = string.Empty, buttons = new string[0] };
		}
	}
}
