/*
 * Holds references to battle texts and objects for other code to fill in. DebagLog writes a string
 * into one slot of the text array.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// デバッグ表示用のクラス
/// </summary>
public class LogDisplay : MonoBehaviour
{
    public Text[] text;//対戦の様子
    public GameObject Win, Lose, Draw;
    public Text Timer;//経過時間
    public Text RoundDelay;
    public Text WinMessage, WinCharacterName, SoloModeKOs;
    public Text[] AvoidableCount;//相撲パフォーマンス表示用
    public Text[] Type;
    public TextMeshProUGUI[] Name;
    public TextMeshProUGUI[] Prefecture;
    public Text[] Yell;
    public TextMeshProUGUI[] CharaName, Rank;
    

    /// <summary>
    /// デバッグ表示する関数
    /// </summary>
    /// <param name="str">表示したい文字</param>
    /// <param name="num">出力リストの番号</param>
    public void DebagLog(string str, int num)
    {
        // num must be a valid index into text.
        text[num].text = str;
    }
}
