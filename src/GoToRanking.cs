/*
 * Loads the 10_Ranking scene through SceneFadeManager with a 0.3 fade.
 */
using UnityEngine;

public class GoToRanking : MonoBehaviour
{

    //ランキング画面にシーン遷移
    public void LoadRankingScene()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("10_Ranking", 0.3f, true);
    }

}
