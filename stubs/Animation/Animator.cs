// Stand-in of the Unity engine: Animator (plays the states of its controller; triggers jump to the
// state of that name).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private RuntimeAnimatorController m_Controller;

        [NonSerialized] private float m_Speed = 1f;
        [NonSerialized] private RuntimeAnimatorController m_Started;
        [NonSerialized] private AnimatorStateDefinition m_State;
        [NonSerialized] private float m_Time;
        [NonSerialized] private Dictionary<AnimatorStateDefinition, StateMachineBehaviour[]> m_Behaviours;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                if (m_Controller == value) return;
                m_Controller = value;
                // A swapped controller restarts in its default state.
                m_Started = null;
                m_State = null;
                m_Behaviours = null;
            }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        /// <summary>
        /// A name that matches no state is silently ignored here, whereas Unity warns that the
        /// parameter does not exist.
        /// </summary>
        public void SetTrigger(string name)
        {
            EnsureStarted();
            if (m_Controller == null) return;
            AnimatorStateDefinition target = m_Controller.FindState(name);
            if (target == null) return;
            ChangeState(target);
        }

        protected internal override void EngineFrame()
        {
            EnsureStarted();
            if (m_State == null) return;
            m_Time += Time.deltaTime * m_Speed;
            if (m_Time >= m_State.Length)
            {
                // A looping state wraps its time here, so normalizedTime stays below 1, whereas
                // Unity's keeps growing and counts the completed loops in its integer part.
                if (m_State.Next == null)
                    m_Time = m_State.Length > 0f ? m_Time % m_State.Length : 0f;
                else
                {
                    AnimatorStateDefinition next = m_Controller.FindState(m_State.Next);
                    if (next != null) ChangeState(next);
                    else m_Time = m_State.Length;
                }
            }
            if (m_State == null || m_State.Child == null) return;
            GameObject child = FindChild(m_State.Child);
            bool on = m_State.ChildOn <= m_Time && m_Time < m_State.ChildOff;
            if (child != null && child.activeSelf != on) child.SetActive(on);
        }

        // Unity destroys the animator's behaviour instances with it.
        protected internal override void EngineDestroyed()
        {
            if (m_Behaviours == null) return;
            foreach (StateMachineBehaviour[] list in m_Behaviours.Values)
                foreach (StateMachineBehaviour b in list) Destroy(b);
        }

        private void EnsureStarted()
        {
            if (m_Controller == null || m_Started == m_Controller) return;
            m_Started = m_Controller;
            m_State = null;
            m_Behaviours = new Dictionary<AnimatorStateDefinition, StateMachineBehaviour[]>();
            if (m_Controller.States.Count > 0) Enter(m_Controller.States[0]);
        }

        private void ChangeState(AnimatorStateDefinition target)
        {
            AnimatorStateDefinition old = m_State;
            if (old != null)
            {
                if (old.Child != null)
                {
                    GameObject child = FindChild(old.Child);
                    if (child != null && child.activeSelf) child.SetActive(false);
                }
                AnimatorStateInfo info = Info(old);
                foreach (StateMachineBehaviour b in BehavioursOf(old))
                    b.OnStateExit(this, info, 0);
            }
            // A behaviour may have destroyed this animator or swapped its controller.
            if (this == null || m_State != old) return;
            Enter(target);
        }

        private void Enter(AnimatorStateDefinition state)
        {
            m_State = state;
            m_Time = 0f;
            AnimatorStateInfo info = Info(state);
            foreach (StateMachineBehaviour b in BehavioursOf(state))
                b.OnStateEnter(this, info, 0);
        }

        private StateMachineBehaviour[] BehavioursOf(AnimatorStateDefinition state)
        {
            if (!m_Behaviours.TryGetValue(state, out StateMachineBehaviour[] list))
            {
                Type[] types = state.Behaviours ?? new Type[0];
                list = new StateMachineBehaviour[types.Length];
                for (int i = 0; i < types.Length; i++)
                    list[i] = (StateMachineBehaviour)ScriptableObject.CreateInstance(types[i]);
                m_Behaviours[state] = list;
            }
            return list;
        }

        private AnimatorStateInfo Info(AnimatorStateDefinition state)
        {
            return new AnimatorStateInfo { m_Name = state.Name, m_Length = state.Length, m_Time = m_Time, m_Loop = state.Next == null };
        }

        // The child at a path of names ("A/B") under this animator's transform, active or not.
        private GameObject FindChild(string path)
        {
            Transform t = transform;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                for (int i = 0; i < t.childCount && found == null; i++)
                    if (t.GetChild(i).name == part) found = t.GetChild(i);
                if (found == null) return null;
                t = found;
            }
            return t.gameObject;
        }
    }
}
