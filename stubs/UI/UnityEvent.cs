// Stand-in of the Unity engine: UnityEngine.Events (UnityEvent with persistent calls set in the scene and
// runtime listeners).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    internal enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    // A call stored with the event as scene data: a target, a public method and its argument (none,
    // the event's own argument, or a fixed value).
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal object[] Arguments(object[] eventArgs)
        {
            switch (mode)
            {
                case PersistentListenerMode.EventDefined: return eventArgs;
                case PersistentListenerMode.Void: return new object[0];
                case PersistentListenerMode.Object: return new object[] { objectArgument };
                case PersistentListenerMode.Int: return new object[] { intArgument };
                case PersistentListenerMode.Float: return new object[] { floatArgument };
                case PersistentListenerMode.String: return new object[] { stringArgument };
                default: return new object[] { boolArgument };
            }
        }

        internal Type[] ParameterTypes(Type[] eventTypes)
        {
            switch (mode)
            {
                case PersistentListenerMode.EventDefined: return eventTypes;
                case PersistentListenerMode.Void: return new Type[0];
                case PersistentListenerMode.Object: return new[] { objectArgument != null ? objectArgument.GetType() : typeof(Object) };
                case PersistentListenerMode.Int: return new[] { typeof(int) };
                case PersistentListenerMode.Float: return new[] { typeof(float) };
                case PersistentListenerMode.String: return new[] { typeof(string) };
                default: return new[] { typeof(bool) };
            }
        }

        internal MethodInfo FindMethod(Type[] eventTypes)
        {
            Type[] wanted = ParameterTypes(eventTypes);
            // Only public instance methods are matched; Unity's lookup also reaches non-public and
            // static ones.
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != methodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != wanted.Length) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length && fits; i++)
                    fits = ps[i].ParameterType.IsAssignableFrom(wanted[i]);
                if (fits) return m;
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal abstract Type[] EventTypes { get; }

        internal void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                MethodInfo method = call.FindMethod(EventTypes);
                // A call whose method is not found throws here, while Unity skips it.
                if (method == null)
                    throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                try
                {
                    method.Invoke(call.target, call.Arguments(eventArgs));
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> m_Listeners = new List<UnityAction>();

        internal override Type[] EventTypes => new Type[0];

        public void AddListener(UnityAction call) => m_Listeners.Add(call);

        /// <summary>
        /// Drops only the first matching listener, unlike Unity, which removes every copy of it.
        /// </summary>
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);

        public void RemoveAllListeners() => m_Listeners.Clear();

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in m_Listeners.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        internal override Type[] EventTypes => new[] { typeof(T0) };

        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);

        /// <summary>
        /// As in UnityEvent, only the first copy is removed.
        /// </summary>
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);

        public void RemoveAllListeners() => m_Listeners.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_Listeners.ToArray())
                call(arg0);
        }
    }
}
