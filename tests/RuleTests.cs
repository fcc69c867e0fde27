/*
 * Checks game rules that need no scene by building data objects directly and asserting on their
 * computed properties: user and enemy levelling, formation cost, lookup and swap, time text and
 * response status. The assembly attribute turns off test parallelization, so the scene-driven test
 * classes run one at a time.
 */
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Rules that need no scene.
public class RuleTests
{
    /// <summary>
    /// The rows trace the user's level costs of 100, 120 and 145. For example, 250 experience
    /// spends 100 on level 1 and 120 on level 2, reaching level 3 with 30 left toward its 145.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 100, 0)]
    [InlineData(100, 2, 120, 0)]
    [InlineData(250, 3, 145, 30)]
    public void UserLevelAndRequiredExperience(int exp, int level, int required, int left)
    {
        UserData user = new UserData { Experience = exp };
        Assert.Equal(level, user.Level);
        Assert.Equal(required, user.RequiredExperience(out int leftOut));
        Assert.Equal(left, leftOut);
    }

    /// <summary>
    /// Tier 1 costs 100 and then 115, so 215 experience lands exactly on level 3. At tier 2, 199
    /// experience is still level 1. Any experience at tier 0 gives level 0, and a very large amount
    /// stops at 30.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0)]
    [InlineData(1, 215, 3)]
    [InlineData(2, 199, 1)]
    [InlineData(1, 10000000, 30)]
    public void EnemyLevelFromTierAndExperience(int tier, int exp, int level)
    {
        CharacterConstruct enemy = new CharacterConstruct(false, 0, tier, exp, new List<int> { 0 }, 0);
        Assert.Equal(level, enemy.CharacterLevel);
    }

    /// <summary>
    /// At tier 1, 130 experience spends 100 on level 1 and then needs 115, leaving 30. At tier 0
    /// nothing is spent, so all 130 remain.
    /// </summary>
    [Theory]
    [InlineData(1, 115, 30)]
    [InlineData(0, 0, 130)] // locked: no requirement, and the loop ends
    public void EnemyRequiredExperienceGivesTheRemainder(int tier, int required, int left)
    {
        CharacterConstruct enemy = new CharacterConstruct(false, 0, tier, 130, null, 0);
        Assert.Equal(required, enemy.RequiredExperience(out int leftOut));
        Assert.Equal(left, leftOut);
    }

    /// <summary>
    /// Units of tiers 2 and 3 in a six-slot array give a formation Cost of 5. After Clear the cost
    /// is 0.
    /// </summary>
    [Fact]
    public void FormationCostLookupAndSwap()
    {
        FormationData formation = new FormationData { units = new CharacterConstruct[6] };
        formation.units[1] = new CharacterConstruct(true, 3, 2, 0, null, 0);
        formation.units[4] = new CharacterConstruct(true, 0, 3, 0, null, 0);
        Assert.Equal(5, formation.Cost);

        // MemberExist matches by character ID and ignores tier: a tier-1 probe finds the tier-2
        // unit with ID 3 at slot 1. A miss reports index -1.
        Assert.True(formation.MemberExist(new CharacterConstruct(true, 3, 1, 0, null, 0), out int index));
        Assert.Equal(1, index);
        // An empty default slot is no ally, so ID 0 matches only the placed unit.
        Assert.True(formation.MemberExist(new CharacterConstruct(true, 0, 1, 0, null, 0), out index));
        Assert.Equal(4, index);
        Assert.False(formation.MemberExist(new CharacterConstruct(true, 5, 1, 0, null, 0), out index));
        Assert.Equal(-1, index);

        // MoveMember swaps the two slots, so IDs 3 and 0 trade places between slots 1 and 4.
        formation.MoveMember(1, 4);
        Assert.Equal(0, formation.units[1].CharacterID);
        Assert.Equal(3, formation.units[4].CharacterID);
        formation.Clear();
        Assert.Equal(0, formation.Cost);
    }

    /// <summary>
    /// 3725 seconds is 1 hour, 2 minutes and 5 seconds. Hours are not capped at two digits, so
    /// 360000 seconds gives 100.
    /// </summary>
    [Theory]
    [InlineData(3725, "01:02:05")]
    [InlineData(360000, "100:00:00")]
    public void TimeFormat(int seconds, string text)
    {
        Assert.Equal(text, GameConfiguration.TimeFormat(seconds));
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void StatusIsSuccessOnlyAboveZero(int status, bool success)
    {
        // The integer is cast straight to ResponseStatus. 1 counts as success and 0 does not.
        Assert.Equal(success, CommonTypesUtil.StatusIsSuccess((ResponseStatus)status));
    }
}
