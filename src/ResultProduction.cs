/*
 * Plays the result intro and then opens the result panel for the battle mode. Awake records where
 * CharacterIntroduction was placed; on enable it is shrunk and moved to the world origin, and
 * after one second it slides back while growing to full size. When it arrives, either the ranking
 * panel or the non-ranking panel is activated and the other is deactivated. SoloModeData is a
 * plain holder for a win count and a stage number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SoloModeData
{
    public int WinCount;
    public int StageNumber;

    public SoloModeData()
    {

    }
}

public class ResultProduction : MonoBehaviour
{
    GameObject CharacterIntroduction;
    GameObject SoloModeLoseObj;
    Text ButtonText;

    float CharacterIntroductionScale;
    Vector3 CharacterIntroductionTargetPos;

    [SerializeField] GameObject Panel_Ranking = default;
    [SerializeField] GameObject Panel_NoRanking = default;
    /// <summary>
    /// Public and static, so any script can read or change it.
    /// </summary>
    public static int MAX_WINS = 5;
    const int MONEY_INCREMWNT = 3000;


    /// <summary>
    /// Must capture the target position before InitCharacterIntroduction moves the object. Unity
    /// runs Awake before OnEnable, which keeps this order.
    /// </summary>
    void Awake()
    {
        CharacterIntroduction = transform.Find("CharacterIntroduction").gameObject;
        CharacterIntroductionTargetPos = CharacterIntroduction.transform.position;
    }
    void OnEnable()
    {
        Result();
    }

    void SoloModee_Win()
    {
        SoloModeWinInit();
    }

    void SoloMode_Lose()
    {
        CharacterIntroduction.SetActive(false);
    }
    void Result()
    {
        StartCoroutine(BattleModeProduction());
    }
    void SoloModeWinInit()
    {
    }
    void BattleModeInit()
    {
        // These locals only read the current point values; nothing further is done with them in
        // this method.
        float DefPoint = Convert.ToSingle(GameData.UserData.Point);
        float BaseIncrParam = Convert.ToSingle(GameData.PointIncrement);

        InitCharacterIntroduction();
    }
    void InitCharacterIntroduction()
    {
        // Starts at 0.01 rather than 0 so the object begins tiny but not zero-sized.
        CharacterIntroductionScale = 0.01f;
        CharacterIntroduction.transform.localScale = new Vector2(CharacterIntroductionScale, CharacterIntroductionScale);
        Vector2 CharacterIntroductionPos = Vector2.zero;
        CharacterIntroduction.transform.position = CharacterIntroductionPos;
    }
    IEnumerator BattleModeProduction()
    {
        BattleModeInit();
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(CharacterInfoProduction());
    }
    /// <summary>
    /// Moves at 10000 units per second and sets scale to 1 minus the remaining fraction of the
    /// first distance. For example, with 200 units at the start and 50 left, the scale is 0.75. If
    /// the target is the origin itself, the loop never runs and no panel is activated.
    /// </summary>
    IEnumerator CharacterInfoProduction()
    {
        float FirstDistance = Vector2.Distance(CharacterIntroduction.transform.position, CharacterIntroductionTargetPos);
        while (CharacterIntroduction.transform.position != CharacterIntroductionTargetPos)
        {
            Vector2 DrawPos = CharacterIntroduction.transform.position;
            DrawPos = Vector2.MoveTowards(DrawPos, CharacterIntroductionTargetPos, 10000.0f * Time.deltaTime);

            float Distance = Vector2.Distance(DrawPos, CharacterIntroductionTargetPos);
            CharacterIntroductionScale = 1.0f - (Distance / FirstDistance);
            CharacterIntroduction.transform.localScale = new Vector2(CharacterIntroductionScale, CharacterIntroductionScale);

            CharacterIntroduction.transform.position = DrawPos;
            // Switches panels within 0.1 units instead of waiting for exact equality. The last
            // step still places the object at the target.
            if (Distance <= 0.1f)
            {
                if(GameData.BattleMode == BattleMode.Ranking){
                    Panel_NoRanking.SetActive(false);
                    Panel_Ranking.SetActive(true);
                }
                if(GameData.BattleMode == BattleMode.NoRanking){
                    Panel_Ranking.SetActive(false);
                    Panel_NoRanking.SetActive(true);
                }
                yield break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Lowers BaseNum by DecrimentSpd per second and stops at 0. For example, 5 at speed 2 with a
    /// 0.5 s frame gives 4.
    /// </summary>
    float DecrimentNumber(float BaseNum, float DecrimentSpd)
    {
        BaseNum -= Time.deltaTime * DecrimentSpd;
        BaseNum = Math.Max(BaseNum, 0);
        return BaseNum;
    }
    void ReturnHome()
    {
        // Loads the home scene with a 0.3 fade; GoToBattle below loads the battle scene the same
        // way.
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f, true);
    }
    void ClearSoloData()
    {
    }
    void GoToBattle()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("07_Battle", 0.3f, true);
    }
}
