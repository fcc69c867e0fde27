/*
 * Central lookup that holds the content libraries and resolves a construct to its ally or enemy
 * character data by ID. It then derives final base stats from base values, per-level growth and
 * the construct's talent modifier.
 */
using UnityEngine;

public class GameLibrary : MonoBehaviour {

    [SerializeField]
    private CharacterLibrary m_CharacterLibrary;

    [SerializeField]
    private ItemLibrary m_ItemLibrary;

    [SerializeField]
    private CampaignLibrary m_CampaignLibrary;

    [SerializeField]
    private ExtraStageLibrary m_ExtraStageLibrary;
    
    [SerializeField]
    private QuestLibrary m_QuestLibrary;

    [SerializeField]
    private AchievementLibrary m_AchievementLibrary;


    public CharacterLibrary CharacterLibrary => m_CharacterLibrary;

    public ItemLibrary ItemLibrary => m_ItemLibrary;

    public CampaignLibrary CampaignLibrary => m_CampaignLibrary;

    public ExtraStageLibrary ExtraStageLibrary => m_ExtraStageLibrary;

    public QuestLibrary QuestLibrary => m_QuestLibrary;

    public AchievementLibrary AchievementLibrary => m_AchievementLibrary;

    public CharacterData GetCharacterData (CharacterConstruct cc) {
        return GetCharacterData(cc.CharacterID, cc.IsAlly);
    }

    public CharacterData GetCharacterData (int id, bool isAlly) {
        // The ID is used directly as an index into the ally or enemy array.
        return isAlly ? CharacterLibrary.AllyData[id] : CharacterLibrary.EnemyData[id];
    }

    public BaseCharacterStat GetBaseStat(CharacterConstruct cc) {
        CharacterData cd = GetCharacterData(cc);

        BaseCharacterStat bs = cd.BaseCharacterStat;
        BaseCharacterStat ms = cc.TalentModifier;
        CharacterStatGrowth cg = cd.CharacterStatGrowth;

        // Most stats are (base + growth × level × tier) × modifier, rounded. For example, base
        // health 100, growth 5, level 10, tier 2 and modifier 1.1 give (100 + 100) × 1.1 = 220.
        // Evasion and critical instead take the modifier value when it is positive, else the base,
        // and then add growth without multiplying. Range is base times modifier.
        return new BaseCharacterStat(
            Mathf.Round((bs.Health + (cg.MaxHealthMultiplier * cc.CharacterLevel * cc.Tier)) * ms.Health),
            Mathf.Round((bs.Power + (cg.PowerMultiplier * cc.CharacterLevel * cc.Tier)) * ms.Power),
            Mathf.Round((bs.Defense + (cg.DefenseMultiplier * cc.CharacterLevel * cc.Tier)) * ms.Defense),
            Mathf.Round((bs.AttackRate + (cg.AttackRateMultiplier * cc.CharacterLevel * cc.Tier)) * ms.AttackRate),
            Mathf.Round((bs.MoveSpeed + (cg.MoveSpeedMultiplier * cc.CharacterLevel * cc.Tier)) * ms.MoveSpeed),
            Mathf.Round((ms.Evasion > 0 ? ms.Evasion : bs.Evasion) + cg.EvasionMultiplier * cc.CharacterLevel * cc.Tier),
            Mathf.Round((ms.Critical > 0 ? ms.Critical : bs.Critical) + cg.CriticalMultiplier * cc.CharacterLevel * cc.Tier),
            Mathf.Round(bs.Range * ms.Range),
            ms.BaseTraits
        );
    }
}
