// Stand-in for UnityEngine.Events (Unity engine): only what the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal class PersistentCall { public Object target; public string method; public object arg; public bool hasArg; }

        // Filled by the serializer from the layout's listeners; called before the runtime listeners.
        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() => listeners.Clear();

        // Persistent calls: a fixed argument if the layout gives one, else the event's own value
        // (dynamic call) to a 1-parameter method, else a method without parameters.
        internal void InvokePersistent(Type dynType, object dynValue)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null || string.IsNullOrEmpty(call.method)) continue;
                var (target, m) = call.hasArg ? Resolve(call.target, call.method, 1, call.arg?.GetType()) : (null, null);
                object[] args = call.hasArg ? new[] { call.arg } : null;
                if (m == null && !call.hasArg && dynType != null)
                {
                    (target, m) = Resolve(call.target, call.method, 1, dynType);
                    args = new[] { dynValue };
                }
                if (m == null) (target, m) = Resolve(call.target, call.method, 0, null);
                if (m == null) { Debug.LogWarning($"UnityEvent: no method '{call.method}' on {call.target.name}"); continue; }
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
        }

        // The method on the target; for a GameObject target, on the GameObject itself, then on its first component that has it.
        static (object, MethodInfo) Resolve(Object target, string name, int count, Type argType)
        {
            var candidates = new List<object> { target };
            if (target is GameObject go) candidates.AddRange(go.GetComponents<Component>());
            foreach (var c in candidates)
                for (var t = c.GetType(); t != null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var ps = m.GetParameters();
                        if (m.Name == name && ps.Length == count &&
                            (count == 0 || (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType))))
                            return (c, m);
                    }
            return (null, null);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            InvokePersistent(null, null);
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(typeof(T0), arg0);
    }
}
