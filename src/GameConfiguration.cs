/*
 * Configuration asset whose static accessors read the instance held by GameManager, so they work
 * only once GameManager.Instance and its gameConfig exist. The volume setters store the value and
 * push it to the audio handlers.
 */
using UnityEngine;

public class GameConfiguration : ScriptableObject {
    [Header("UI Materials")]
    public Material m_GrayMaterial;
    public Material m_AzureMaterial, m_VermillionMaterial;

    [Header("Game UI Config")]
    public Sprite[] resourceIcon;
    public Sprite[] rankInactiveIcon;
    public Sprite[] rankActiveIcon;

    public Sprite[] statIcon;

    public float 
        m_BGMVolume, 
        m_SFXVolume;

    public static float BGMVolume {
        get => GameManager.Instance.gameConfig.m_BGMVolume;

        set {
            GameManager.Instance.gameConfig.m_BGMVolume = value;
            GameManager.Instance.bGMHandler.ToggleVolume(value);
        }
    }

    public static float SFXVolume {
        get => GameManager.Instance.gameConfig.m_SFXVolume;

        set {
            GameManager.Instance.gameConfig.m_SFXVolume = value;
            GameManager.Instance.sFXHandler.ToggleVolume(value);
            BattleFeedback.Instance.ToggleVolume(value);
        }
    }

    public static Material GrayMaterial => GameManager.Instance.gameConfig.m_GrayMaterial;
    public static Material AzureMaterial => GameManager.Instance.gameConfig.m_AzureMaterial;
    public static Material VermillionMaterial => GameManager.Instance.gameConfig.m_VermillionMaterial;

    public static Sprite RankIcon (int rank, bool active) {
        // Rank is one-based: rank 1 reads element 0 of the active or inactive icon array.
        return active ? GameManager.Instance.gameConfig.rankActiveIcon[rank - 1] : GameManager.Instance.gameConfig.rankInactiveIcon[rank - 1];
    }

    public static Sprite ResourceIcon (int rType) {
        return GameManager.Instance.gameConfig.resourceIcon[rType];
    }

    public static void InitBaseStatUI (BaseCharacterDataUIContainer container) {
        Sprite[] statIcons = GameManager.Instance.gameConfig.statIcon;

        // Fills exactly eight stat icons, so both the container and statIcon need at least eight
        // entries.
        for (int i = 0; i < 8; i++)
            container.icons[i].sprite = statIcons[i];
    }

    /// <summary>
    /// Formats seconds as zero-padded hours, minutes and seconds. For example, 3725 gives h=1,
    /// m=62-60=2 and s=5, so "01:02:05". Hours past 99 print in full.
    /// </summary>
    public static string TimeFormat (int seconds) {
        int 
            s = seconds % 60,
            h = seconds / 3600,
            m = seconds / 60 - 60 * h;

        return string.Concat(h < 10 ? "0" : string.Empty, h, ":", m < 10 ? "0" : string.Empty, m, ":", s < 10 ? "0" : string.Empty, s);
    }
}
