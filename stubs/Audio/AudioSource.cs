// Stand-in of the Unity engine: AudioSource (plays nothing; keeps the clip's play time so isPlaying
// holds until the clip's length has passed, in unscaled time as Unity's audio does).
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        [NonSerialized] private bool m_Playing;
        [NonSerialized] private float m_Time;

        public bool isPlaying => m_Playing;

        public void Play()
        {
            m_Playing = clip != null;
            m_Time = 0f;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        public void PlayOneShot(AudioClip clip) { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        protected internal override void EngineFrame()
        {
            if (!m_Playing) return;
            if (clip == null) { m_Playing = false; return; }
            m_Time += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (m_Time < clip.length) return;
            if (loop) m_Time = clip.length > 0f ? m_Time % clip.length : 0f;
            else m_Playing = false;
        }
    }
}
