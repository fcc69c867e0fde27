/*
 * Holds the serializable data that describes a character: inspector-set growth multipliers,
 * traits, talents, costumes, unlock requirements and CharacterConstruct, the saved state of one
 * unit. CharacterConstruct derives its level from experience, collects the talents whose
 * requirement text matches its tier, and folds those talents into a stat modifier and a summoning
 * cost. Its getters read GameManager.Instance for the user's stored units and the game library, so
 * they need that singleton to be ready.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
/// <summary>
/// CharacterGrowth, modifier of base stat
/// </summary>
public struct CharacterStatGrowth
{
    /// <summary>
    /// Values come only from the inspector; the struct has no constructor or setters.
    /// </summary>
    [SerializeField] private float m_MaxHealthMultiplier;
    [SerializeField] private float m_PowerMultiplier;
    [SerializeField] private float m_DefenseMultiplier;
    [SerializeField] private float m_AttackRateMultiplier;
    [SerializeField] private float m_MoveSpeedMultiplier;
    [SerializeField] private float m_EvasionMultiplier;
    [SerializeField] private float m_CriticalMultiplier;
    public float MaxHealthMultiplier { get { return m_MaxHealthMultiplier; } }
    public float PowerMultiplier { get { return m_PowerMultiplier; } }
    public float DefenseMultiplier { get { return m_DefenseMultiplier; } }
    public float AttackRateMultiplier { get { return m_AttackRateMultiplier; } }
    public float MoveSpeedMultiplier { get { return m_MoveSpeedMultiplier; } }
    public float EvasionMultiplier { get { return m_EvasionMultiplier; } }
    public float CriticalMultiplier { get { return m_CriticalMultiplier; } }
}
[System.Serializable]
/// <summary>
/// Character traits, which functional to increase battle strategy variety and has weakness
/// </summary>
public struct CharacterTraits
{
    [SerializeField] private bool m_Timid;
    [SerializeField] private bool m_CriticalKnockback;
    [SerializeField] private bool m_RootedImmune;
    [SerializeField] private bool m_KnockbackImmune;
    [SerializeField] private bool m_PoisonImmune;
    [SerializeField] private bool m_SlowImmune;
    /// <summary>
    /// Parameter order is timid, critical knockback, rooted immune, knockback immune, poison
    /// immune, slow immune; TalentModifier depends on it.
    /// </summary>
    public CharacterTraits(bool t, bool ck, bool ri, bool kbi, bool pi, bool si)
    {
        m_Timid = t;
        m_CriticalKnockback = ck;
        m_RootedImmune = ri;
        m_KnockbackImmune = kbi;
        m_PoisonImmune = pi;
        m_SlowImmune = si;
    }
    public bool Timid => m_Timid;
    public bool CriticalKnockback => m_CriticalKnockback;
    public bool RootedImmune => m_RootedImmune;
    public bool KnockbackImmune => m_KnockbackImmune;
    public bool PoisonImmune => m_PoisonImmune;
    public bool SlowImmune => m_SlowImmune;
}
[System.Serializable]
/// <summary>
/// Character talent, special ability that actives on certain trigger
/// </summary>
public struct CharacterTalent
{
    [SerializeField] private string m_TalentName;
    [SerializeField] private string m_TalentDetail;
    [SerializeField] private Sprite m_TalentIcon;
    /// <summary>
    /// Matched as text against the tier digits in ActiveTalents, so "23" makes the talent active at
    /// tiers 2 and 3.
    /// </summary>
    [SerializeField] private string m_TalentRequirement;
    [SerializeField] private TalentType m_TalentType;
    [SerializeField] private StatType m_StatType;
    [SerializeField] private TraitType m_TraitType;
    /// <summary>
    /// Read as the new stat value, as a trait switch when above 0, or as a whole-number cost
    /// change, depending on the talent's types.
    /// </summary>
    [SerializeField] private float m_Value;
    public string TalentName => m_TalentName;
    public string TalentDetail => m_TalentDetail;
    public Sprite TalentIcon => m_TalentIcon;
    public string TalentRequirement => m_TalentRequirement;
    public TalentType TalentType => m_TalentType;
    public StatType StatType => m_StatType;
    public TraitType TraitType => m_TraitType;
    public float Value => m_Value;
}
[System.Serializable]
/// <summary>
/// Character costume, visual modifier and light stat bonus
/// </summary>
public struct CharacterCostume
{
    [SerializeField] private string m_CostumeName;
    [SerializeField] private Sprite m_CostumePreview;
    [SerializeField] private RuntimeAnimatorController m_Animator;
    [SerializeField] private int m_Price;
    [SerializeField] private ResourceType m_ResourceType;
    public CharacterCostume(string cn, Sprite cp, RuntimeAnimatorController anim, int p, ResourceType rt)
    {
        m_CostumeName = cn;
        m_CostumePreview = cp;
        m_Animator = anim;
        m_Price = p;
        m_ResourceType = rt;
    }
    public string CostumeName => m_CostumeName;
    public Sprite CostumePreview => m_CostumePreview;
    public RuntimeAnimatorController Animator => m_Animator;
    public int Price => m_Price;
    public ResourceType ResourceType => m_ResourceType;
}
[System.Serializable]
/// <summary>
/// Requirement score to unlock new character
/// </summary>
public struct CharacterRequirement
{
    /// <summary>
    /// Requirement character
    /// </summary>
    [SerializeField] private int m_CharacterID;
    /// <summary>
    /// Requirement character minimum tier
    /// </summary>
    [SerializeField] private int m_Tier;
    /// <summary>
    /// Requirement character minimum level
    /// </summary>
    [SerializeField] private int m_Level;
    /// <summary>
    /// Check wether player already met requirement score or not
    /// </summary>
    public bool RequirementMet
    {
        get
        {
            // Assigning a struct to a local makes a copy, so the clamp below does not change the
            // stored unit.
            CharacterConstruct _ch = GameManager.Instance.user.UnitData.units[m_CharacterID];
            // Clamping lowers a higher tier to the required one, so the equality test means "at
            // least m_Tier": owned tier 3 against required 2 becomes 2 and passes. If the copy is
            // flagged ally, the lowered tier is below the stored one and CharacterLevel returns
            // 30, so the level test passes as well.
            _ch.Tier = Mathf.Clamp(_ch.Tier, 0, m_Tier);
            return _ch.Tier == m_Tier && _ch.CharacterLevel >= m_Level;
        }
    }
    /// <summary>
    /// Requirement character
    /// </summary>
    public int CharacterID => m_CharacterID;
    /// <summary>
    /// Requirement character minimum tier
    /// </summary>
    public int Tier => m_Tier;
    /// <summary>
    /// Requirement character minimum level
    /// </summary>
    public int Level => m_Level;
}
[System.Serializable]
public struct CharacterConstruct
{
    /// <summary>
    /// Chooses between ally and enemy data in the library lookups and turns on the tier shortcut in
    /// CharacterLevel.
    /// </summary>
    [SerializeField] private bool isAlly;
    [SerializeField] private int m_characterID;
    [SerializeField] private int m_Tier;
    [SerializeField] private int m_CharacterExperience;
    [SerializeField] private List<int> m_OwnedCostume;
    [SerializeField] private int m_UsedCostume; 
    public CharacterConstruct(bool ally, int id, int tr, int exp, List<int> oc, int costume)
    {
        isAlly = ally;
        m_characterID = id;
        m_Tier = tr;
        m_CharacterExperience = exp;
        m_OwnedCostume = oc;
        m_UsedCostume = costume;
    }
    /// <summary>
    /// Check if the character is ally
    /// </summary>
    public bool IsAlly => isAlly;
    /// <summary>
    /// The character ID
    /// </summary>
    public int CharacterID => m_characterID;
    /// <summary>
    /// Character's current tier (0 - locked, 1 - base, 2 - growth 1, 3 - growth 2)
    /// </summary>
    public int Tier { get { return m_Tier; } set { m_Tier = value; } }
    /// <summary>
    /// Character's current experience, which counts up
    /// </summary>
    public int CharacterExperience { get { return m_CharacterExperience; } set { m_CharacterExperience = value; } }
    /// <summary>
    /// Character's current level
    /// </summary>
    public int CharacterLevel
    {
        get
        {
            if (isAlly)
            { 
                // A copy whose tier is below the user's stored tier for the same id counts as
                // fully levelled.
                if (m_Tier < GameManager.Instance.user.UnitData.units[CharacterID].Tier) return 30; 
            }
            // Tier 0 is locked and has level 0. It also returns before the loop, whose requirement
            // would be 0 and would never stop.
            if (m_Tier == 0) return 0;
            int _buffer_level = 1;
            int _buffer_experience = CharacterExperience;
            int _required = 100 * m_Tier;
            // Integer 2t over float 64t is 1/32 for every nonzero tier, so pw is always 1.03125.
            float pw = 1 + ((m_Tier * 2) / (64f * m_Tier));
            // Trace for tier 1 with 250 experience: 250 ≥ 100 gives level 2 with 150 left, and the
            // next requirement is (int)(100^1.03125) = 115. 150 ≥ 115 gives level 3 with 35 left,
            // and the next requirement is 133. 35 < 133, so the result is level 3.
            while (_buffer_experience >= _required)
            {
                _buffer_level++;
                _buffer_experience -= _required;
                _required = (int)Mathf.Pow(_required, pw);
            }
            // The loop has no level limit, so this clamp caps the result at 30.
            return Mathf.Clamp(_buffer_level, 1, 30);
        }
    }
    /// <summary>
    /// Counting total required experience with left over experience
    /// </summary>
    public int RequiredExperience(out int leftOutExp)
    {
        // Uses the same loop as CharacterLevel but has no ally shortcut and no cap at 30. For tier
        // 1 with 250 experience it returns 133 and sets leftOutExp to 35.
        leftOutExp = CharacterExperience;
        // Tier 0 is locked: as in CharacterLevel, a zero requirement would never end the loop below.
        if (m_Tier == 0) return 0;
        int _buffer_level = 1;
        int _requiredExp = 100 * m_Tier;
        while (leftOutExp >= _requiredExp)
        {
            _buffer_level ++;
            leftOutExp -= _requiredExp;
            _requiredExp = (int)Mathf.Pow(_requiredExp, 1 + ((m_Tier * 2) / (64f * m_Tier)));
        }
        return _requiredExp;
    }
    public List<int> OwnedCostume
    {
        get
        {
            // A null serialized list becomes an empty one. The assignment changes whichever copy
            // of the struct the getter runs on.
            if(m_OwnedCostume == null) { m_OwnedCostume = new List<int>(); }
            return m_OwnedCostume;
        }
    }
    public int UsedCostume { get { return m_UsedCostume; } set { m_UsedCostume = value; } }
    public CharacterTalent[] ActiveTalents
    {
        get
        {
            List<CharacterTalent> _talents = new List<CharacterTalent>();
            // Looks up the data by id and ally flag, while TalentModifier passes the whole
            // construct.
            foreach(CharacterTalent _t in GameManager.Instance.gameLibrary.GetCharacterData(CharacterID, isAlly).CharacterTalents)
            {
                // The check is a substring match on the tier digit, so any requirement text that
                // contains the digit matches.
                if (_t.TalentRequirement.Contains(Tier.ToString()))
                {
                    _talents.Add(_t);
                }
            }
            return _talents.ToArray();
        }
    }
    /// <summary>
    /// Character's talent bonus, need to do this while traveling so each character's bonus
    /// not rendering the same time during battle
    /// </summary>
    public BaseCharacterStat TalentModifier
    {
        get
        {
            CharacterTraits defTrait = GameManager.Instance.gameLibrary.GetCharacterData(this).BaseCharacterStat.BaseTraits;
            // Multipliers start at 1 and evasion and critical start at 0, so a stat that no talent
            // touches keeps a neutral value.
            float modHealth = 1;
            float modPower = 1;
            float modDefense = 1;
            float modAttackRate = 1;
            float modMoveSpeed = 1;
            float modEvasion = 0;
            float modCritical = 0;
            float modRange = 1;
            // Traits start from the character's own base traits, and talents can turn them on or
            // off.
            bool modTimid = defTrait.Timid;
            bool modCritKB = defTrait.CriticalKnockback;
            bool modRootIm = defTrait.RootedImmune;
            bool modKBIm = defTrait.KnockbackImmune;
            bool modPoiIm = defTrait.PoisonImmune;
            bool modSlowIm = defTrait.SlowImmune;
            foreach (CharacterTalent _ct in ActiveTalents)
            {
                if (_ct.TalentType == TalentType.StatModifier)
                {
                    // Each matching talent overwrites the value instead of stacking, so with two
                    // Power talents the later one in ActiveTalents wins. Stat types without a case
                    // here, such as ManaCost, are left out and are handled by Cost.
                    switch (_ct.StatType)
                    {
                        case StatType.Health:
                            modHealth = _ct.Value; break;
                        case StatType.Power:
                            modPower = _ct.Value; break;
                        case StatType.Defense:
                            modDefense = _ct.Value; break;
                        case StatType.AttackRate:
                            modAttackRate = _ct.Value; break;
                        case StatType.MoveSpeed:
                            modMoveSpeed = _ct.Value; break;
                        case StatType.Evasion:
                            modEvasion = _ct.Value; break;
                        case StatType.Critical:
                            modCritical = _ct.Value; break;
                        case StatType.Range:
                            modRange = _ct.Value; break;
                    }
                }
                else if (_ct.TalentType == TalentType.TraitModifier)
                {
                    switch (_ct.TraitType)
                    {
                        case TraitType.Timid:
                            // Value > 0 turns the trait on and any other value turns it off, so a
                            // talent can remove a base trait.
                            modTimid = _ct.Value > 0; break;
                        case TraitType.CriticalKnockback:
                            modCritKB = _ct.Value > 0; break;
                        case TraitType.KnockbackImmune:
                            modKBIm = _ct.Value > 0; break;
                        case TraitType.RootImmune:
                            modRootIm = _ct.Value > 0; break;
                        case TraitType.PoisonImmune:
                            modPoiIm = _ct.Value > 0; break;
                        case TraitType.SlowImmune:
                            modSlowIm = _ct.Value > 0; break;
                    }
                }
            }
            // The argument order must match the BaseCharacterStat and CharacterTraits
            // constructors.
            return new BaseCharacterStat(modHealth, modPower, modDefense, modAttackRate, modMoveSpeed, modEvasion, modCritical, modRange, new CharacterTraits(modTimid, modCritKB, modRootIm, modKBIm, modPoiIm, modSlowIm));
        }
    }
    public int Cost
    {
        get
        {
            // Tier 2 with one active ManaCost talent of value -5 gives 20 - 5 = 15. Fractional
            // values are cut toward zero.
            int cost = m_Tier * 10;
            foreach (CharacterTalent _ct in ActiveTalents)
            {
                // Only the stat type is checked, whatever the talent type.
                if (_ct.StatType == StatType.ManaCost)
                {
                    cost += (int)_ct.Value;
                }
            }
            return cost;
        }
    }
}
