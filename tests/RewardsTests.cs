/*
 * Drives the reward flow through the scene host and the backend server. It covers three things:
 * recording received reward IDs, crediting the app bonus after a video ad, and Kiip moments shown
 * after a draw. The ticket balance and the saved ID list are stored encrypted, so the assertions
 * decrypt them with the K and A key pair. Server.ForceNext makes a chosen request fail, so the
 * failure paths can be tested.
 */
using System.Linq;
using BackendStandIn;
using TALNETRO;
using UnityEngine;
using Xunit;

public class RewardsTests : GameTest
{
	/// <summary>
	/// Key pair for the values these tests read back: the saved ID list and the ticket balance.
	/// </summary>
	const string K = "<ENCRYPTION_KEY>", A = "<APP_KEY>";

	static long Tickets()
	{
		// The balance is held encrypted in PlayerProfile.DrawPoints, so it is read through
		// DecryptLong.
		return Encryption.DecryptLong(K, A, PlayerProfile.DrawPoints);
	}

	[Fact]
	public void ReceivedRewardIdsAreSavedEncryptedAndComeBackAtStartUp()
	{
		Load();
		var m = PlatformOfferRewardsManager.Instance;
		// Only the first "3" and "18" are recorded. A repeated 3, the ID 5 and an empty ID are all
		// refused.
		Assert.True(m.updateReceivedTickets("3"));
		Assert.False(m.updateReceivedTickets("3"));
		Assert.False(m.updateReceivedTickets("5"));
		Assert.False(m.updateReceivedTickets(""));
		Assert.True(m.updateReceivedTickets("18"));
		string saved = PlayerPrefs.GetString("BT_RGTickets");
		// The stored value is not plain text. Decrypted, it holds the recorded IDs in insertion
		// order, joined by commas.
		Assert.NotEqual("3,18", saved);
		Assert.Equal("3,18", Encryption.Decrypt(K, A, saved));

		// After the reset only the saved string is put back, so the list checked next must come
		// from parsing it at load.
		Host.Reset();
		PlayerPrefs.SetString("BT_RGTickets", saved);
		Load();
		m = PlatformOfferRewardsManager.Instance;
		Assert.Equal(new[] { 3, 18 }, m.getReceivedTicketList());
		// An ID is available until it is recorded. An empty ID is never available.
		Assert.False(m.IsRewardAvailable("3"));
		Assert.True(m.IsRewardAvailable("7"));
		Assert.False(m.IsRewardAvailable(""));
		NoScriptErrors();
	}

	[Fact]
	public void BonusIsOfferedOnlyOnlineAndUntilId18IsRecorded()
	{
		var m = PlatformOfferRewardsManager.Instance;
		Assert.Equal(ExclusiveConstants.APP_BONUS_CREDIT, m.GetReward());
		Assert.Equal("user_bonus_sp17", m.GetBonusEventID());
		Assert.Equal("sp17", m.GetBonusEventCode());

		// The network is made unreachable and the connection check is forced to answer 412. After
		// two frames the bonus is withdrawn: the reward reads -1 and both event strings are empty.
		Host.Reachability = NetworkReachability.NotReachable;
		Server.ForceNext(BackendServer.CheckConnectionPath, 412, 13);
		NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(null, 1);
		Host.Frame(2);
		Assert.Equal(-1, m.GetReward());
		Assert.Equal("", m.GetBonusEventID() + m.GetBonusEventCode());

		// Reconnecting does not bring the bonus back, even after AddRewardToUserData.
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		m.AddRewardToUserData();
		Assert.Equal(-1, m.GetReward());
		Assert.Equal("", m.GetBonusEventID() + m.GetBonusEventCode());
	}

	[Fact]
	public void WatchedVideoCreditsTheAppBonusOnce()
	{
		Load();
		// Two ads are watched, yet the server receives one credit with count 1, so the bonus is
		// paid only once.
		for (int i = 0; i < 2; i++)
		{
			S.Mini.ShowInGameVideoAd();
			Host.RunSeconds(2f);
		}

		var credit = Assert.Single(Server.BonusCredits);
		Assert.Equal(("Bonus", "user_bonus_sp17", 1, "sp17"), (credit.GameName, credit.EventId, credit.Count, credit.Code));
		Assert.Equal(ExclusiveConstants.APP_BONUS_CREDIT, Tickets());
		// The counter shows the same amount as the balance, formatted with thousands separators.
		Assert.Equal(Conversion.AddCommas(ExclusiveConstants.APP_BONUS_CREDIT), ForegroundManager.Instance.stripPanel.ticketCounter.textField.text);
		// ID 18 marks the app bonus as received.
		Assert.Contains(18, PlatformOfferRewardsManager.Instance.getReceivedTicketList());
		var e = Assert.Single(UnityEngine.Analytics.Analytics.Events);
		Assert.Equal("Ads Completed Per User", e.name);
		Assert.Equal(ExclusiveConstants.MINIGAME_NAME, e.data["Game Name"]);

		// Awarding the bonus again leaves the balance unchanged.
		PlatformOfferRewardsManager.Instance.AwardAddedAppBonusCredit();
		Assert.Equal(ExclusiveConstants.APP_BONUS_CREDIT, Tickets());
		NoScriptErrors();
	}

	[Fact]
	public void RefusedBonusCreditIsOnlyLogged()
	{
		Load();
		// When the server refuses the bonus, the failure is only logged. No tickets are added, 18
		// is not recorded and no popup opens.
		Server.ForceNext(BackendServer.AddAppBonusCreditPath, 412, 13);
		S.Mini.ShowInGameVideoAd();
		Host.RunSeconds(2f);

		Assert.Contains(Host.Logs, l => l.Contains("OnAddedAppBonusCreditFailed"));
		Assert.Equal(0, Tickets());
		Assert.DoesNotContain(18, PlatformOfferRewardsManager.Instance.getReceivedTicketList());
		Assert.False(ForegroundManager.Instance.popup.gameObject.activeSelf);
		NoScriptErrors();
	}

	/// <summary>
	/// Recreates the state a draw leaves behind, using its own key pair: the encrypted last draw
	/// credit, the drawing flag, the draw message and the winner prize key. It then builds an offer
	/// object with an animation child and attaches that child's glow animator.
	/// </summary>
	AnimationEvent Offer(long lastDrawCredit)
	{
		PlayerProfile.LastDrawCredit = Encryption.Encrypt("DRAW_CREDIT_KEY_PLACEHOLDER", "DRAW_CREDIT_SALT_PLACEHOLDER", lastDrawCredit);
		Constants.IS_DRAWING = true;
		ForegroundManager.Instance.stripPanel.ShowDrawMessage();
		PlayerPrefs.SetString("BigTimeWinnerPrize", "car");
		PanelManager.Instance.OpenPanel(PANEL.NONE);
		var offer = GameScene.Make("KiipOffer", S.Root.transform);
		var ae = GameScene.Make("Animation", offer.transform).AddComponent<AnimationEvent>();
		ae.glowExplosion = ae.gameObject.AddComponent<Animator>();
		return ae;
	}

	/// <summary>
	/// Expected end of every offer: the animation object is detached, the drawing flag is off, the
	/// message is hidden, the prize key is deleted, the game selection panel is open and the loader
	/// is hidden.
	/// </summary>
	void AssertOfferEnded(AnimationEvent ae)
	{
		Assert.True(ae.transform.parent == null);
		Assert.False(Constants.IS_DRAWING);
		Assert.False(ForegroundManager.Instance.stripPanel.drawMessage.activeSelf);
		Assert.False(PlayerPrefs.HasKey("BigTimeWinnerPrize"));
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		Assert.False(ForegroundManager.Instance.loader.activeSelf);
	}

	[Fact]
	public void KiipRewardIsCreditedWhenItsPopupIsCollected()
	{
		Load();
		var ae = Offer(7500);
		Assert.True(ForegroundManager.Instance.stripPanel.drawMessage.activeSelf);
		ae.ShowGlow();
		Assert.Equal("Glow_ExplosionShort", ae.glowExplosion.PlayedState);

		// The last draw credit of 7500 selects the ticket_5K moment, and that moment rewards 2500.
		Kiip.RewardNextMoment(2500);
		ae.SwitchScene();
		Assert.True(ForegroundManager.Instance.loader.activeSelf);
		Assert.Equal("ticket_5K", Kiip.LastMomentId);
		var popup = ForegroundManager.Instance.popup;
		Assert.Equal(POPUP.TICKET_EARNED, popup.type);
		Assert.Equal("You earned 2,500 tickets!", popup.message.text);
		// The reward is not credited until the popup is collected.
		Assert.Equal(0, Tickets());

		// Clicking the first button adds 2500, which the counter shows as "2,500".
		Host.Click(popup.buttons[0]);
		Assert.Equal(2500, Tickets());
		Assert.Contains("AddCredit Rewards rewards 2500", Host.Logs);
		Assert.Equal("2,500", ForegroundManager.Instance.stripPanel.ticketCounter.textField.text);
		AssertOfferEnded(ae);
		NoScriptErrors();
	}

	[Fact]
	public void KiipMomentIsBucketedByLastDrawCreditAndEndsWithoutReward()
	{
		Load();
		// Credits map to moments by lower bound. 0 gives ticket_0, and 1 to 999 give ticket_1. The
		// other buckets start at 1000, 5000, 10000, 20000, 50000 and 100000. For example, 4999
		// stays in ticket_1K and 99999 in ticket_50K.
		var buckets = new[] { (0L, "ticket_0"), (1, "ticket_1"), (999, "ticket_1"), (1000, "ticket_1K"), (4999, "ticket_1K"), (5000, "ticket_5K"),
			(10000, "ticket_10K"), (20000, "ticket_20K"), (50000, "ticket_50K"), (99999, "ticket_50K"), (100000, "ticket_100K") };
		foreach (var (credit, moment) in buckets)
		{
			var ae = Offer(credit);
			ae.SwitchScene();
			Assert.Equal(moment, Kiip.LastMomentId);
			AssertOfferEnded(ae);
		}

		// A failed moment and a failed session both end the offer without a reward. The session
		// failure does this without SwitchScene.
		var failed = Offer(0);
		Kiip.FailNextMoment("no network");
		failed.SwitchScene();
		AssertOfferEnded(failed);
		var session = Offer(0);
		Kiip.FailSession("no session");
		AssertOfferEnded(session);
		Assert.Equal(0, Tickets());
		Assert.False(ForegroundManager.Instance.popup.gameObject.activeSelf);
		NoScriptErrors();
	}

	[Fact]
	public void EncryptionRoundTripsWhatTheProgramEncrypts()
	{
		string enc = Encryption.Encrypt(K, A, "3,18 \u2713");
		Assert.Equal("3,18 \u2713", Encryption.Decrypt(K, A, enc));
		Assert.Equal(-42, Encryption.DecryptInt(K, A, Encryption.Encrypt(K, A, -42)));
		Assert.Equal(long.MaxValue, Encryption.DecryptLong(K, A, Encryption.Encrypt(K, A, long.MaxValue)));
		Assert.Equal("", Encryption.Decrypt(K, A, Encryption.Encrypt(K, A, "")));
		// Null, empty, non-base64, too-short and truncated ciphertexts all decrypt to 0 instead of
		// throwing.
		foreach (string bad in new[] { null, "", "not base64!", "AAAA", enc.Substring(0, 30) + "==" })
			Assert.Equal(0, Encryption.DecryptInt(K, A, bad));

		var i = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		var f = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
		// A new variable starts with an empty string and reads as 0.
		Assert.Equal((0, 0f, ""), (i.GetDecryptedInt, f.GetDecryptedFloat, i.EncryptedVariable));
		i.EncryptedVariable = "" + (i.GetDecryptedInt + 7);
		f.EncryptedVariable = "200.75";
		// The stored text "200.75" reads as 200.75 as a float and as 200 as an int, so the int
		// read truncates rather than rounds.
		Assert.Equal((7, 200.75f, 200), (i.GetDecryptedInt, f.GetDecryptedFloat, f.GetDecryptedInt));
	}
}
