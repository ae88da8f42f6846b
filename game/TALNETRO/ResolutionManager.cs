using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Compares the device screen with the 1080x1920 portrait reference the UI was made for.
	/// ResolutionSet turns true at Start, for the panels that wait for the check.
	/// </summary>
	public class ResolutionManager : Singleton<ResolutionManager>
	{
		private readonly Vector2 _referenceResolution = new Vector2(1080, 1920);

		public bool ResolutionSet { get; private set; }

		public Vector2 ReferenceResolution
		{
			get
			{
				return _referenceResolution;
			}
		}

		void Start()
		{
			ResolutionSet = true;
		}

		private float ScreenRatio
		{
			get
			{
				return (float)Screen.height / Screen.width;
			}
		}

		/// <summary>
		/// Taller than the reference for its width, e.g. 1080x2340.
		/// </summary>
		public bool LongerThanReference()
		{
			return ScreenRatio > _referenceResolution.y / _referenceResolution.x;
		}

		/// <summary>
		/// A screen longer than the reference shows the UI between black bars above and below.
		/// </summary>
		public bool AppNeedsVerticalBars()
		{
			return LongerThanReference();
		}

		/// <summary>
		/// 0 (match width) when the screen is as tall as the reference ratio or taller, 1 (match
		/// height) on wider screens, so the reference area always fits.
		/// </summary>
		public float GetWidthToHeightMatch(float referenceRatio)
		{
			return ScreenRatio >= referenceRatio ? 0f : 1f;
		}

		/// <summary>
		/// Half the canvas height beyond the reference ratio at the canvas width: 1080x2340 against
		/// 1080x1920 gives 210.
		/// </summary>
		public float GetBorderHeightForDevice(RectTransform canvasRect, Vector2 referenceResolution)
		{
			float referenceHeight = canvasRect.sizeDelta.x * referenceResolution.y / referenceResolution.x;
			return Mathf.Max(0f, (canvasRect.sizeDelta.y - referenceHeight) / 2f);
		}

		/// <summary>
		/// An Android device with a phone's long screen (at least 3:2); tablets are squarer.
		/// </summary>
		public bool IsAndroidPhone()
		{
			return Application.platform == RuntimePlatform.Android && ScreenRatio >= 1.5f;
		}
	}
}
