/*
 * Holds a fighter's stats and battle flow. SetBattleType turns three levels into attack, defense
 * and agility and refills hp, and agility also sets the animator speed. An attack starts only from
 * Idle while action is set, and CheckAvoided looks at the opponent's animator halfway through it
 * to count misses. Hits arrive through the HitBox relay: the attacker rolls for a critical and
 * calls Damage on the struck Player. A loss, from hp reaching zero or from too many misses, sets
 * isLose and picks a lose controller and position for SetAnimatorController and SetLosePosition to
 * use. Until then, Recovery heals hp and clears misses over time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    // LEVEL
    private const int level_max = 5;       // レベルの最大値
    private const int level_std = 3;       // レベルの標準値
    /// <summary>
    /// Each level maps to a factor of 1 + (level − 3) × 0.25, so level 5 gives 1.5, level 3 gives 1
    /// and level 2 gives 0.75.
    /// </summary>
    private const float level_mul = 0.25f;    // レベルの変化による修正率

    // STATUS
    private float attack;               // 攻撃力
    private float defense;              // 防御力
    private float agility;              // 敏捷性
    /// <summary>
    /// Written by SetStatus, Damage, Recovery and CheckAvoided; other classes can only read it.
    /// </summary>
    public float hp { get; private set; }   // HP
    private const float initHp = 100;   // 初期HP
    /// <summary>
    /// Counts this player's attacks that the enemy dodged. Recovery lowers it, and reaching
    /// loseMissCount loses the fight.
    /// </summary>
    private int miss;                   // いくらまで避けられるか

    private float recovery_hp = 1f;                 // HPの自動回復量
    private float recoveryTime_hp = 1f;              // HPが回復する速さ(秒)
    private int recovery_miss = 1;                  // 避けられた回数の自動回復量
    private float recoveryTime_miss = 3f;           // 避けられた回数が回復する速さ(秒)
    /// <summary>
    /// Elapsed seconds for each timer: index 0 is for hp, index 1 for miss.
    /// </summary>
    private float[] totalTimes = new float[2];  // 自動回復用

    /// <summary>
    /// With a value of 2, the first dodged attack triggers Danger_Front and the second loses the
    /// fight.
    /// </summary>
    private int loseMissCount = 2;                  // いくら避けられたら負けアニメーションに移行するか

    /* 標準のステータス */
    private float attack_std = 30f;                         // 攻撃力
    private float defense_std = 10f;                         // 防御力
    private float agility_std = 1f;                         // 敏捷性

    /// <summary>クリティカル発生率＝30％　ダメージ＝1.1～1.5倍</summary>
    private float criticalRate = 30f;                       // クリティカル発生率=30％ダメージ=1.1~1.5倍
    
    /// <summary>
    /// Kept so ResetPlayer can apply the same type again.
    /// </summary>
    private BattleType myBattleType = BattleType.BalanceType;

    public Transform initTransform;     // 初期位置
    public Transform losePos_front;     // 負けたとき表に来るアニメーション位置
    public Transform losePos_back;      // 負けたとき奥に行くアニメーション位置
    public Transform matchingPos;       // マッチング時の位置
    [HideInInspector]
    public int wins = 0;             // 勝利数
    public RuntimeAnimatorController StandingAnimCtrl;      // 立ち絵用アニメーションコントローラ
    public RuntimeAnimatorController BattleAnimCtrl;        // 戦闘用アニメーションコントローラ
    /// <summary>
    /// Assigned only when a loss is recorded, in Damage or CheckAvoided. It is null before that, so
    /// the Lose controller should be chosen only after a loss.
    /// </summary>
    private RuntimeAnimatorController LoseAnimCtrl;         // 負け用アニメーションコントローラ
    [SerializeField]
    private RuntimeAnimatorController LoseAnimCtrl_Back;    // 負け用アニメーションコントローラ:奥
    [SerializeField]
    private RuntimeAnimatorController LoseAnimCtrl_Front;   // 負け用アニメーションコントローラ:前
    public Animator animator { get; set; }                      // アニメータ

    [SerializeField]
    private GameObject damageEffectPrefab; // ダメージエフェクトのプレハブ
    [SerializeField]
    private GameObject loseEffectPrefab; // 負けエフェクトのプレハブ
    private GameObject damageEffect;        // ダメージのエフェクト

    [HideInInspector]
    public bool isLose; // 負けたかどうか
    /// <summary>
    /// While this is false, Attack and Avoidance do nothing. ResetPlayer clears it, and nothing in
    /// this class sets it back to true.
    /// </summary>
    public bool action = false; // アクション(アタック・アビリティ)が開始したかどうか

    private bool buttonEnable = true;                 // ボタンが有効かどうか
    private WaitForSeconds buttonEnablingDelay = new WaitForSeconds(0.7f);

    /// <summary>
    /// The opponent whose animator CheckAvoided reads; it must be assigned before an attack reaches
    /// its halfway point.
    /// </summary>
    [HideInInspector]
    public Player enemy;    // 相手プレイヤー
    /// <summary>
    /// Stays None until a loss; SetLosePosition does nothing for None.
    /// </summary>
    private LosePosition losePos;   // 負けるときの位置

    /// <summary>
    /// None and Max have no case in SetBattleType, so passing either changes nothing.
    /// </summary>
    public enum BattleType
    {
        None,
        BalanceType,    // バランス型
        AttackType,     // 攻撃型
        DefenseType,    // 防御型
        AgilityType,     // 速度型
        Max
    }

    public enum LosePosition
    {
        None,
        Front,          // 表にい来る
        Back,           // 奥に行く
        Max,
    }


    /// <summary>
    /// 戦闘のタイプを入れる関数。タイプによって反映されるステータスが変わる。
    /// </summary>
    /// <param name="type"></param>
    public void SetBattleType(BattleType type)
    {
        switch (type)
        {
            case BattleType.BalanceType:
                myBattleType = BattleType.BalanceType;
                // Levels 3/3/3 give attack 30, defense 10 and agility 1.
                SetStatus(3, 3, 3);
                break;


            case BattleType.AttackType:
                myBattleType = BattleType.AttackType;
                // Levels 5/2/2 give attack 45, defense 7.5 and agility 0.75.
                SetStatus(5, 2, 2);
                break;


            case BattleType.DefenseType:
                myBattleType = BattleType.DefenseType;
                // Levels 2/5/2 give attack 22.5, defense 15 and agility 0.75.
                SetStatus(2, 5, 2);
                break;


            case BattleType.AgilityType:
                myBattleType = BattleType.AgilityType;
                // Levels 2/2/5 give attack 22.5, defense 7.5 and agility 1.5.
                SetStatus(2, 2, 5);
                break;

        }

    }

    private void SetStatus(int atk_lv, int def_lv, int agi_lv)
    {
        // If any level is zero or less, it logs an error and leaves every stat unchanged.
        if (atk_lv > 0 && def_lv > 0 && agi_lv > 0)
        {
            /*　係数計算　*/
            float coefficient_atk = 1f + (atk_lv - level_std) * level_mul;
            float coefficient_def = 1f + (def_lv - level_std) * level_mul;
            float coefficient_agi = 1f + (agi_lv - level_std) * level_mul;

            /*　ステータスに適用する　*/
            attack = attack_std * coefficient_atk;
            defense = defense_std * coefficient_def;
            agility = agility_std * coefficient_agi;
            // Setting a type therefore also restores full hp and clears misses.
            hp = initHp;
            miss = 0;

        }
        else
        {
            Debug.LogError("無効な値です。");
        }
    }

    ///<summary>プレイヤーのリセット</summary>
    public void ResetPlayer()
    {
        // Applying the stored type again refills hp and clears miss before the transform returns
        // to initTransform.
        SetBattleType(myBattleType);
        transform.position = initTransform.position;
        transform.rotation = initTransform.rotation;
        transform.localScale = new Vector3(0.7f, 0.7f, 1);

        /* アニメーション再生速度をエージリティに反映 */
        animator.speed = agility;

        // The player starts with the standing controller, and action being false blocks Attack and
        // Avoidance until it is set again.
        SetAnimatorController(AnimatorControllerType.Standing);
        action = false;
        isLose = false;
    }

    public void Attack()
    {
        if (action)
        {
            // Only from the Idle state on layer 0 and while hp is above zero; this also ignores
            // input while an attack animation is playing.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") && hp > 0)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Atack");
                animator.SetTrigger("Attack");
                // One avoidance check runs for each accepted attack.
                StartCoroutine(CheckAvoided());
            }
        }

    }
    public void Avoidance()
    {
        if (action)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") && hp > 0)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Deffenece");
                animator.SetTrigger("Avoidance");
            }
        }
    }

    private IEnumerator ButtonEnabling()
    {
        // Checks once per frame until layer 0 is back in Idle, then re-enables the buttons.
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            yield return null;
        buttonEnable = true;
    }


    /// <summary>
    /// HPと避けられた回数を自動回復させる。更新で呼び出す。
    /// </summary>
    public void Recovery()
    {
        // Both timers pause while isLose is set, so a player who has lost neither heals nor loses
        // misses.
        if (!isLose)    // 負けた場合は回復しない
        {
            /* 自動回復処理 */
            for (int i = 0; i < totalTimes.Length; i++)
            {
                totalTimes[i] += Time.deltaTime;
            }

            /* HP */
            if (totalTimes[0] >= recoveryTime_hp)
            {
                // Resetting to zero drops any overshoot: with a total of 1.02 s, the extra 0.02 s
                // is lost.
                totalTimes[0] = 0;
                if (hp < initHp)
                {
                    hp += recovery_hp;
                }
            }

            /* 避けられた回数 */
            if (totalTimes[1] >= recoveryTime_miss)
            {
                totalTimes[1] = 0;
                // With these values miss drops by 1 every 3 s and never goes below zero.
                if (miss > 0)
                {
                    miss -= recovery_miss;
                }
            }

        }
    }


    /// <summary>相手から攻撃を受けた際のダメージ計算を行う</summary>
    /// <param name="atk_enemy">相手の攻撃力</param>
    private void Damage(float atk_enemy)
    {
        /* HP計算 */
        hp -= CalcDamage(atk_enemy);
        Debug.Log(hp);

        // hp in (0, 30] plays Danger_Back; any other result, including a lethal one, plays Damage.
        if (hp > 0 && hp <= 30)
        {
            animator.SetTrigger("Danger_Back");
        }
        else
        {
            animator.SetTrigger("Damage");
        }

        /* 完全に負けたとき */
        if (hp <= 0)
        {
            // hp at or below zero counts as a back-side loss, which selects LoseAnimCtrl_Back.
            animator.SetBool("Death_Back", true);
            isLose = true;
            losePos = LosePosition.Back;
            LoseAnimCtrl = LoseAnimCtrl_Back;
        }


    }

    /// <summary>ダメージ量計算</summary>
    /// <param name="atk_enemy">相手の攻撃力</param>
    /// <returns></returns>
    private float CalcDamage(float atk_enemy)
    {
        // Plain subtraction with no floor. Balance against balance gives 30 − 10 = 20. Across the
        // four types, the smallest non-critical hit is 22.5 − 15 = 7.5, so any hit lowers hp.
        return atk_enemy - defense;
    }

    /// <summary>
    /// 攻撃を避けられたかどうか判定。避けられればmissの値を増やす。
    /// </summary>
    private IEnumerator CheckAvoided()
    {
        // アタック用アニメーションの読み込み待機
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            yield return null;

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
        {

            float normalizedTime = 0;
            // Waits until the attack clip is at least halfway through; the dodge is judged at that
            // one moment.
            while (normalizedTime < 0.5f)
            {
                normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                yield return null;
            }

            // 相手が避けるアニメーションをしていたら避けられたものと判定
            if (enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("Avoidance"))
            {
                Debug.Log("避けられました。");
                // A dodge counts only if the enemy is in its Avoidance state at that moment.
                miss += 1;
                // With loseMissCount at 2, this runs on the first dodge.
                if (miss == (loseMissCount - 1))
                {
                    animator.SetTrigger("Danger_Front");
                }

                // The second dodge is a front-side loss. hp is forced to 0, so Attack and
                // Avoidance refuse input, and isLose stops Recovery.
                if (miss == loseMissCount)
                {
                    animator.SetBool("Death_Front", true);
                    isLose = true;
                    losePos = LosePosition.Front;
                    LoseAnimCtrl = LoseAnimCtrl_Front;
                    hp = 0;

                }

            }

        }

    }

    /// <summary>
    /// アニメーターに割り当てたアニメーターコントローラファイルを変更する。
    /// </summary>
    /// <param name="type"></param>
    public void SetAnimatorController(AnimatorControllerType type)
    {
        // Sets the controller through GetComponent rather than the animator property; only the
        // Battle case uses animator.
        switch (type)
        {
            case AnimatorControllerType.None:
                GetComponent<Animator>().runtimeAnimatorController = null;
                break;

            case AnimatorControllerType.Standing:
                GetComponent<Animator>().runtimeAnimatorController = StandingAnimCtrl;
                break;

            case AnimatorControllerType.Battle:
                GetComponent<Animator>().runtimeAnimatorController = BattleAnimCtrl;

                /* アニメーションの再生速度をエージリティの値にする */
                animator.speed = agility;
                break;

            case AnimatorControllerType.Lose:
                // Uses the controller picked when the loss was recorded; see LoseAnimCtrl.
                GetComponent<Animator>().runtimeAnimatorController = LoseAnimCtrl;
                break;

        }
    }

    /// <summary>
    /// 負けたときのアニメーションが終了したかどうか判定。
    /// </summary>
    /// <returns></returns>
    public bool FinishedLoseAnim()
    {
        // Returns true once DeathBack or DeathFront on layer 0 has played through at least once
        // (normalizedTime ≥ 1), and false in any other state.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("DeathBack") || animator.GetCurrentAnimatorStateInfo(0).IsName("DeathFront"))
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 表or奥に位置を変更する
    /// </summary>
    public void SetLosePosition()
    {
        // Moves to the front or back spot that matches how the loss happened and spawns the lose
        // effect there.
        switch (losePos)
        {
            case LosePosition.Front:
                transform.position = losePos_front.position;
                /* 負けエフェクト表示 */
                GameManager.loseEffect = Instantiate(loseEffectPrefab, losePos_front.position, Quaternion.identity);
                break;

            case LosePosition.Back:
                transform.position = losePos_back.position;
                /* 負けエフェクト表示 */
                GameManager.loseEffect = Instantiate(loseEffectPrefab, losePos_back.position, Quaternion.identity);
                break;

        }
    }

    /// <summary>
    /// エフェクトを出す用</summary>
    /// <param name="col"></param>
    public void OnTriggerEnter2D_HitBox(Collider2D col)
    {
        // In invincible mode a hit does nothing at all: no damage and no effect.
        if (!GameData.invincibleMode)   // 無敵モードでなかったら
        {
            /* 攻撃が当たった */
            Debug.Log("攻撃が通りました。");

            float atk_self = 0;

            /* クリティカル判定 */
            float rate_critical = criticalRate * 0.01f;   // クリティカル発生率を％から小数に変換
            float num = UnityEngine.Random.Range(0f, 1f);   // 0～1で乱数生成
            // A criticalRate of 30 becomes 0.3, so about 30% of hits are critical.
            if (rate_critical > num)
            {
                Debug.Log("クリティカル");
                // With attack 30, a critical deals 33 to 45 before defense is subtracted.
                float mul_critical = UnityEngine.Random.Range(1.1f, 1.5f);  // ダメージの倍率
                atk_self = attack * mul_critical;
            }
            else
            {
                Debug.Log("通常");
                atk_self = attack;
            }
            Debug.Log(atk_self);



            // The struck collider must have a HurtBox whose parent has a Player. Damage is
            // private, but C# allows calling it here on another Player instance.
            col.GetComponent<HurtBox>().parent.GetComponent<Player>().Damage(atk_self);


            /* ダメージエフェクト表示 */
            if (damageEffect != null)
            {
                // Removes the previous effect so only one from this attacker exists; the new one
                // spawns at the struck collider.
                Destroy(damageEffect);  // すでにあれば消しておく
                damageEffect = null;
            }
            damageEffect = Instantiate(damageEffectPrefab, col.transform.position, Quaternion.identity);
        }


    }

    public void OnTriggerStay2D_HitBox(Collider2D col)
    {

    }

    public void OnTriggerExit2D_HitBox(Collider2D col)
    {


    }
    
    /// <summary>
    /// Called by HurtBox on entry; damage is applied instead from the attacker's
    /// OnTriggerEnter2D_HitBox.
    /// </summary>
    public void OnTriggerEnter2D_HurtBox(Collider2D col)
    {


    }

}
