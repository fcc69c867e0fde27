// Stand-in of the Unity engine: AudioClip (a named clip with a length; no sound data).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length;

        public float length => m_Length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }
}
