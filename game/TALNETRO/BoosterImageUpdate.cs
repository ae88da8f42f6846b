/*
 * Drives a booster indicator from BoosterManager.Instance.ActiveBooster. UpdateBooster works out a
 * multiplier, swaps the icon sprite and switches between the inactive and active objects. It can
 * also drive a particle system, a timer animator and a timer text, each passed in by the caller.
 * There are two layouts: without influenceText the idle icon is a single sprite, and with it the
 * idle icon follows the current character and the multiplier is written as text. The protected
 * members are reachable only from subclasses, and _isStartCountDown is set here but never read
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO {
	public class BoosterImageUpdate : MonoBehaviour {

		public Text influenceText;
		public GameObject inactiveBooster;
		public GameObject activeBooster;

		public Image boosterImage;
		public Sprite boosterFrendal;
		public Sprite boosterFlora;
		public Sprite boosterBoady;
		public Sprite boosterGeorge;
		public Sprite boosterAyce;
		public Sprite boosterSuper;
		public Sprite boosterMega;
		public Sprite boosterEpic;

		protected bool _isStartCountDown;

		private Booster _booster;

		/// <summary>
		/// Multiplier being shown; 1 means no booster and selects the inactive look in every branch
		/// of UpdateBooster.
		/// </summary>
		protected int _boosterInfluence = 1;

		public void HideBooster() {
			boosterImage.gameObject.SetActive(false);
		}

		protected void UpdateBooster(ParticleSystem particle = null, Animator boosterTimeAnimator = null, Text boosterTime = null) {
			// Reset on each call so a booster that has ended falls back to 1. An active booster
			// whose Influence is itself 1 is also drawn as inactive, because only this value is
			// tested below.
			_boosterInfluence = 1;
			_booster = null;
			_booster = BoosterManager.Instance.ActiveBooster;
			if (_booster != null) {
				if (_booster.Type != BoosterType.NULL) {
					_boosterInfluence = _booster.Influence;
				}
			}

			// Without an influence label the idle icon is boosterFrendal whatever the character;
			// with a label, the idle icon follows PlayerProfile.currentCharacter and the
			// multiplier is printed.
			if (influenceText == null) {
				if (_boosterInfluence == 1) // inactive booster image
				{
					_isStartCountDown = false;
					if (boosterTimeAnimator != null) {
						boosterTimeAnimator.Play ("Closed");
					}
					if (particle != null) {
						particle.Stop ();
						particle.Clear ();
						particle.gameObject.SetActive (false);
					}
					if (boosterTime != null) {
						boosterTime.text = "0:00";
					}
					// An unassigned idle sprite hides the icon instead of showing an empty Image.
					if (boosterFrendal == null) {
						boosterImage.gameObject.SetActive (false);
					} else {
						boosterImage.gameObject.SetActive (true);
						boosterImage.sprite = boosterFrendal;
						boosterImage.SetNativeSize ();
					}
					if (inactiveBooster != null) {
						inactiveBooster.SetActive (true);
						if (activeBooster != null) {
							activeBooster.SetActive (false);
						}
					}
				} else // active booster image
				{

					if (inactiveBooster != null) {
						inactiveBooster.SetActive (false);
						if (activeBooster != null) {
							activeBooster.SetActive (true);
						}
					}

					boosterImage.gameObject.SetActive (true);

					Color boosterParticleColour = Color.white;

					// Only these three types change the sprite; any other type keeps the previous
					// sprite and leaves the particle colour white. _booster is non-null here
					// because the influence can differ from 1 only after it was read from
					// _booster.
					switch (_booster.Type) {
					case BoosterType.SUPER:
						boosterImage.sprite = boosterSuper;
						boosterParticleColour = Color.green;
						break;

					case BoosterType.MEGA:
						boosterImage.sprite = boosterMega;
						boosterParticleColour = new Color (0.0f, 0.29411766f, 1.0f);
						break;

					case BoosterType.EPIC:
						boosterImage.sprite = boosterEpic;
						boosterParticleColour = Color.red;
						break;
					}

					if (particle != null) {
						// Particles start only in the game scene, checked through the manager that
						// matches the platform mode, and only while the strip panel is hidden. The
						// start colour is set even when they are not started.
						if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME)
							|| (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME)) {
							if( !ForegroundManager.Instance.stripPanel.gameObject.activeInHierarchy ) {
								particle.gameObject.SetActive (true);
								particle.Play (true);
							}
						}
						var main = particle.main;
						main.startColor = boosterParticleColour;
					}
					if (boosterTimeAnimator != null) {
						boosterTimeAnimator.Play ("Open");
					}
					boosterImage.SetNativeSize ();
					_isStartCountDown = true;
				}
			}else{
				if (_boosterInfluence == 1) // inactive booster image
				{
					_isStartCountDown = false;

					if (boosterTimeAnimator != null) {
						boosterTimeAnimator.Play ("Closed");
					}

					if (particle != null) {
						particle.Stop();
						particle.Clear();
						particle.gameObject.SetActive(false);
					}

					if (boosterTime != null) {
						boosterTime.text = "0:00";
					}

					// Characters not listed keep whatever sprite was set last. This branch never
					// reactivates boosterImage, so an earlier HideBooster stays in effect.
					switch (PlayerProfile.currentCharacter) {
					case CHARACTER.Frendal:
						boosterImage.sprite = boosterFrendal;
						break;
					case CHARACTER.Flora:
						boosterImage.sprite = boosterFlora;
						break;
					case CHARACTER.Boady:
						boosterImage.sprite = boosterBoady;
						break;
					case CHARACTER.George:
						boosterImage.sprite = boosterGeorge;
						break;
					case CHARACTER.Ayce:
						boosterImage.sprite = boosterAyce;
						break;
					}

					boosterImage.SetNativeSize();

					if (inactiveBooster != null) {
						inactiveBooster.SetActive(true);
						if (activeBooster != null) {
							activeBooster.SetActive(false);
						}
					}
				} else // active booster image
				{

					if (inactiveBooster != null) {
						inactiveBooster.SetActive(false);
						if (activeBooster != null) {
							activeBooster.SetActive(true);
						}
					}

					Color boosterParticleColour = Color.white;

					switch (_booster.Type) {
					case BoosterType.SUPER:
						boosterImage.sprite = boosterSuper;
						boosterParticleColour = Color.green;
						break;

					case BoosterType.MEGA:
						boosterImage.sprite = boosterMega;
						// Plain blue here, unlike the tinted blue used in the layout without a
						// label.
						boosterParticleColour = Color.blue;
						break;

					case BoosterType.EPIC:
						boosterImage.sprite = boosterEpic;
						boosterParticleColour = Color.red;
						break;
					}

					if (particle != null) {
						if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME)
							|| (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME)) {
							if( !ForegroundManager.Instance.stripPanel.gameObject.activeInHierarchy ) {
								particle.gameObject.SetActive(true);
								particle.Play(true);
							}
						}
						var main = particle.main;
						main.startColor = boosterParticleColour;
					}
					boosterImage.SetNativeSize ();
					if (boosterTimeAnimator != null) {
						boosterTimeAnimator.Play ("Open");
					}
					_isStartCountDown = true;
				}

				// Formats the multiplier: influence 3 gives "3x", and no booster gives "1x".
				influenceText.text = _boosterInfluence.ToString () + "x";
			}
		}
	}
}
