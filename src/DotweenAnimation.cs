/*
 * Intro animation for two UI rects. Start first tips Rainbow and Mountains 90 degrees about X so
 * they stand edge-on. A DOTween sequence then turns Rainbow back to zero over one second, and
 * Mountains after it over another second.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// DoTweenアニメーション
/// </summary>
public class DotweenAnimation : MonoBehaviour
{
    [SerializeField] private RectTransform Rainbow,Mountains;
    
    void Start()
    {
        SetTransForm();
        Animation();
    }

    void Update()
    {
    }

    private void Animation()
    {
        float animeSpeed = 1.0f;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(Rainbow.DORotate(new Vector3(0.0f, 0.0f, 0.0f), animeSpeed));
        sequence.Append(Mountains.DORotate(new Vector3(0.0f, 0.0f, 0.0f), animeSpeed));
    }

    private void SetTransForm()
    {
        Rainbow.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
        Mountains.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
    }
}
