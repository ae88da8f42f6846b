using UnityEngine;

namespace TALNETRO
{
	public class ScoreManager : Singleton<ScoreManager>
	{
		/// <summary>
		/// Adds the tickets to the encrypted balance in PlayerProfile.DrawPoints, with the keys
		/// PlatformOfferRewardsManager uses, and refreshes the strip's ticket counter.
		/// </summary>
		public void AddCredit(string gameName, string eventName, long count)
		{
			long balance = Encryption.DecryptLong("<ENCRYPTION_KEY>", "<APP_KEY>", PlayerProfile.DrawPoints);
			PlayerProfile.DrawPoints = Encryption.Encrypt("<ENCRYPTION_KEY>", "<APP_KEY>", balance + count);
			PlatformDebugConsole.Print("AddCredit " + gameName + " " + eventName + " " + count);
			ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
		}
	}
}
