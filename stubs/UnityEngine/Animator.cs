// Stands in for Animator and RuntimeAnimatorController: a small state machine that the host defines as data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // スタブ専用: 状態（長さとループ）、既定の状態、トリガーやブールでの遷移
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            internal string name;
            internal float length;
            internal bool loop;
            // ループしない状態が終わったときに移る先（null なら既定の状態）
            internal string next;
        }
        internal sealed class Transition
        {
            internal string from;     // null ならどの状態からでも
            internal string to;
            internal string trigger;  // トリガーで遷移
            internal string boolName; // ブールの値で遷移
            internal bool boolValue;
        }
        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();
        internal string defaultState;

        public RuntimeAnimatorController(string name) { objName = name; }
        public RuntimeAnimatorController AddState(string name, float length = 1f, bool loop = false, string next = null)
        {
            states.Add(new State { name = name, length = length, loop = loop, next = next });
            defaultState ??= name;
            return this;
        }
        public RuntimeAnimatorController AddTrigger(string from, string trigger, string to)
        {
            transitions.Add(new Transition { from = from, trigger = trigger, to = to });
            return this;
        }
        public RuntimeAnimatorController AddBool(string from, string boolName, bool value, string to)
        {
            transitions.Add(new Transition { from = from, boolName = boolName, boolValue = value, to = to });
            return this;
        }
        internal State Find(string name) => states.FirstOrDefault(s => s.name == name);
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        /// <summary>
        /// Any dotted prefix matches: state Idle answers true to "Idle", "Base Layer.Idle" and
        /// "Foo.Idle", while Unity accepts only its full path or short name.
        /// </summary>
        public bool IsName(string name) => stateName == name || (stateName != null && name.EndsWith("." + stateName));
    }

    public sealed class Animator : Behaviour
    {
        internal static readonly List<Animator> all = new List<Animator>();
        RuntimeAnimatorController controller;
        public float speed = 1f;
        [NonSerialized] RuntimeAnimatorController.State state;
        [NonSerialized] float stateTime;
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public Animator() { all.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                triggers.Clear();
                bools.Clear();
                Enter(controller?.defaultState);
            }
        }

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

        /// <summary>
        /// The layer index is ignored. A zero-length state reports normalizedTime 1.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state == null ? default : new AnimatorStateInfo
        {
            stateName = state.name,
            normalizedTime = state.length > 0 ? stateTime / state.length : 1f,
        };

        void Enter(string name)
        {
            state = controller?.Find(name);
            stateTime = 0f;
        }

        internal static void TickAll()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var a in all.ToArray())
                if (a.controller != null && a.isActiveAndEnabled) a.Tick(Time.deltaTime * a.speed);
        }

        void Tick(float dt)
        {
            if (state == null) Enter(controller.defaultState);
            if (state == null) return;
            // A matching transition is taken at once, with no exit time or blend, unlike Unity.
            var t = controller.transitions.FirstOrDefault(x => (x.from == null || x.from == state.name) && x.to != state.name
                && (x.trigger != null ? triggers.Contains(x.trigger) : x.boolName != null && GetBool(x.boolName) == x.boolValue));
            if (t != null)
            {
                if (t.trigger != null) triggers.Remove(t.trigger);
                Enter(t.to);
                return;
            }
            stateTime += dt;
            // Unity holds a finished non-looping state on its last frame until a transition fires;
            // this stub moves to next, or to the default state, once the length has passed.
            if (!state.loop && state.length > 0 && stateTime >= state.length && dt > 0)
            {
                var next = controller.Find(state.next ?? controller.defaultState);
                if (next != null && next != state) Enter(next.name);
            }
        }
    }
}
