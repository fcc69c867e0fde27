// Stand-in of the Unity engine: RuntimeAnimatorController (named states the host builds).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        // The states in the order the host added them; the first is the default state.
        internal readonly List<AnimatorStateDefinition> States = new List<AnimatorStateDefinition>();

        internal AnimatorStateDefinition FindState(string name)
        {
            foreach (AnimatorStateDefinition s in States)
                if (s.Name == name) return s;
            return null;
        }
    }

    // One state: clip length, the state it goes on to (null: loops), a child switched on during part of
    // the clip (Unity's activation curve) and its StateMachineBehaviour types.
    internal class AnimatorStateDefinition
    {
        internal string Name;
        internal float Length;
        internal string Next;
        internal string Child;
        internal float ChildOn;
        internal float ChildOff;
        internal Type[] Behaviours;
    }
}
