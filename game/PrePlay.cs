/*
 * Shows a pre-level banner that announces the level's target and its limit, then hands control
 * back to play. Set fills in the description, the limit text and the target icons. Show activates
 * the object and restarts the animation coroutine, stopping any earlier run first. The coroutine
 * slides the banner, cloud and description in, holds them for up to three seconds, slides them
 * out, deactivates the object and sets the game state to Playing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class PrePlay : Singleton<PrePlay>
{
	public SpriteAtlas atlas;
	[SerializeField]
	Image[] icons;
	[SerializeField]
	CanvasGroup canvasGroup;
	[SerializeField]
	TextMeshProUGUI description;
	[SerializeField]
	TextMeshProUGUI limit;
	[SerializeField]
	string[] targetDescriptions;

	[SerializeField]
	Transform cloud;
	[SerializeField]
	Transform banner;
	[SerializeField]
	Camera gameCamera;

	Coroutine showing;

	public void Show()
	{
		gameObject.SetActive(true);
		if (showing != null)
			StopCoroutine(showing);
		showing = StartCoroutine(ShowRoutine());
	}
	IEnumerator ShowRoutine()
	{
		Vector3 worldPos = Vector3.zero;
		if (gameCamera != null)
		{
			// A viewport y of 1.2 lies above the top of the screen, so the banner starts
			// off-screen; only its y is changed.
			worldPos = gameCamera.ViewportToWorldPoint(new Vector3(.5f, 1.2f, 10f));
			banner.position = new Vector3(banner.position.x, worldPos.y, banner.position.z);
		}
		float startY = banner.localPosition.y;
		cloud.localPosition = new Vector3(-1200f, 0f, 0f);
		description.transform.localPosition = new Vector3(1200f, 0f, 0f);

		// The banner waits while the challenge panel is up, but after one frame it stops waiting
		// if the tutorial bar is hidden and the tutorial is unfinished.
		while (TALNETRO.PlatformPanelManager.Instance.isShowChallenge)
		{
			yield return null;
			if (!TALNETRO.PlatformPanelManager.Instance.isShowTutBar && !(Singleton<JuicyManager>.Instance.talnetroManager.TutorialComplete))
				break;

		}
		banner.DOLocalMoveY(0, 1f).SetEase(Ease.OutQuad);
		description.transform.DOLocalMoveX(270f, 1.2f).SetEase(Ease.OutQuad);
		cloud.DOLocalMoveX(-270f, 1.2f).SetEase(Ease.OutQuad);
		AudioManager.Play("SFX/BannerIn", SoundType.SFX, 1f, pitch: 2f, echo: 2f, lowpass: 1f);

		float waitTime = 0f;


		while (waitTime < 3f)
		{
			// Clicks in the first second are ignored, so a click can only cut the hold short after
			// that.
			if ((Input.GetMouseButtonUp(0) && waitTime >= 1f))
				break;
			waitTime += Time.deltaTime;
			yield return null;
		}
		AudioManager.Play("SFX/BannerOut", SoundType.SFX, 1f, pitch: 2f, echo: 2f, lowpass: 1f);
		banner.DOLocalMoveY(startY, .5f).SetEase(Ease.InCirc);
		description.transform.DOLocalMoveX(1200f, .5f).SetEase(Ease.InQuad);
		cloud.DOLocalMoveX(-1200f, .5f).SetEase(Ease.InQuad);
		// Waits for the 0.5 second exit tweens to finish before hiding the object.
		yield return new WaitForSeconds(.5f);
		gameObject.SetActive(false);
		Singleton<LevelManager>.Instance.gameStatus = GameState.Playing;
	}

	public void Set(Target type, List<string> sprites)
	{

		if (type == Target.STARS)
		{
			int rStar = Singleton<LevelManager>.Instance.starsTargetCount;
			if (rStar == 1)
			{
				description.text = "Get 1 Star!";
			}
			else
			{
				// Entry 0 is a format string that takes the star count, so a count of 3 is put
				// into that text.
				description.text = string.Format(targetDescriptions[0], rStar);
			}
		}
		else
		{
			// Other targets use their enum value as the index into the array.
			description.text = targetDescriptions[((int)type)];
		}
		if (Singleton<LevelManager>.Instance.limitType == LIMIT.TIME)
		{
			limit.text = string.Format("In {0}", Singleton<LevelManager>.Instance.TimeLeftString());
		}
		else
		{
			limit.text = string.Format("In {0} moves", Singleton<LevelManager>.Instance.movesLeft);
		}
		for (int i = 0; i < icons.Length; i++)
		{
			icons[i].gameObject.SetActive(false);
		}

		// Each name is looked up in the atlas, so sprites must not hold more names than there are
		// icons.
		for (int i = 0; i < sprites.Count; i++)
		{
			icons[i].gameObject.SetActive(true);
			icons[i].sprite = atlas.GetSprite(sprites[i]);
		}
	}
}
