/*
 * Exposes the mini-game's scene-set switches through one getter method each, and holds a progress
 * string that other code writes and reads back unchanged.
 */
using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// The mini-game's platform settings, set in the scene, and the progress the server keeps for it.
	/// </summary>
	public class MiniGameProperties : Singleton<MiniGameProperties>
	{
		/// <summary>
		/// Unity fills these from the scene; any switch left unset there stays false, so its
		/// matching getter reports false.
		/// </summary>
		[SerializeField] private bool _hidePlatformVisually;
		[SerializeField] private bool _platformTutorialDisabled;
		[SerializeField] private bool _colourCustomUI;
		[SerializeField] private bool _deemphasizedUI;
		[SerializeField] private bool _keepGameCameraBackground;

		/// <summary>
		/// Starts empty rather than null, so a read before any set gives an empty string.
		/// </summary>
		private string _achievementData = string.Empty;

		public string AchievementData
		{
			get
			{
				return _achievementData;
			}
			set
			{
				_achievementData = value;
			}
		}

		public bool HidePlatformVisually()
		{
			return _hidePlatformVisually;
		}

		public bool PlatformTutorialDisabled()
		{
			return _platformTutorialDisabled;
		}

		public bool ColourCustomUI()
		{
			return _colourCustomUI;
		}

		public bool DeemphasizedUI()
		{
			return _deemphasizedUI;
		}

		public bool KeepGameCameraBackground()
		{
			return _keepGameCameraBackground;
		}
	}
}
