// Stand-in of the Unity engine: StateMachineBehaviour and AnimatorStateInfo.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Length;
        internal float m_Time;
        internal bool m_Loop;

        /// <summary>
        /// Matches only the bare state name; Unity also accepts the layer-qualified path.
        /// </summary>
        public bool IsName(string name) => m_Name == name;
        public float length => m_Length;
        public float normalizedTime => m_Length > 0f ? m_Time / m_Length : 0f;
        public bool loop => m_Loop;
    }
}
