using UnityEngine;

/// <summary>
/// Battle rolls and formulas shared by every character class.
/// </summary>
public static class BattleUtility
{
    /// <summary>
    /// True with the given percent chance, so 50 is a coin flip and 100 always hits.
    /// </summary>
    public static bool Critical(float chance)
    {
        return Random.Range(0f, 100f) < chance;
    }

    /// <summary>
    /// Power, doubled on a critical, less defense. The result may be negative; callers clamp it.
    /// </summary>
    public static float Damage(float power, bool critical, float defense)
    {
        return (critical ? power * 2f : power) - defense;
    }

    public static Vector2 DirectionNormalized(Vector2 from, Vector2 to)
    {
        return (to - from).normalized;
    }
}
