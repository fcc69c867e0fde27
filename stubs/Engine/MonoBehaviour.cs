// Stand-in of the Unity engine: MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, running, started, held; // running: OnEnable called, OnDisable not yet

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (destroyed || !gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            EngineHost.coroutines.Add(c);
            EngineHost.Resume(c, false);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineHost.coroutines)
                if (c.owner == (object)this && c.routine == routine) c.done = true;
        }

        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);

        // Invoke and InvokeRepeating call the method by name, in scaled time.
        public void Invoke(string methodName, float time) =>
            EngineHost.invokes.Add(new EngineHost.InvokeEntry { owner = this, method = methodName, at = EngineHost.time + time, rate = -1 });

        /// <summary>
        /// A repeatRate of zero or less is stored without any check in this stub, unlike Unity,
        /// which throws when the repeat rate is not above 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineHost.invokes.Add(new EngineHost.InvokeEntry { owner = this, method = methodName, at = EngineHost.time + time, rate = repeatRate });

        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);

        public bool IsInvoking() => IsInvoking(null);
        public bool IsInvoking(string methodName)
        {
            foreach (EngineHost.InvokeEntry e in EngineHost.invokes)
                if (!e.cancelled && e.owner == (object)this && (methodName == null || e.method == methodName)) return true;
            return false;
        }
    }
}
