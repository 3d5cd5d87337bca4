// Stands in for the 2D physics and the attack clip: when a fighter's Attack state passes its midpoint and the
// opponent is not in Avoidance, sends OnTriggerEnter2D to the attacker's HitBox with the opponent's HurtBox collider,
// once per attack.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class HitStandIn
    {
        static bool installed;
        // この攻撃でもう判定したヒットボックス
        static readonly HashSet<HitBox> judged = new HashSet<HitBox>();

        public static void Install()
        {
            if (installed) return;
            installed = true;
            StubPlayer.OnUpdate += Step;
            StubPlayer.OnReset += judged.Clear;
        }

        static void Step()
        {
            foreach (var hit in StubPlayer.RootObjects().SelectMany(r => r.GetComponentsInChildren<HitBox>()).ToList())
            {
                var self = hit.parent.GetComponent<Player>();
                var state = self.animator.GetCurrentAnimatorStateInfo(0);
                if (!state.IsName("Attack")) { judged.Remove(hit); continue; }
                if (state.normalizedTime < 0.5f || self.enemy == null || !judged.Add(hit)) continue;
                if (self.enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("Avoidance")) continue;
                var hurt = self.enemy.GetComponentInChildren<HurtBox>().GetComponent<Collider2D>();
                foreach (var b in hit.GetComponents<MonoBehaviour>())
                {
                    var m = b.GetType().GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    try { m?.Invoke(b, new object[] { hurt }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
        }
    }
}
