using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	//
	// This Shows the BG for the ad when loading on the screen
	//

	public class TalnetroAdForeground : MonoBehaviour
	{
		//The image used as the backdrop overlay
		[SerializeField]
		private Image backOverlay;

		//Is this ad currently loading on our screen
		private bool _isLoading;

		//Say if the ad was set to show a black backdrop
		private bool _oldBackDrop;

		//The starting point for turning off the backdrop
		private float _startAlpha = 0.8f;

		private void Awake()
		{
			if (backOverlay == null)
			{
				backOverlay = GetComponent<Image>();
			}
		}

		/// <summary>
		/// Finds the overlay if it was not assigned and starts hidden until Show is called.
		/// </summary>
		public void Init()
		{
			if (backOverlay == null)
			{
				backOverlay = GetComponent<Image>();
			}
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Puts a black overlay at 0.8 alpha over the screen.
		/// </summary>
		public void Show()
		{
			Color c = Color.black;
			c.a = _startAlpha;
			backOverlay.color = c;
			backOverlay.enabled = true;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// While loading, the overlay stays on only if _oldBackDrop is set; otherwise it is hidden
		/// and the whole object is switched off.
		/// </summary>
		public void Hide()
		{
			Color c = Color.black;
			c.a = _startAlpha;
			backOverlay.color = c;

			if (_isLoading)
			{
				//If Ad is still loading, then we want to turn it on and off
				if (_oldBackDrop)
				{
					backOverlay.enabled = true;
				}
				else
				{
					backOverlay.enabled = false;
				}
			}
			else
			{
				//Hide and turn off
				backOverlay.enabled = false;

				//Ad is done loading so we can turn off the foreground UI
				gameObject.SetActive(false);
			}
		}
	}
}
