/*
 * Toggles the player info panel and forwards refresh requests to the assigned PlayerStatusManager,
 * which does the status and rank drawing; the canvas object itself stays active.
 */
using UnityEngine;

/// <summary>
/// プレイヤー情報の表示(Canvas_PlayerInfo)
/// 非表示でも見つけられるように、自分は有効のまま子のパネルを切り替える
/// </summary>
public class PlayerInfoCanvas : SingletonMonoBehaviour<PlayerInfoCanvas>
{
    [SerializeField] private GameObject panel;
    [SerializeField] private PlayerStatusManager playerStatus;

    public void Enable(bool flag)
    {
        panel.SetActive(flag);
    }

    // 名前・ランク・都道府県を表示する
    public void SetPlayerInfo()
    {
        playerStatus.SetStatus();
    }

    public void SetRank()
    {
        playerStatus.SetRank();
    }
}
