/*
 * Rotates an idle-screen panel between ranking and rank-battle notices. Update calls SetState
 * every changeTime seconds. SetState builds the list of states that currently apply and picks one
 * by a rising index. ChangeScreen then resets the panel's button, sprite and text before filling
 * them for that state. Clicking the panel loads the ranking or battle scene.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 休止中の表示
/// </summary>
public class TVController : MonoBehaviour
{
    /// <summary>
    /// ローテーションの更新時間
    /// </summary>
    float changeTime = 5;

    [SerializeField]
    GameObject TVscreen;

    TVState currentState;

    float totalTime;
    int index = 0;
    void Update()
    {
        totalTime += Time.deltaTime;
        if (totalTime >= changeTime)
        {
            // Resetting to zero rather than subtracting drops any overshoot past changeTime.
            totalTime = 0;
            SetState();
        }

    }

    public void SetState()
    {
        List<TVState> stateList = new List<TVState>();
        if (GameData.CurrentPeriodData.Enable == 1)
        {
            //ランキング開催中
            stateList.Add(TVState.Ranking);
        }
        if (GameData.CurrentPeriodData.Enable == 0)
        {
            //ランキング休止中
            stateList.Add(TVState.NoRanking);
        }
        if (GameData.BattleMode == BattleMode.Exam)
        {
            //順位戦
            stateList.Add(TVState.Exam);//Exam
        }


        // If Enable is neither 0 nor 1 and the mode is not Exam, the list is empty and the screen
        // is left as it is.
        if (stateList.Count == 0)
        {
            return;
        }

        // With Ranking and Exam listed, index 0 picks Ranking, 1 picks Exam and 2 picks Ranking
        // again.
        var targetState = stateList[index % stateList.Count];

        // If the pick matches what is shown, nothing is redrawn and index stays, so a one-state
        // list keeps its screen.
        if (currentState != targetState)
        {
            currentState = targetState;

            ChangeScreen(currentState);

            index++;
        }
    }

    void ChangeScreen(TVState state)
    {
        //初期化
        this.TVscreen.GetComponent<Button>().onClick.RemoveAllListeners();
        // The sprite and text are blanked along with the listeners, so each state starts from an
        // empty panel.
        this.TVscreen.GetComponent<Image>().sprite = null;
        this.TVscreen.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        this.TVscreen.SetActive(true);
        switch (state)
        {
            case TVState.None:
                this.TVscreen.SetActive(false);
                break;
            case TVState.Ranking:
                this.TVscreen.GetComponent<Button>().onClick.AddListener(ScreenOnClick_Ranking);
                this.TVscreen.transform.Find("Text").GetComponent<Text>().text = "ランキング開催中\n【期間】" + GameData.GetPeriodText(GameData.CurrentPeriodData.PeriodFrom, GameData.CurrentPeriodData.PeriodTo) + " ";
                break;

            case TVState.NoRanking:
                this.TVscreen.GetComponent<Button>().onClick.AddListener(ScreenOnClick_Ranking);
                this.TVscreen.transform.Find("Text").GetComponent<Text>().text = "ランキング休止中です\n次回は\n" + GameData.GetPeriodText(GameData.NextPeriodData.PeriodFrom, GameData.NextPeriodData.PeriodTo);
                break;


            case TVState.Exam:
                this.TVscreen.GetComponent<Button>().onClick.AddListener(ScreenOnClick_Exam);
                this.TVscreen.transform.Find("Text").GetComponent<Text>().text = "次はランクバトル!";
                break;

        }
    }
    public void ScreenOnClick_Ranking()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("10_Ranking", 0.3f, false);
    }

    public void ScreenOnClick_Exam()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("07_Battle", 0.3f, false);
    }


}
