// The animator controllers that the editor held, as data for the Animator stand-in.
using UnityEngine;

namespace Host
{
    public static class Animators
    {
        // ホームなどでの立ち姿
        public static RuntimeAnimatorController Basic() =>
            new RuntimeAnimatorController("Basic").AddState("Idle", 1f, loop: true);

        // バトル: 攻撃・回避からは待機に戻り、倒れたらそのまま
        public static RuntimeAnimatorController Battle() =>
            new RuntimeAnimatorController("Battle")
                .AddState("Idle", 1f, loop: true)
                .AddState("Attack", 0.6f).AddState("Avoidance", 0.6f).AddState("Damage", 0.4f)
                .AddState("DangerBack", 0.6f).AddState("DangerFront", 0.6f)
                .AddState("DeathBack", 1f, next: "DeathBack").AddState("DeathFront", 1f, next: "DeathFront")
                .AddTrigger("Idle", "Attack", "Attack").AddTrigger("Idle", "Avoidance", "Avoidance")
                .AddTrigger(null, "Damage", "Damage")
                .AddTrigger(null, "Danger_Back", "DangerBack").AddTrigger(null, "Danger_Front", "DangerFront")
                .AddBool(null, "Death_Back", true, "DeathBack").AddBool(null, "Death_Front", true, "DeathFront");
    }
}
