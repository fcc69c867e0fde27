/*
 * Shows floating numbers over units and plays battle sounds through two audio sources, one
 * throttled and one not. Awake publishes the instance as Instance. Floating text is instantiated
 * from a prefab, tinted and destroyed after one second. PlaySFXOnce drops any call made within 0.1
 * seconds of the last one it played.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Battle scene feedback: floating numbers over units and the battle sound effects.
/// </summary>
public class BattleFeedback : MonoBehaviour
{
    public static BattleFeedback Instance;

    public enum BattleFeedBackType { heal, crit, dmgally, dmgenemy }

    [SerializeField] private GameObject m_FloatingText;
    [SerializeField] private AudioClip[] m_SFXLibrary;
    [SerializeField] private AudioSource m_SFXSource;
    [SerializeField] private AudioSource m_DedicatedSource;

    // One colour per feedback type, in BattleFeedBackType order.
    private readonly Color[] m_TypeColor = { new Color(0.3f, 1f, 0.3f), new Color(1f, 0.2f, 0.2f), new Color(1f, 0.6f, 0.2f), new Color(1f, 1f, 1f) };
    private bool sfxBusy;

    void Awake()
    {
        Instance = this;
    }

    public void ShowVitalityFeedback(float value, Vector3 position, BattleFeedBackType type)
    {
        // The "0" format rounds to a whole number, so 12.6 shows as "13".
        SpawnText(value.ToString("0"), position, m_TypeColor[(int)type]);
    }

    public void ShowMissText(Vector3 position)
    {
        SpawnText("Miss", position, Color.gray);
    }

    private void SpawnText(string text, Vector3 position, Color color)
    {
        GameObject floating = Instantiate(m_FloatingText, position, Quaternion.identity);
        TextMeshProUGUI label = floating.GetComponentInChildren<TextMeshProUGUI>();
        label.text = text;
        label.color = color;
        Destroy(floating, 1f);
    }

    public void PlaySFXOnce(int id)
    {
        if (sfxBusy) return;
        m_SFXSource.PlayOneShot(m_SFXLibrary[id]);
        sfxBusy = true;

        // CancelBusy clears the flag after 0.1 seconds; until then every PlaySFXOnce call is
        // ignored.
        Invoke("CancelBusy", 0.1f);
    }

    // Plays on its own source and is never throttled.
    public void PlaySFXDedicated(int id)
    {
        m_DedicatedSource.PlayOneShot(m_SFXLibrary[id]);
    }

    public void ToggleVolume(float value)
    {
        m_SFXSource.volume = value;
        m_DedicatedSource.volume = value;
    }

    public void SetSFXSpeed(float speed)
    {
        m_SFXSource.pitch = speed;
        m_DedicatedSource.pitch = speed;
    }

    private void CancelBusy()
    {
        sfxBusy = false;
    }
}
