using UnityEngine;

namespace TALNETRO
{
	public enum CHARACTER
	{
		Frendal,
		Flora,
		Boady,
		George,
		Ayce
	}

	/// <summary>
	/// The player's platform profile, kept in PlayerPrefs. DrawPoints is the ticket balance and
	/// LastDrawCredit the last draw's credit, both stored encrypted as their writers left them.
	/// </summary>
	public static class PlayerProfile
	{
		public static CHARACTER currentCharacter
		{
			get
			{
				return (CHARACTER)PlayerPrefs.GetInt("BigTimeCurrentCharacter", (int)CHARACTER.Frendal);
			}
			set
			{
				PlayerPrefs.SetInt("BigTimeCurrentCharacter", (int)value);
			}
		}

		public static string DrawPoints
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeDrawPoints", string.Empty);
			}
			set
			{
				PlayerPrefs.SetString("BigTimeDrawPoints", value);
			}
		}

		public static string LastDrawCredit
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeLastDrawCredit", string.Empty);
			}
			set
			{
				PlayerPrefs.SetString("BigTimeLastDrawCredit", value);
			}
		}
	}
}
