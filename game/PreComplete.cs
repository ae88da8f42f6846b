/*
 * Plays a short level-end banner. The object starts hidden, and Show activates it and runs
 * ShowRoutine. ShowRoutine slides the banner down and the text in, picks the good-job or awesome
 * art by star count and plays the sounds. It then slides both out and hides the object about three
 * seconds after starting.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class PreComplete : Singleton<PreComplete>
{
    [SerializeField] private GameObject goodJob;
    [SerializeField] private GameObject awesome;
    [SerializeField] private Transform banner;
    [SerializeField] private Transform text;

    private Coroutine showing;

    protected override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
    }

    public void Show(int stars)
    {
        gameObject.SetActive(true);

        // Stopping a running routine lets a repeated Show restart from the reset positions, so a
        // pending hide from the earlier call cannot cut it short.
        if (showing != null)
            StopCoroutine(showing);

        showing = StartCoroutine(ShowRoutine(stars));
    }

    private IEnumerator ShowRoutine(int stars)
    {
        banner.localPosition = new Vector3(0, 1300, 0);
        text.localPosition = new Vector3(-1800, 0, 0);

        // Three or more stars show the awesome art and play the third win sound; fewer stars show
        // good job.
        goodJob.SetActive(stars < 3);
        awesome.SetActive(stars >= 3);

        banner.DOLocalMoveY(0, 1).SetEase(Ease.OutQuad);
        text.DOLocalMoveX(0, 1).SetDelay(0.5f).SetEase(Ease.OutQuad);

        AudioManager.Play("SFX/BannerIn");

        yield return new WaitForSeconds(1.0f);
        AudioManager.Play(stars < 3 ? "SFX/Star_win_02" : "SFX/Star_win_03");
        yield return new WaitForSeconds(1.0f);

        AudioManager.Play("SFX/BannerOut");

        banner.DOLocalMoveY(1300, 0.5f).SetEase(Ease.InCirc).SetDelay(0.2f);
        text.DOLocalMoveX(1800, 0.5f).SetEase(Ease.InQuad);

        // Waits out the 0.2 s delay plus the 0.5 s exit tween before hiding.
        yield return new WaitForSeconds(1.0f);
        gameObject.SetActive(false);

    }
}
