/*
 * Enable only toggles the assigned child panel; the canvas GameObject and its singleton component
 * stay active throughout.
 */
using UnityEngine;

/// <summary>
/// プレイヤー表示用キャンバスの表示切り替え
/// 非表示でも見つけられるように、自分は有効のまま子のパネルを切り替える
/// </summary>
public class PlayerCanvasController : SingletonMonoBehaviour<PlayerCanvasController>
{
    [SerializeField] private GameObject panel;

    public void Enable(bool flag)
    {
        panel.SetActive(flag);
    }
}
