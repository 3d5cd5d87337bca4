/*
 * Keeps on/off flags for music and sound effects and logs the key that would play instead of
 * playing audio. PlayBGM records its key before checking the flag, so the last requested track is
 * known even while music is off.
 */
using UnityEngine;

/// <summary>
/// BGM・SEの管理
/// フラグは 2:オン 1:オフ (保存は呼び出し側)(ここでは音は鳴らさず、鳴らす音をログに出す)
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    private const int ON = 2;

    private int bgmFlag = ON;
    private int seFlag = ON;

    // 現在のBGM(オンに戻したときに再開する)
    public string currentBGMKey = string.Empty;

    public void SetBGMFlag(int flag)
    {
        bgmFlag = flag;
        // Any value other than 2 counts as off, not only 1.
        if (bgmFlag != ON)
        {
            Debug.Log("BGM停止");
        }
    }

    public int GetBGMFlag()
    {
        return bgmFlag;
    }

    public void SetSEFlag(int flag)
    {
        seFlag = flag;
    }

    public int GetSEFlag()
    {
        return seFlag;
    }

    public void PlayBGM(string key)
    {
        currentBGMKey = key;
        // The key is stored above regardless of the flag; only the log depends on it.
        if (bgmFlag == ON)
        {
            Debug.Log("BGM再生: " + key);
        }
    }

    public void PlaySE(string key)
    {
        if (seFlag == ON)
        {
            Debug.Log("SE再生: " + key);
        }
    }
}
