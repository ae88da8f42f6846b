/*
 * Shows a count with commas in a Text, widens its RectTransform to fit the characters, and can
 * blank out a zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(Text))]
	public class AutoUpdateTextField : MonoBehaviour
	{
		private long _count;              //FIELD . CASH TICKET COUNTER
		public Text textField;

		public RectTransform rectTransform;
		private const float CHAR_START_SIZE = 140;
		private const float CHAR_SIZE = 50;

		void Awake()
		{
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}

			if (textField == null)
			{
				textField = GetComponent<Text>();
			}
		}

		public void UpdateAverageTicket(long newCount, bool isShow = true)
		{
			_count = newCount;
			string newData = Conversion.AddCommas(_count);
			// Width grows by 50 for each character after the first: "1,234" has 5 characters, so 4
			// × 50 + 140 = 340.
			var textWidth = ((newData.Length - 1) * CHAR_SIZE) + CHAR_START_SIZE;
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textWidth);
			textField.text = newData;

			// A zero still gets the width for "0" before its text is emptied.
			if(!isShow && _count == 0)
			{
				textField.text = string.Empty;
			}
		}
	}
}
