using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	/// <summary>
	/// Script to get full ticket screen amout content
	/// </summary>
	public class TotalScore : BoosterImageUpdate
	{
		//In-game score
		public Text scoreText;

		//All (rewards, bonus, boosters tickets)
		public Text totalTicket;

		//Calculated All (rewards, bonus, boosters tickets)
		private long _totalTicket;

		//Get the calculated result with boosters
		public long allTickets { get { return _totalTicket; } }
		/// <summary>
		/// Shows the round's score with a font size that shrinks as the text grows, then stores the
		/// booster-multiplied ticket total in allTickets.
		/// </summary>
		public void Init(long score, long inGameScoreTickets)
		{
			//what was the score for this game?
			scoreText.text = Conversion.AddCommas(score);

			//Let's update the score text
			int startValue = 110;
			if (scoreText.text.Length > 3)
			{
				//grab all the extra characters
				float sizeScale = 4.5f / scoreText.text.Length;
				// Size scales by 4.5 over the text length; with "12,345" (6 chars) it is ceil(110
				// * 0.75) = 83. Text of 3 chars or fewer keeps its current size.
				int updatedSize = Mathf.CeilToInt(startValue * sizeScale);
				scoreText.fontSize = updatedSize;
			}

			//Prepare for the booster
			UpdateBooster();

			//Let's calculate and update the tickets you've earned!
			_totalTicket = inGameScoreTickets * _boosterInfluence;			

			//Show the total tickets
			totalTicket.text = Conversion.AddCommas(_totalTicket);
		}
	}
}
