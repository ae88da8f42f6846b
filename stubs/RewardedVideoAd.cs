// Stand-in for a rewarded-video ad network: Show plays a video for Seconds of game time (nothing is
// shown) and then reports it watched to its caller.
using System;
using System.Collections;
using UnityEngine;

public static class RewardedVideoAd
{
	/// <summary>How long a video plays, in game seconds.</summary>
	public static float Seconds = 1f;

	/// <summary>Whether a video is playing now (for tests and the example).</summary>
	public static bool Playing { get; private set; }

	public static void Show(Action onWatched)
	{
		Playing = true;
		new GameObject("RewardedVideoAd").AddComponent<VideoPlayer>().Play(onWatched);
	}

	private class VideoPlayer : MonoBehaviour
	{
		public void Play(Action onWatched)
		{
			StartCoroutine(PlayRoutine(onWatched));
		}

		private IEnumerator PlayRoutine(Action onWatched)
		{
			yield return new WaitForSeconds(Seconds);
			Playing = false;
			Destroy(gameObject);
			onWatched();
		}

		// A video cut off (its object destroyed) is no longer playing either.
		private void OnDestroy()
		{
			Playing = false;
		}
	}
}
