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

    public class UnityEvent
    {
        // 永続リスナー（インスペクタで設定したもの）: 複製のときに対象が付け替えられる
        sealed class PersistentCall
        {
            internal Delegate call;
            internal object[] args;
        }
        List<PersistentCall> persistent = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveAllListeners() => runtime.Clear();

        public void Invoke()
        {
            foreach (var p in persistent.ToArray())
            {
                try { p.call.DynamicInvoke(p.args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            foreach (var d in runtime.ToArray()) d();
        }

        // スタブ専用: インスペクタの OnClick に相当する。call は Component のメソッドにすること（複製で付け替えるため）
        public void AddPersistentListener(UnityAction call) => persistent.Add(new PersistentCall { call = call });
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) =>
            persistent.Add(new PersistentCall { call = call, args = new object[] { argument } });

        internal UnityEvent CloneRemapped(Func<object, object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            copy.persistent = persistent.Select(p =>
            {
                var target = remap(p.call.Target);
                var call = target == p.call.Target || p.call.Method.IsStatic ? p.call : Delegate.CreateDelegate(p.call.GetType(), target, p.call.Method);
                return new PersistentCall { call = call, args = p.args?.Select(a => a is Object ? remap(a) : a).ToArray() };
            }).ToList();
            return copy;
        }
    }
}
