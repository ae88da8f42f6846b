/*
 * Plays a one-shot level-complete popup. The object is hidden in Awake, and each Show replays a
 * tween that grows it, fades it while raising it, and then hides it again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelComplete : Singleton<LevelComplete>
{
    [SerializeField]
    private Image sprite;

    private Vector3 startPos;

    protected override void Awake()
    {
        base.Awake();
        // The rest position is captured before the object is deactivated, so Show can return to
        // it.
        startPos = transform.localPosition;
        
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Scale, alpha and position are reset because the previous run ended shrunk, transparent
        // and raised.
        transform.localPosition = startPos;
        transform.localScale = Vector3.one * 0.3f;
        sprite.color = new Color(1, 1, 1, 1);

        var seq = DOTween.Sequence();
        // Timeline: scale goes from 0.3 to 0.5 over 0 to 0.5 s, a pause runs to 0.75 s, the alpha
        // fades over 0.75 to 1.5 s, and the move to Y = 100 runs 0.75 to 1.75 s, so hiding happens
        // at 1.75 s.
        seq.Append(transform.DOScale(Vector3.one * 0.5f, 0.5f).SetEase(Ease.Linear));
        seq.AppendInterval(0.25f);
        seq.Append(DOTween.ToAlpha(() => sprite.color, c => sprite.color = c, 0, 0.75f).SetEase(Ease.InCirc));
        seq.Insert(0.75f, transform.DOLocalMoveY(100,1).SetEase(Ease.InQuad));
        seq.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
