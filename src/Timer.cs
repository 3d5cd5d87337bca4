/*
 * Counts a 30-second limit down, clamped at zero, only between GameStart and Stop, and each frame
 * shows the seconds left, rounded up, in timeText; ResetTime refills it without starting it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトルの制限時間(30秒からのカウントダウン)
/// </summary>
public class Timer : MonoBehaviour
{
    private const float LIMIT_TIME = 30f;

    [SerializeField] private Text timeText;

    private float time = LIMIT_TIME;
    private bool isPlaying;

    void Update()
    {
        if (!isPlaying) return;

        time = Mathf.Max(0f, time - Time.deltaTime);
        timeText.text = GetTime().ToString();
    }

    public void ResetTime()
    {
        time = LIMIT_TIME;
        timeText.text = GetTime().ToString();
    }

    public void GameStart()
    {
        isPlaying = true;
    }

    public void Stop()
    {
        isPlaying = false;
    }

    public bool TimeOut()
    {
        return time <= 0f;
    }

    // 残り時間(秒、切り上げ)
    public int GetTime()
    {
        // For example 0.2 seconds left shows 1, so 0 is shown only once TimeOut is true.
        return Mathf.CeilToInt(time);
    }
}
