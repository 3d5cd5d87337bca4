/*
 * Runs an enemy fighter built on Player: each frame it calls the inherited Recovery, and every
 * actionTime seconds it re-rolls between a fair state and a cheat state. The fair state rolls once
 * per period to attack or dodge, while the cheat state reacts to the human player's animator.
 * SetActionRate sets both odds from the enemy's level. Until it runs, both stay 0, so the CPU
 * neither cheats nor acts.
 */
using UnityEngine;

public class CPU : Player
{
    private float totalTime;
    private float normalTime;   // Normal() が行動を決めるまでの時間 (状態の抽選とは別に数える)
    private float actionTime = 0.7f;
    private float actionRate;
    private float cheatRate;

    private CPUState cpuState;

    /// <summary>
    /// Counts the frames the player stays Idle during Cheat. waitFrame is 20 to 60 because the int
    /// form of Random.Range excludes 61.
    /// </summary>
    private int frame;
    private int waitFrame;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    // Start is called before the first frame update
    void Start()
    {
        SetBattleType(BattleType.BalanceType);
        waitFrame = UnityEngine.Random.Range(20, 61);
    }

    // Update is called once per frame
    void Update()
    {
        Recovery();

        totalTime += Time.deltaTime;
        if (totalTime >= actionTime)
        {
            totalTime = 0.0f;

            float rate = UnityEngine.Random.Range(0f, 1f);

            if (cheatRate > rate)
            {
                cpuState = CPUState.Cheat;
            }
            else
            {
                cpuState = CPUState.Normal;
            }
        }

        // While the inherited action flag is false, neither Normal's timer nor Cheat's frame count
        // advances.
        if (action == true)
        {
            switch (cpuState)
            {
                case CPUState.Normal:
                    Normal();
                    break;

                case CPUState.Cheat:
                    Cheat();
                    break;
            }
        }

        
    }


    void Normal()
    {
        normalTime += Time.deltaTime;

        // 一定時間で行動を決める
        if (normalTime >= actionTime)
        {
            normalTime = 0.0f;

            float rate = UnityEngine.Random.Range(0f, 1f);

            if (actionRate > rate)
            {
                int avoidanceRate = UnityEngine.Random.Range(0, 100);
                // Values 0..29 out of 0..99 give a 30% dodge and a 70% attack.
                if (avoidanceRate < 30)
                {
                    Avoidance();
                }
                else
                {
                    Attack();
                }
            }
        }

    }

    void Cheat()
    {
        if (GameData.PlayerObjct.GetComponent<HUM>().animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
        {
            Avoidance();
        }

        if (GameData.PlayerObjct.GetComponent<HUM>().animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            if(frame == waitFrame)
            {
                Attack();
                frame = 0;
                waitFrame = UnityEngine.Random.Range(20, 61);
            }
            ++frame;
        }
        else
        {
            // Leaving Idle restarts the count, so the wait must pass in one unbroken Idle run.
            frame = 0;
        }
    }

    public void SetActionRate()
    {
        // Example: UserLevel 0 gives rank 10, so actionRate is 0.95 and cheatRate is 0.45. Level 9
        // and above caps at index 19. UserLevel must be at least -10 to keep the index in range.
        int rank = GameData.EntryData_Enemy.UserLevel + 10;
        if(rank > 19)
        {
            rank = 19;
        }
        // ユーザーレベルがあがるにつれて行動するようにする
        int[] rates = 
            { 10, 40, 50, 60, 70, 
               75, 80, 85, 90, 95, 
               95, 95, 95, 95, 95,
               95, 100, 100, 100, 100};
        // ユーザーレベルがあがるにつれってチートも増やす
        int[] cheats =
            { 0, 0, 0, 10, 15, 
                20, 25, 30, 35, 40, 
                45, 50, 55, 60, 65,
                85, 95, 100, 100, 100 };
        actionRate = rates[rank] * 0.01f;
        cheatRate = cheats[rank] * 0.01f;
    }
}
