/*
 * At start, plays a tween sequence on this RectTransform: a local move to (1,1,1) over 5 s, then a
 * scale to zero over 5 s, repeated five times.
 */
using UnityEngine;

using DG.Tweening;

public class TestDOTween : MonoBehaviour
{
    RectTransform rectTransform;

    void Start()
    {
        Setseq();

    }

    void Update()
    {

    }

    /// <summary>
    /// DOTween.SequenceとDOTween.Joinを使った
    /// 移動とScaleの変化</summary>
    void Setseq()
    {
        var seq = DOTween.Sequence();
        rectTransform = GetComponent<RectTransform>();
        seq.Append(rectTransform.DOLocalMove(Vector3.one, 5));
        seq.Append(rectTransform.DOScale(Vector3.zero, 5));

        seq.SetLoops(5);
    }
}
