/*
 * Player subclass that caches its Animator, starts as the balance type, runs Recovery every frame
 * and exposes Attack and Avoidance to UI buttons.
 */
using UnityEngine;

public class HUM : Player
{
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        SetBattleType(BattleType.BalanceType);
    }

    void Update()
    {
        Recovery();
    }

    public void OnClickAttackButton()
    {
        Attack();
    }

    public void OnClickAvoidanceButton()
    {
        Avoidance();
    }
}
