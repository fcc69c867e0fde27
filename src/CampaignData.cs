using System;
using UnityEngine;

[Serializable]
public class Campaign
{
    public string campaignName;
    public CampaignChapter[] chapterData;
}

[Serializable]
public class CampaignChapter
{
    public string chapterName;
    public GameObject campaignChapterBattleground;
    public StageData[] stageData;
}

[Serializable]
public class StageData
{
    public string stageName;
    public WaveInfo waveInfo;
    public bool survival;
    /// <summary>
    /// Item ids an Egg may drop in this stage.
    /// </summary>
    public int[] possibleDrop;
}

/// <summary>
/// Scripted stages read m_WaveSection; survival reads the enemy, boss and special enemy ids.
/// m_waveEnemy also lists the enemies shown in the stage panel.
/// </summary>
[Serializable]
public class WaveInfo
{
    public WaveSection[] m_WaveSection;
    public int[] m_waveEnemy;
    public int[] m_Boss;
    public int[] m_specialEnemy;
}

[Serializable]
public class WaveSection
{
    public float m_Delay;
    public WaveEnemy[] waveEnemy;
}

[Serializable]
public class WaveEnemy
{
    public CharacterConstruct construct;
    public int m_Count;
}
