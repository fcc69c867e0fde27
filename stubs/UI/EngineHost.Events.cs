// Stand-in of the Unity engine: the host's call that sets a persistent listener (what the Inspector held).
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Adds a persistent call of target.method to the event. argument null: the method takes the
        // event's own argument if it has such an overload, else no argument; otherwise the fixed argument
        // (a UnityEngine.Object, int, float, string or bool) is passed. Throws if the method is missing.
        public static void AddPersistentListener(UnityEventBase ev, Object target, string method, object argument = null)
        {
            PersistentCall call = new PersistentCall { target = target, methodName = method };
            switch (argument)
            {
                case null:
                    call.mode = PersistentListenerMode.EventDefined;
                    if (ev.EventTypes.Length == 0 || call.FindMethod(ev.EventTypes) == null)
                        call.mode = PersistentListenerMode.Void;
                    break;
                case Object o: call.mode = PersistentListenerMode.Object; call.objectArgument = o; break;
                case int i: call.mode = PersistentListenerMode.Int; call.intArgument = i; break;
                case float f: call.mode = PersistentListenerMode.Float; call.floatArgument = f; break;
                case double d: call.mode = PersistentListenerMode.Float; call.floatArgument = (float)d; break;
                case string s: call.mode = PersistentListenerMode.String; call.stringArgument = s; break;
                case bool b: call.mode = PersistentListenerMode.Bool; call.boolArgument = b; break;
                default: throw new ArgumentException("Unsupported persistent argument type: " + argument.GetType());
            }
            if (call.FindMethod(ev.EventTypes) == null)
                throw new ArgumentException("No public method " + target.GetType().Name + "." + method + " fits this event.");
            ev.m_PersistentCalls.Add(call);
        }
    }
}
