// Stand-in of iTween (outside code, written from its callers): MoveBy moves an object by an amount over a
// time (linear, scaled time) through a component added to it; Stop ends its moves.
using System;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 m_Amount;
    private float m_Time;
    [NonSerialized] private float m_Elapsed;
    [NonSerialized] private bool m_Done;

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.m_Amount = amount;
        tween.m_Time = time;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.m_Done = true;
            Destroy(tween);
        }
    }

    protected internal override void EngineFrame()
    {
        if (m_Done) return;
        float before = m_Time > 0f ? Math.Min(m_Elapsed / m_Time, 1f) : 0f;
        m_Elapsed += Time.deltaTime;
        float after = m_Time > 0f ? Math.Min(m_Elapsed / m_Time, 1f) : 1f;
        transform.position += m_Amount * (after - before);
        if (after >= 1f)
        {
            m_Done = true;
            Destroy(this);
        }
    }
}
