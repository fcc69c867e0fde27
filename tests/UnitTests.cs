/*
 * Tests the unit screens through scene commands: listing allies, paging and meeting unlock
 * requirements, pouring shards into levels and promoting. It also calls the underlying level,
 * requirement, stat, talent and cost rules directly. Tests set up state by writing to the user's
 * owned units array rather than playing through the game. Persistence is checked by entering the
 * game again and reading that array.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Units, unlocking, upgrading; then the rules they rest on.
public class UnitTests : GameFixture
{
    /// <summary>
    /// Repeated clones are addressed by an [n] suffix. Up is a path prefix that the upgrade
    /// controls are appended to.
    /// </summary>
    const string Item = "BaseCanvas/UnitPanel/CharacterList/CharacterItem(Clone)", Up = "BaseCanvas/UnitPanel/Upgrade/";
    const string Units = "tap BaseCanvas/MainBasePanel/BottomBar/Units", Close = "tap BaseCanvas/UnitPanel/Header/Close";

    /// <summary>
    /// This reads the live array of the current user, so the tests' writes take effect at once.
    /// </summary>
    static CharacterConstruct[] Owned => GameManager.Instance.user.UnitData.units;

    [Fact]
    public void UnitPanelListsAlliesAndShowsTheChosenOnesDetails()
    {
        NewProfile();
        // Owning costume 1 ahead of time makes that costume item show Equip.
        Owned[3].OwnedCostume.Add(1);
        Run(Units);
        // Eight allies are listed and the first is selected by default. Ally 2 is still locked, so
        // it shows ??? and an unlocker.
        Assert.Equal(8, Find("BaseCanvas/UnitPanel/CharacterList").transform.childCount);
        Assert.True(Find(Item + "[0]/Highlight").activeSelf);
        Assert.Equal("???", Text(Item + "[2]/Name"));
        Assert.NotNull(Find(Item + "[2]/CharacterUnlocker(Clone)"));
        Assert.Equal("326", Text("BaseCanvas/UnitPanel/Stats/Health"));

        // At tier 3 the selected ally shows power 35 and exactly two talents.
        Run("tap " + Item + "[3]", "tap BaseCanvas/UnitPanel/Tiers/Tier3");
        Assert.Equal("35", Text("BaseCanvas/UnitPanel/Stats/Power"));
        Assert.StartsWith("A scholar of fire", Text("BaseCanvas/UnitPanel/Story"));
        Assert.Equal("Focus", Text("BaseCanvas/UnitPanel/Talents/TalentItem(Clone)[1]/Name"));
        Assert.Null(Find("BaseCanvas/UnitPanel/Talents/TalentItem(Clone)[2]"));
        Assert.Equal("Equip", Text("BaseCanvas/UnitPanel/Costumes/CostumeItem(Clone)[1]/Equip/Price"));
    }

    [Fact]
    public void UnlockingPagesRequirementsAndUnlocksWhenMetReportingTheFifth()
    {
        NewProfile();
        // The Acolyte's three requirements first: the Lancer's five still page on.
        Run(Units, "tap " + Item + "[2]/CharacterUnlocker(Clone)", "tap BaseCanvas/UnlockingPanel/Header/Close");
        // After two Next presses the last page has no Next button. Previous brings Next back and
        // keeps itself shown.
        Run("tap " + Item + "[5]/CharacterUnlocker(Clone)", "tap BaseCanvas/UnlockingPanel/Next", "tap BaseCanvas/UnlockingPanel/Next");
        Assert.Equal("Wizard", Text("BaseCanvas/UnlockingPanel/Requirement1/Name"));
        Assert.NotNull(Find("BaseCanvas/UnlockingPanel/Requirement3"));
        Assert.Null(Find("BaseCanvas/UnlockingPanel/Next"));
        Run("tap BaseCanvas/UnlockingPanel/Previous");
        Assert.NotNull(Find("BaseCanvas/UnlockingPanel/Next"));
        Assert.NotNull(Find("BaseCanvas/UnlockingPanel/Previous"));
        // Ally 2 has no Unlock button while its requirements are unmet.
        Assert.Null(Find(Item + "[2]/CharacterUnlocker(Clone)/Unlock"));

        // Raising allies 0 and 1 meets the Acolyte's requirements. Closing and reopening the panel
        // rebuilds the list, so the Unlock button appears.
        Owned[0].CharacterExperience = Owned[1].CharacterExperience = 1000;
        Run("tap BaseCanvas/UnlockingPanel/Header/Close", Close, Units);
        // The returned text is searched for calls. The Acolyte unlock reports no progress, but
        // unlocking ally 4 calls Social.ReportProgress.
        Assert.DoesNotContain("ReportProgress", Run("tap " + Item + "[2]/CharacterUnlocker(Clone)/Unlock"));
        Assert.Equal("Acolyte", Text(Item + "[2]/Name"));
        Assert.Contains("Social.ReportProgress", Run("tap " + Item + "[4]/CharacterUnlocker(Clone)/Unlock"));

        EnterGame();
        Assert.Equal(1, Owned[4].Tier);
    }

    [Fact]
    public void HoldingLevelPoursShardsAndLevelThirtyPromotes()
    {
        NewProfile();
        GameManager.Instance.user.Shards = 100000;
        // Holding LevelUp for five seconds moves shards into experience one for one, so shards
        // plus experience stays at 100000.
        Run(Units, "down " + Up + "LevelUp", "wait 5", "up " + Up + "LevelUp");
        int exp = Owned[0].CharacterExperience;
        Assert.True(Owned[0].CharacterLevel > 3);
        Assert.Equal(100000, GameManager.Instance.user.Shards + exp);
        EnterGame();
        Assert.Equal(exp, Owned[0].CharacterExperience);

        GameManager.Instance.user.Shards = 10000000;
        Owned[0].CharacterExperience = 80000;
        // From 80000 experience with ample shards, holding LevelUp stops at level 30 with no
        // experience left over. The top bar shows the reduced shard count.
        Run(Units, "down " + Up + "LevelUp", "wait 20");
        Assert.Equal(30, Owned[0].CharacterLevel);
        Assert.Equal(GameManager.Instance.user.Shards.ToString(), Text("BaseCanvas/MainBasePanel/TopBar/Shards"));
        Owned[0].RequiredExperience(out int left);
        Assert.Equal(0, left);
        Assert.Equal("PROMOTION", Text(Up + "Status"));
        // Promote raises the tier to 2 and resets experience to 0. Both values persist after
        // reload.
        Run("tap " + Up + "Promote");
        Assert.Equal(2, Owned[0].Tier);
        Assert.Equal(0, Owned[0].CharacterExperience);
        EnterGame();
        Assert.Equal(2, Owned[0].Tier);

        Owned[0].Tier = 3;
        Owned[0].CharacterExperience = 10000000;
        // At tier 3 Promote does nothing and the status reads MAXED.
        Run(Units, "tap " + Up + "Promote");
        Assert.Equal("MAXED", Text(Up + "Status"));
        Assert.Equal(3, Owned[0].Tier);
    }

    [Fact]
    public void LevelRequirementStatAndTalentRules()
    {
        NewProfile();
        // Ally level: locked, counted from experience, and read as 30 below the owned tier.
        Assert.Equal(0, new CharacterConstruct(true, 2, 0, 0, null, 0).CharacterLevel);
        Assert.Equal(2, new CharacterConstruct(true, 0, 1, 100, null, 0).CharacterLevel);
        Owned[0].Tier = 2;
        Assert.Equal(30, new CharacterConstruct(true, 0, 1, 0, null, 0).CharacterLevel);

        // Requirement (Acolyte: Guard tier 1 level 5; Enchanter: Wizard tier 2): a higher tier is clamped and passes.
        CharacterRequirement guard = GameManager.Instance.gameLibrary.GetCharacterData(2, true).CharacterRequirement[0];
        CharacterRequirement wizard = GameManager.Instance.gameLibrary.GetCharacterData(7, true).CharacterRequirement[0];
        // The Guard at tier 2 passes a tier-1 requirement. Dropping it to tier 1 fails. The Wizard
        // with huge experience still fails a tier-2 requirement.
        Assert.True(guard.RequirementMet);
        Owned[0].Tier = 1;
        Assert.False(guard.RequirementMet);
        Owned[3].CharacterExperience = 10000000;
        Assert.False(wizard.RequirementMet);

        // Stats: growth by level × tier, talent modifier, evasion and critical replaced when positive.
        GameLibrary lib = GameManager.Instance.gameLibrary;
        // A tier-2 ally 0 has 332 health, 10 defense and 5 evasion. Ally 4 at tier 2 gets 35
        // evasion, and ally 3 at tier 3 gets 25 critical.
        BaseCharacterStat s = lib.GetBaseStat(new CharacterConstruct(true, 0, 2, 0, null, 0));
        Assert.Equal(332f, s.Health);
        Assert.Equal(10f, s.Defense);
        Assert.Equal(5f, s.Evasion);
        Assert.Equal(35f, lib.GetBaseStat(new CharacterConstruct(true, 4, 2, 0, null, 0)).Evasion);
        Assert.Equal(25f, lib.GetBaseStat(new CharacterConstruct(true, 3, 3, 0, null, 0)).Critical);

        // Talent modifier: the last talent on a stat wins; a trait talent switches the Lancer's base trait off.
        Assert.Equal(1.5f, new CharacterConstruct(true, 0, 3, 0, null, 0).TalentModifier.Defense);
        Assert.True(new CharacterConstruct(true, 5, 2, 0, null, 0).TalentModifier.BaseTraits.CriticalKnockback);
        Assert.False(new CharacterConstruct(true, 5, 3, 0, null, 0).TalentModifier.BaseTraits.CriticalKnockback);
        Assert.True(new CharacterConstruct(true, 4, 1, 0, null, 0).TalentModifier.BaseTraits.Timid);

        // Cost: tier × 10 plus ManaCost talents.
        Assert.Equal(10, new CharacterConstruct(true, 0, 1, 0, null, 0).Cost);
        Assert.Equal(7, new CharacterConstruct(true, 4, 1, 0, null, 0).Cost);
        Assert.Equal(25, new CharacterConstruct(true, 7, 2, 0, null, 0).Cost);

        // Active talents by tier digit in the requirement text.
        Assert.Empty(new CharacterConstruct(true, 0, 1, 0, null, 0).ActiveTalents);
        Assert.Equal(new[] { "Skittish", "Cheap Shot" }, new CharacterConstruct(true, 4, 1, 0, null, 0).ActiveTalents.Select(t => t.TalentName));
        Assert.Equal(new[] { "Shadow Step", "Cheap Shot" }, new CharacterConstruct(true, 4, 2, 0, null, 0).ActiveTalents.Select(t => t.TalentName));
    }
}
