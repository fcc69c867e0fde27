/// <summary>
/// Shared game enums. Idle comes first, so a new unit differs from Moving and Init's
/// SetState(Moving) takes effect.
/// </summary>
public enum CharacterState
{
    Idle,
    Moving,
    Attacking,
    Attacked,
    Rooted,
    Flee,
    Dead
}

public enum StatType
{
    Health,
    Power,
    Defense,
    AttackRate,
    MoveSpeed,
    Evasion,
    Critical,
    Range,
    ManaCost
}

public enum TalentType
{
    StatModifier,
    TraitModifier
}

public enum TraitType
{
    Timid,
    CriticalKnockback,
    KnockbackImmune,
    RootImmune,
    PoisonImmune,
    SlowImmune
}

/// <summary>
/// How GetTarget orders the candidates before taking the first ones.
/// </summary>
public enum OrderMode
{
    Nearest,
    Front,
    Back,
    LowestHealthOffense,
    LowestHealthSupport,
    HighestHealth,
    LowestDefense,
    HighestPower
}

/// <summary>
/// Index into GameConfiguration.resourceIcon.
/// </summary>
public enum ResourceType
{
    Gold,
    Crystal,
    Shard,
    Energy
}

/// <summary>
/// Indices into SFXHandler.m_SFXLibrary.
/// </summary>
public static class SoundEffectType
{
    public const int _UI_BUTTON = 0;
    public const int _UI_LOADING = 1;
    public const int _UI_UPGRADE = 2;
}

public interface IKillable
{
    void Kill();
}

public interface IDamageable
{
    void TakeDamage(float damageTaken, bool critical, bool knockback);
}
