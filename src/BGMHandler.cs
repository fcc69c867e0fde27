/*
 * Plays background music from a library of intro and loop clip pairs and crossfades between
 * tracks. ChangeBGM records the requested index and keeps a single ChangingBGM coroutine running.
 * That coroutine fades the current track out, plays the new intro once while fading it in, then
 * switches to the loop clip. The slider writes the shared GameConfiguration.BGMVolume, which
 * scales every fade step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BGMHandler : MonoBehaviour
{
    [SerializeField] private BGMData [] m_BGMLibrary;
    [SerializeField] private Slider slider;

    private AudioSource m_BGMSource;
    private Coroutine changing;

    /// <summary>
    /// -1 matches no library index, so the first ChangeBGM call always runs.
    /// </summary>
    private int nowPlaying = -1;

    void Start()
    {
        m_BGMSource = GetComponent<AudioSource>();

        slider.onValueChanged.AddListener((value) =>
        {
            SetVolume(value);
        });
        
        ChangeBGM(0, true);
    }

    public void SetVolume(float value)
    {
        GameConfiguration.BGMVolume = value;
    }

    public void ToggleVolume(float value)
    {
        m_BGMSource.volume = value;
    }

    public void ChangeBGM(int id, bool loop)
    {
        if(nowPlaying == id) return;
        nowPlaying = id;
        // Stopping a change already in progress lets the newest request win; the new fade starts
        // from the source's current volume.
        if(changing != null) StopCoroutine(changing);
        changing = StartCoroutine(ChangingBGM(loop));
    }

    private IEnumerator ChangingBGM(bool loop)
    {
        float volume = m_BGMSource.volume;

        while(volume > 0)
        {
            m_BGMSource.volume = volume * GameConfiguration.BGMVolume;
            // The step grows as volume falls: at 1 it drops by dt, near 0 by about 2·dt, so a full
            // fade takes roughly 0.7 s.
            volume -= (2f - volume) * Time.deltaTime;
            yield return null;
        }
        
        m_BGMSource.Stop();
        m_BGMSource.clip = m_BGMLibrary[nowPlaying].m_Intro;
        m_BGMSource.Play();
        
        while(volume < 1)
        {
            m_BGMSource.volume = volume * GameConfiguration.BGMVolume;
            volume += (2f - volume) * Time.deltaTime;
            yield return null;
        }

        // The intro plays unlooped so isPlaying turns false when it ends.
        m_BGMSource.loop = false;
        yield return new WaitUntil(() => !m_BGMSource.isPlaying);
        
        m_BGMSource.loop = loop;
        m_BGMSource.clip = m_BGMLibrary[nowPlaying].m_Loop;
        m_BGMSource.Play();
        changing = null;
    }
}
