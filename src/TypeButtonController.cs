/*
 * Opens and closes the typeButtons object, playing the OK sound before each change.
 */
using UnityEngine;

public class TypeButtonController : MonoBehaviour
{

    [SerializeField] private GameObject typeButtons;

    /// <summary>
    /// タイプボタン表示用のボタンが押された際に実行するメソッド
    /// </summary>
    public void EnableTypeButtons()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        typeButtons.SetActive(true);
    }

    /// <summary>
    /// 閉じるボタンが押された際に実行するメソッド
    /// </summary>
    public void DisableTypeButtons()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        typeButtons.SetActive(false);
    }
}
