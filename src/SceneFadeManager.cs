/*
 * Fades a full-screen image to opaque, loads the named scene, then fades back to transparent, all
 * within one coroutine started on this singleton.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// フェードしながらシーンを切り替える
/// </summary>
public class SceneFadeManager : SingletonMonoBehaviour<SceneFadeManager>
{
    // 画面全体を覆うフェード用の画像
    [SerializeField] private Image fadeImage;

    /// <summary>
    /// フェードアウト → シーン読み込み → フェードイン
    /// </summary>
    public void Load(string sceneName, float interval = 0.3f, bool flag = false)
    {
        StartCoroutine(LoadScene(sceneName, interval));
    }

    private IEnumerator LoadScene(string sceneName, float interval)
    {
        yield return StartCoroutine(Fade(0f, 1f, interval));
        SceneManager.LoadScene(sceneName);
        yield return StartCoroutine(Fade(1f, 0f, interval));
    }

    // デバッグ中は時間が止まっているので、実時間でフェードする
    private IEnumerator Fade(float from, float to, float interval)
    {
        float time = 0f;
        // Example: interval 0.3 with frames of 0.1 s sets alpha about 0.33, 0.67, then 1.0 when
        // fading out; Lerp clamps any overshoot, and an interval of 0 skips the loop and jumps
        // straight to the end value.
        while (time < interval)
        {
            time += Time.unscaledDeltaTime;
            SetAlpha(Mathf.Lerp(from, to, time / interval));
            yield return null;
        }
        SetAlpha(to);
    }

    private void SetAlpha(float alpha)
    {
        // Only alpha changes; the image keeps its colour.
        Color color = fadeImage.color;
        color.a = alpha;
        fadeImage.color = color;
    }
}
