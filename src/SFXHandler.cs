/*
 * Plays sound effects by index from a clip library on one AudioSource, while a slider writes
 * GameConfiguration.SFXVolume.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFXHandler : MonoBehaviour
{
    public AudioClip [] m_SFXLibrary;
    
    [SerializeField] private Slider slider;
    
    private AudioSource m_SFXSource;
    private bool sfxBusy;

    void Start()
    {
        m_SFXSource = GetComponent<AudioSource>();

        slider.onValueChanged.AddListener((value) =>
        {
            SetVolume(value);
        });
    }

    public void SetVolume(float value)
    {
        GameConfiguration.SFXVolume = slider.value;
    }

    public void ToggleVolume(float value)
    {
        m_SFXSource.volume = value;
    }

    public void PlaySFX(int id)
    {
        m_SFXSource.PlayOneShot(m_SFXLibrary[id]);
    }

    /// <summary>
    /// After an accepted call, others within 0.1 s are dropped. For example, ToPreBattle and
    /// CloseAllPanel firing on the same click produce one sound.
    /// </summary>
    public void PlaySFXOnce(int id)
    {
        if(sfxBusy) return;
        m_SFXSource.PlayOneShot(m_SFXLibrary[id]);
        sfxBusy = true;

        Invoke("CancelBusy", 0.1f);
    }

    private void CancelBusy()
    {
        sfxBusy = false;
    }
}
