// Stand-in of the Unity engine: the host's calls that build animator controllers (what the Animator
// window held).
using System;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Adds a state to the controller; the first added is the default state. length: clip length in
        // seconds; next: the state entered when the clip ends (null: the clip loops); child: path of a
        // child under the animator's object that is active while childOn <= clip time < childOff;
        // behaviours: StateMachineBehaviour types attached to the state.
        public static void AddAnimatorState(RuntimeAnimatorController controller, string state, float length, string next,
            string child = null, float childOn = 0f, float childOff = 0f, params Type[] behaviours)
        {
            controller.States.Add(new AnimatorStateDefinition
            {
                Name = state, Length = length, Next = next, Child = child, ChildOn = childOn, ChildOff = childOff,
                Behaviours = behaviours ?? new Type[0],
            });
        }
    }
}
