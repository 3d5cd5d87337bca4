// Stands in for UnityEngine.Events: UnityAction and UnityEvent with runtime and persistent (inspector) listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // 永続リスナー（インスペクタで設定したもの）: 複製のときに対象が付け替えられる
        sealed class PersistentCall
        {
            internal Delegate call;
            internal bool hasArgument;
            internal object argument;
        }
        List<PersistentCall> persistent = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

        protected void AddPersistent(Delegate call, bool hasArgument, object argument) =>
            persistent.Add(new PersistentCall { call = call, hasArgument = hasArgument, argument = argument });

        public void RemoveAllListeners() => runtime.Clear();

        protected void InvokeAll(object[] args)
        {
            foreach (var p in persistent.ToArray())
                Run(p.call, p.hasArgument ? new[] { p.argument } : p.call.Method.GetParameters().Length == 0 ? null : args);
            foreach (var d in runtime.ToArray()) Run(d, d.Method.GetParameters().Length == 0 ? null : args);
        }

        static void Run(Delegate d, object[] args)
        {
            try { d.DynamicInvoke(args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal UnityEventBase CloneRemapped(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistent = persistent.Select(p =>
            {
                var target = remap(p.call.Target);
                var call = target == p.call.Target || p.call.Method.IsStatic ? p.call : Delegate.CreateDelegate(p.call.GetType(), target, p.call.Method);
                return new PersistentCall { call = call, hasArgument = p.hasArgument, argument = p.argument is Object ? remap(p.argument) : p.argument };
            }).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveListener(UnityAction call) => runtime.Remove(call);
        public void Invoke() => InvokeAll(null);
        // スタブ専用: インスペクタの OnClick に相当する。call は Component のメソッドにすること（複製で付け替えるため）
        public void AddPersistentListener(UnityAction call) => AddPersistent(call, false, null);
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) => AddPersistent(call, true, argument);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call, false, null);
        public void AddPersistentListener(UnityAction call) => AddPersistent(call, false, null);
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) => AddPersistent(call, true, argument);
    }
}
