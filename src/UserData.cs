/*
 * Serializable player profile holding currencies, experience and per-feature save data. Init reads
 * GameManager's game library, so that library must exist first. Init sizes the owned-unit array to
 * the ally count and creates default formations. Level and RequiredExperience walk the same
 * growing experience curve.
 */
using System;
using UnityEngine;

[Serializable]
public class UserData {
    [SerializeField]
    private string m_PlayerID;              // 유저 아이디

    [SerializeField]
    private string m_PlayerNickname;        // 유저 애칭

    // Resources
    
    [SerializeField]
    private int m_Experience;               // 경험치

    [SerializeField]
    private int m_Gold;                     // 게임 골드

    [SerializeField]
    private int m_FreeCrystals;             // 게임 크리스탈

    [SerializeField]
    private int m_PaidCrystals;             // 결제 크리스탈

    [SerializeField]
    private int m_Shards;                   // 초월석

    [SerializeField]
    private int m_Energy;                   // 행동력

    // Game Data

    [SerializeField]
    private UserUnitData m_UnitData;        // 유닛 보유 데이터

    [SerializeField]
    private UserItemData m_ItemData;

    [SerializeField]
    private UserFormationData m_FormationData;

    [SerializeField]
    private UserStageData m_StageData;

    [SerializeField]
    private UserQuestData m_QuestData;

    [SerializeField]
    private UserAchievementData m_AchievementData;

    [SerializeField]
    private UserBattleData m_BattleData;

    [SerializeField]
    // Statics
    private UserPurchaseData m_PurchaseData;


    /// <summary>
    /// 기초 튜토리얼 완료 여부
    /// </summary>
    public bool BasicTutorial;

    public void Init () {
        int aLength = GameManager.Instance.gameLibrary.CharacterLibrary.AllyData.Length;

        // Existing entries are kept by index, so stored units stay in place when the ally list
        // grows.
        CharacterConstruct[] temporaryConstruct = m_UnitData.units;

        if (temporaryConstruct == null)
            temporaryConstruct = new CharacterConstruct[0];

        m_UnitData.units = new CharacterConstruct[aLength];

        for (int i = 0; i < GameManager.Instance.gameLibrary.CharacterLibrary.AllyData.Length; i++) {
            // Each slot beyond the stored array gets a new ally construct with ID i and zeroed
            // numeric fields.
            if (i < temporaryConstruct.Length)
                m_UnitData.units[i] = temporaryConstruct[i];
            else 
                m_UnitData.units[i] = new CharacterConstruct(true, i, 0, 0, m_UnitData.units[i].OwnedCostume, 0);
        }

        // Formations are created only when absent: six formations, each with six empty slots,
        // matching the six-slot loops in FormationData.
        if (m_FormationData.formations == null) {
            m_FormationData.formations = new FormationData[6];
            for (int i = 0; i < 6; i++)
                m_FormationData.formations[i] = new FormationData { units = new CharacterConstruct[6] };
        }

    }

    public string PlayerID { get => m_PlayerID; set => m_PlayerID = value; }

    public string PlayerNickname { get => m_PlayerNickname; set => m_PlayerNickname = value; }

    public int Experience { get => m_Experience; set => m_Experience = value; }

    /// <summary>
    /// The first threshold is 100, and each next one is (int)(previous^1.04). With 250 experience,
    /// 100 is paid for level 2 and 120 for level 3, leaving 30 below the next threshold of 145, so
    /// the level is 3.
    /// </summary>
    public int Level {
        get {
            int lvl = 1;
            int current = m_Experience;
            int amount = 100;

            // Experience below 100, including negative values, skips the loop and stays at level
            // 1.
            while (current >= amount) {
                lvl++;
                current -= amount;
                amount = (int)Mathf.Pow(amount, 1.04f);
            }

            return lvl;
        }
    }

    /// <summary>
    /// Repeats the Level loop and returns the threshold for the next level, with the remaining
    /// progress in leftOutExp. For 250 experience it returns 145 and outputs 30. This loop and the
    /// one in Level must change together.
    /// </summary>
    public int RequiredExperience (out int leftOutExp) {
        leftOutExp = m_Experience;
        int lvl = 1;
        int amount = 100;
        while (leftOutExp >= amount) {
            lvl++;
            leftOutExp -= amount;
            amount = (int)Mathf.Pow(amount, 1.04f);
        }

        return amount;
    }

    public int Gold { get => m_Gold; set => m_Gold = value; }

    public int FreeCrystals { get => m_FreeCrystals; set => m_FreeCrystals = value; }

    public int PaidCrystals { get => m_PaidCrystals; set => m_PaidCrystals = value; }

    public int Shards { get => m_Shards; set => m_Shards = value; }
    
    public int Energy { get => m_Energy; set => m_Energy = value; }


    public UserUnitData UnitData { get => m_UnitData; set => m_UnitData = value; }

    public UserItemData ItemData { get => m_ItemData; set => m_ItemData = value; }
    
    public UserFormationData FormationData { get => m_FormationData; set => m_FormationData = value; }

    public UserStageData StageData { get => m_StageData; set => m_StageData = value; }

    public UserQuestData QuestData { get => m_QuestData; set => m_QuestData = value; }
    
    public UserAchievementData AchievementData { get => m_AchievementData; set => m_AchievementData = value; }

    public UserBattleData BattleData { get => m_BattleData; set => m_BattleData = value; }
    
    public UserPurchaseData PurchaseData { get => m_PurchaseData; set => m_PurchaseData = value; }
}
