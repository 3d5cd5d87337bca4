/*
 * Slides a UI element in to local X 0, holds it, then slides it out to secondEndPosX, using
 * DOTween. Awake records the starting world position and starts the slide. OnEnable puts the
 * element back at that position and starts the slide again, so re-enabling the object replays it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class RoundAnimation : MonoBehaviour
{
    /// <summary>
    /// Static, so both timings are shared by every RoundAnimation instance; changing one affects
    /// them all.
    /// </summary>
    public static float AnimTime = 0.2f;
    public static float waitTime = 1.2f;
    private RectTransform rectTransform;
    private Sequence seq;
    private Vector3 initPostion;
    [SerializeField]private float secondEndPosX ;

    private void Awake()
    {
     rectTransform = this.GetComponent<RectTransform>();
     initPostion = this.transform.position;
     StartCoroutine(Setseq());
    }

    void OnEnable()
    {
        ResetTransform();

        StartCoroutine(Setseq());        
    }

    private void ResetTransform()
    {
       this.transform.position = initPostion;
    }

    private IEnumerator Setseq()
    {
     Sequence seq = DOTween.Sequence();
     rectTransform = this.GetComponent<RectTransform>();
     seq.Append(rectTransform.DOLocalMoveX(0, AnimTime));
     // The wait counts from the start of the entrance tween. With the defaults, the element
     // arrives at 0.2 s, holds about 1.0 s, and leaves from 1.2 s to 1.4 s.
     yield return new WaitForSeconds(waitTime) ;

     // 動き出したシーケンスには積めないので、出ていく動きは単独で再生する
     rectTransform.DOLocalMoveX(secondEndPosX, AnimTime);
    }
}
