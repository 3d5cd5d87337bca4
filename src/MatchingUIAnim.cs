/*
 * Slide-in for two UI panels. Start places HUMUI 1125 units left of centre and CPUUI 1125 units
 * right. A DOTween sequence then moves HUMUI to x 0 in 0.5 seconds, and CPUUI after it in another
 * 0.5 seconds.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class MatchingUIAnim : MonoBehaviour
{
    [SerializeField] private RectTransform HUMUI, CPUUI;

    private void Start()
    {
        InitPosition();
        Animation();
    }

    /// <summary>
    /// localPositionのセット
    /// </summary>
    private void InitPosition()
    {
        HUMUI.transform.localPosition = new Vector3(-1125.0f, 0.0f, 0.0f);
        CPUUI.transform.localPosition = new Vector3(1125.0f, 0.0f, 0.0f);
    }

    private void Animation()
    {
        float animeSpeed = 0.5f;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(HUMUI.DOLocalMoveX(0.0f, animeSpeed, false));
        sequence.Append(CPUUI.DOLocalMoveX(0.0f, animeSpeed, false));
    }
}
