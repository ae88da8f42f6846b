// Stand-in for the Kiip rewards SDK: the events a reward offer listens to, saveMoment and
// showPoptart. Nothing is shown and nothing is asked of a server. A saved moment finishes with no
// reward, unless a test's own call (RewardNextMoment) makes the next one deliver content; the
// poptart then hands that content over and is dismissed.
using System;

public static class Kiip
{
	public class Content
	{
		public int quantity;

		public override string ToString()
		{
			return "Content(quantity=" + quantity + ")";
		}
	}

	public static event Action<string> sessionFailedToStartEvent;
	public static event Action sessionStartedEvent;
	public static event Action<string> onSaveMomentFailedEvent;
	public static event Action<bool> onSaveMomentFinishedEvent;
	public static event Action<Content> onContentEvent;
	public static event Action onShowNotificationEvent;
	public static event Action onClickNotificationEvent;
	public static event Action onDismissNotificationEvent;
	public static event Action onShowModalEvent;
	public static event Action onDismissModalEvent;
	public static event Action onShowPoptartEvent;
	public static event Action onDismissPoptartEvent;
	public static event Action onVideoShowEvent;
	public static event Action onVideoDismissEvent;

	/// <summary>The id of the last moment saved (for tests).</summary>
	public static string LastMomentId { get; private set; }

	private static Content _nextReward;
	private static string _nextFailure;
	private static Content _poptart;

	/// <summary>Test call: the next saved moment comes with a reward of this quantity.</summary>
	public static void RewardNextMoment(int quantity)
	{
		_nextReward = new Content { quantity = quantity };
	}

	/// <summary>Test call: the next saveMoment fails with this error.</summary>
	public static void FailNextMoment(string error)
	{
		_nextFailure = error;
	}

	/// <summary>Test call: the session fails to start now.</summary>
	public static void FailSession(string error)
	{
		if (sessionFailedToStartEvent != null) sessionFailedToStartEvent(error);
	}

	/// <summary>Test call: forgets the moment, poptart, reward or failure still waiting.</summary>
	public static void Reset()
	{
		LastMomentId = null;
		_nextReward = null;
		_nextFailure = null;
		_poptart = null;
	}

	public static void saveMoment(string momentId)
	{
		LastMomentId = momentId;
		if (_nextFailure != null)
		{
			string error = _nextFailure;
			_nextFailure = null;
			if (onSaveMomentFailedEvent != null) onSaveMomentFailedEvent(error);
			return;
		}

		_poptart = _nextReward;
		_nextReward = null;
		if (onSaveMomentFinishedEvent != null) onSaveMomentFinishedEvent(_poptart != null);
	}

	/// <summary>Shows the saved moment's poptart: its content is handed over, then it is dismissed.</summary>
	public static void showPoptart()
	{
		Content content = _poptart;
		_poptart = null;
		if (content == null) return;
		if (onShowPoptartEvent != null) onShowPoptartEvent();
		if (onContentEvent != null) onContentEvent(content);
		if (onDismissPoptartEvent != null) onDismissPoptartEvent();
	}
}
