/*
 * Plays whole battles and survival stages through the UI command runner (Run with tap, wait and
 * key commands, plus Find, Text and Interactable), then checks single Character rules on units
 * built directly by Unit. Every test calls StartBattle first. It gives a new profile, a formation
 * of three owned units and a running stage, so the spawn buttons and the BattleManager singleton
 * hold live state. Unit and Get use reflection to overwrite stats and to read private fields. All
 * tests share the singletons through B and G, so each one resets the profile before it changes
 * anything.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Battles and survival stages, then the rules the battle rests on.
public class BattleTests : GameFixture
{
    /// <summary>
    /// Res is the prefix of every battle control path; Spawn + n addresses spawn button n, and
    /// buttons 1 to 3 stand for the three formation slots StartBattle fills.
    /// </summary>
    const string Res = "BattleCanvas/BattleResources/", Spawn = Res + "Allies/Spawn";
    static BattleManager B => BattleManager.Instance;
    static GameManager G => GameManager.Instance;

    // The Battlefield stage (or another) with Guard, Hunter and Wizard in the formation.
    void StartBattle(bool survival = false)
    {
        NewProfile();
        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 1");
        // This replaces the stage only after the battlefield screen has opened and before Battle
        // is tapped, so the battle uses the first stage of the first chapter of special campaign 0
        // instead.
        if (survival) G.ActiveStageData = G.gameLibrary.CampaignLibrary.SpecialCampaignData[0].chapterData[0].stageData[0];
        // On a new profile units 0, 1 and 3 are the ones at tier 1 (see
        // ProfileTests.AssertFreshUnits), so they fill formation slots 0, 1 and 2.
        int[] owned = { 0, 1, 3 };
        for (int i = 0; i < 3; i++) G.formationManager.ActiveFormation.SetMember(i, G.user.UnitData.units[owned[i]]);
        Run("tap FormationCanvas/BottomBar/Battle");
    }

    // A unit on the field; stats replace the library's where given (evasion 0 keeps the rules repeatable).
    static Character Unit(bool ally, int id, float x = -80f, float health = 100, float defense = 0, float power = 10, CharacterTraits traits = default)
    {
        // The construct arguments are ally flag, character id, tier 1, experience 0, owned
        // costumes {0} and used costume 0, in the order ProfileTests builds one.
        var cc = new CharacterConstruct(ally, id, 1, 0, new System.Collections.Generic.List<int> { 0 }, 0);
        // The prefab is looked up from the construct and placed at (x, -2, 0), the same height the
        // other tests use for units on the field.
        var c = Object.Instantiate(G.gameLibrary.GetCharacterData(cc).CharacterPrefab, new Vector3(x, -2, 0), Quaternion.identity).GetComponent<Character>();
        c.Init(cc);
        // This runs after Init, so it overrides the library stats. The sixth argument is the one
        // the dodger test raises to 100.
        typeof(Character).GetProperty("BaseStat").SetValue(c, new BaseCharacterStat(health, power, defense, 1, 1, 0, 0, 2, traits));
        // Health is written separately so the unit starts full at the given value and not at the
        // library's.
        typeof(Character).GetProperty("Health").SetValue(c, health);
        return c;
    }

    /// <summary>
    /// It only finds private fields declared on the object's own runtime type. A missing field
    /// gives a null FieldInfo and throws here.
    /// </summary>
    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    [Fact]
    public void BattleStartsSpawnsFightsWinsPausesRetriesAndAbandons()
    {
        StartBattle();
        // At the start mana is 0 and the first mana upgrade costs 20. Spawn 4 has no formation
        // unit behind it, so it is not interactable.
        Assert.Equal(0, B.Mana);
        Assert.Equal("20", Text(Res + "ManaUpgrade/Cost"));
        Assert.True(Interactable(Spawn + "1") && Interactable(Spawn + "3"));
        Assert.False(Interactable(Spawn + "4"));

        // After 12 s the first wave holds one enemy and enough mana has built up for a Guard.
        Run("wait 12");
        Assert.Equal(1, B.waveHandler.CurrentWave);
        Assert.Single(B.enemies);
        int mana = B.Mana;
        Run("tap " + Spawn + "1");
        Assert.IsType<Guard>(Assert.Single(B.allies));
        // A Guard spawn costs exactly 10 mana.
        Assert.Equal(mana - 10, B.Mana);

        // Pause sets timeScale to 0. Escape resumes and closes the panel, and Speed then doubles
        // the scale to 2.
        Run("tap BattleCanvas/Utility/Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Find("BattleCanvas/PausePanel"));
        Run("key escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find("BattleCanvas/PausePanel"));
        Run("tap BattleCanvas/Utility/Speed");
        Assert.Equal(2f, Time.timeScale);

        // Currencies and the save file bytes are taken before the fight, so the reward and the new
        // save can be compared afterwards.
        int gold = G.user.Gold, shards = G.user.Shards;
        byte[] saved = File.ReadAllBytes(Path.Combine(SaveDir, "playerInfo.dat"));
        // This allows at most 60 rounds of spawning all three units and waiting 2 s, about 120 s
        // of play, and stops as soon as the stage finishes.
        for (int t = 0; t < 60 && !B.StageFinished; t++)
            Run("tap " + Spawn + "1", "tap " + Spawn + "2", "tap " + Spawn + "3", "wait 2");
        Run("wait 4", "tap BattleCanvas/FinishWinPanel/Skip", "wait 2");
        // The finish sets timeScale back to 1 even though Speed had left it at 2.
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(Find("BattleCanvas/FinishWinPanel/Town"));
        Assert.True(G.user.Gold > gold && G.user.Shards > shards && G.user.Experience > 0);
        Assert.NotEqual(saved, File.ReadAllBytes(Path.Combine(SaveDir, "playerInfo.dat")));

        // Retry restarts the same stage with no panel and no allies left over.
        Run("tap BattleCanvas/FinishWinPanel/Retry");
        Assert.False(B.StageFinished);
        Assert.Null(Find("BattleCanvas/FinishWinPanel"));
        Assert.Empty(B.allies);
        // Abandon finishes the stage and removes the battle resources from the canvas.
        Run("tap BattleCanvas/Utility/Pause", "tap BattleCanvas/PausePanel/Abandon", "wait 2");
        Assert.True(B.StageFinished);
        Assert.Null(Find("BattleCanvas/BattleResources"));

        // No defence: the first enemy at the gate spends the shield, the next one loses the stage.
        G.LoadStage();
        // LoadStage starts again with no allies spawned. The loop waits up to 80 s for the first
        // enemy to be rooted at the gate.
        for (int t = 0; t < 80 && !B.enemies.Any(e => e.CurrentState == CharacterState.Rooted); t++) Run("wait 1");
        Assert.NotEmpty(B.enemies);
        // Every enemy present must be rooted, not only the first one to arrive.
        Assert.All(B.enemies, e => Assert.Equal(CharacterState.Rooted, e.CurrentState));
        Assert.False(B.StageFinished);
        // With the shield spent, the next enemy at the gate ends the stage within at most 120 s,
        // and the lose panel appears.
        for (int t = 0; t < 60 && !B.StageFinished; t++) Run("wait 2");
        Run("wait 1");
        Assert.NotNull(Find("BattleCanvas/FinishLosePanel/Retry"));
    }

    [Fact]
    public void SurvivalGrowsWavesWithBossMusicUntilTheGateFallsAndPays()
    {
        // The survival stage is chosen through StartBattle(true). bgm's private nowPlaying index
        // is read by reflection.
        StartBattle(true);
        var bgm = G.bGMHandler;
        bool music = false, boss = false;
        // Clearing the field lets the steps run on; the tenth brings a boss and its music.
        for (int t = 0; t < 400 && B.waveHandler.CurrentWave < 11; t++)
        {
            Run("wait 0.5");
            // These flags only latch on: music records whether nowPlaying ever reached 3, and boss
            // records whether any enemy of id 6 or above appeared.
            music |= Get<int>(bgm, "nowPlaying") == 3;
            boss |= B.enemies.Any(e => e.Construct.CharacterID >= 6);
            // Every other step, once per second, all enemies take 1e6 damage. The loop walks a
            // copy, so the list may change while they die.
            if (t % 2 == 0) foreach (var e in B.enemies.ToList()) e.TakeDamage(1e6f, false, false);
        }
        Assert.True(music && boss);
        // Once past the boss waves, nowPlaying must be back at 2.
        Assert.Equal(2, Get<int>(bgm, "nowPlaying"));
        int gold = G.user.Gold;
        // Killing stops here, so enemies reach the gate. Even so the stage ends on the win panel
        // and pays gold.
        for (int t = 0; t < 200 && !B.StageFinished; t++) Run("wait 2");
        Run("wait 4", "tap BattleCanvas/FinishWinPanel/Skip", "wait 2");
        Assert.NotNull(Find("BattleCanvas/FinishWinPanel/Town"));
        Assert.True(G.user.Gold > gold);
    }

    [Fact]
    public void TakeDamageMissesClampsAndKnocksBackOnCriticals()
    {
        StartBattle();
        var dodger = Unit(false, 0);
        // The sixth stat raised to 100 makes every hit miss, so 50 damage leaves health at 100.
        typeof(Character).GetProperty("BaseStat").SetValue(dodger, new BaseCharacterStat(100, 10, 0, 1, 1, 100, 0, 2, default));
        dodger.TakeDamage(50, false, false);
        Assert.Equal(100, dodger.Health);

        var c = Unit(false, 0, defense: 5);
        c.TakeDamage(4, false, false);           // below defense (5 times boon 1): never heals
        Assert.Equal(100, c.Health);
        c.TakeDamage(16, false, false);
        // 16 - 5 defense = 11, so health goes from 100 to 89.
        Assert.Equal(89, c.Health);
        c.TakeDamage(16, true, true);            // doubled, and a critical knockback roots
        // (16 × 2) - 5 = 27, so health goes from 89 to 62.
        Assert.Equal(62, c.Health);
        Assert.Equal(CharacterState.Rooted, c.CurrentState);
        var big = Unit(false, 0);
        // Overkill clamps health at 0 instead of going negative and sets the Dead state.
        big.TakeDamage(10000, false, false);
        Assert.Equal(0, big.Health);
        Assert.Equal(CharacterState.Dead, big.CurrentState);
    }

    [Fact]
    public void BoonsRefreshWithoutStackingAndPoisonAndRegenerationTick()
    {
        StartBattle();
        var c = Unit(false, 0);
        // Key "k" adds 0.5 to power for 1 s, giving 1.5.
        c.BoonStat(StatType.Power, "k", 0.5f, 1f);
        Run("wait 0.7");
        // The same key again at 0.7 s refreshes the duration instead of stacking to 2.0. The boon
        // now ends near 1.7 s, so it still holds at 1.4 s and is gone by 1.9 s.
        c.BoonStat(StatType.Power, "k", 0.5f, 1f);
        Assert.Equal(1.5f, c.BoonedPower);
        Run("wait 0.7");
        Assert.Equal(1.5f, c.BoonedPower);
        Run("wait 0.5");
        Assert.Equal(1f, c.BoonedPower);

        c.Poison(11, 3f, "p");                    // 11 - 0 a tick at 0, 1 and 2 s
        Run("wait 3.5");
        // 100 - 3 × 11 = 67.
        Assert.Equal(67, c.Health);
        c.Regeneration(4, 3f, "r");
        Run("wait 3.5");
        // Three ticks of 4 give 67 + 12 = 79.
        Assert.Equal(79, c.Health);
        // A unit with only the fifth trait flag set takes no poison damage.
        var immune = Unit(false, 0, traits: new CharacterTraits(false, false, false, false, true, false));
        immune.Poison(11, 3f, "p");
        Run("wait 1");
        Assert.Equal(100, immune.Health);
    }

    [Fact]
    public void RootIsNeverShortenedAndHoldsTheStateLikeFleeing()
    {
        StartBattle();
        var c = Unit(false, 0);
        // The later 1 s root does not shorten the 3 s one, and SetState(Moving) is ignored while
        // the unit is rooted.
        c.Root(3f, false);
        c.Root(1f, false);
        c.SetState(CharacterState.Moving);
        Run("wait 2");
        Assert.Equal(CharacterState.Rooted, c.CurrentState);
        Run("wait 1.5");
        Assert.NotEqual(CharacterState.Rooted, c.CurrentState);
        // With the third trait flag a plain root has no effect, but a root whose second argument
        // is true applies anyway.
        var immune = Unit(false, 0, traits: new CharacterTraits(false, false, true, false, false, false));
        immune.Root(3f, false);
        Assert.NotEqual(CharacterState.Rooted, immune.CurrentState);
        immune.Root(3f, true);
        Assert.Equal(CharacterState.Rooted, immune.CurrentState);

        var timid = Unit(false, 0, traits: new CharacterTraits(true, false, false, false, false, false));
        // With the first trait flag, 1-damage hits (at most 20) drive the unit into Flee.
        for (int i = 0; i < 20 && timid.CurrentState != CharacterState.Flee; i++) timid.TakeDamage(1, false, false);
        Assert.Equal(CharacterState.Flee, timid.CurrentState);
        timid.SetState(CharacterState.Attacking);
        // Flee holds against Attacking, but Dead still overrides it.
        Assert.Equal(CharacterState.Flee, timid.CurrentState);
        timid.SetState(CharacterState.Dead);
        Assert.Equal(CharacterState.Dead, timid.CurrentState);
    }

    [Fact]
    public void GetTargetOrdersByMode()
    {
        StartBattle();
        var near = Unit(false, 0, -75, health: 100, defense: 3, power: 30);
        var mid = Unit(false, 0, -70, health: 200, defense: 1, power: 20);
        var far = Unit(false, 0, -60, health: 300, defense: 2, power: 10);
        // 101 - 1 defense = 100, so mid keeps 100 of 200. Near also has 100 but is at full health.
        mid.TakeDamage(101, false, false);         // half health left
        var me = Unit(true, 0, -80);
        // Target is cleared before each call so one mode's pick cannot carry into the next check.
        void Is(OrderMode m, Character want) { me.Target = null; me.GetTarget(1, m, false); Assert.Same(want, me.Target[0]); }
        Is(OrderMode.Nearest, near);
        Is(OrderMode.Front, near);
        Is(OrderMode.Back, far);
        // Near and mid both hold 100 health, and mid, the only wounded unit, is picked.
        Is(OrderMode.LowestHealthOffense, mid);
        // Near and far are both at full health, and near is expected, not the larger far.
        Is(OrderMode.HighestHealth, near);
        Is(OrderMode.LowestDefense, mid);
        Is(OrderMode.HighestPower, near);
        me.GetTarget(3, OrderMode.Back, false);
        // With three targets in Back mode the order is farthest first: far (-60), mid (-70), near
        // (-75).
        Assert.Equal(new[] { far, mid, near }, me.Target);
        me.targetAlly = true;                      // a lone ally may pick itself
        me.GetTarget(1, OrderMode.Nearest, false);
        Assert.Same(me, me.Target[0]);
    }

    [Fact]
    public void SpawnCapTierCostsAndHeat()
    {
        StartBattle();
        // Stopping the wave handler keeps enemies off the field, so only spawns and upgrades
        // change the counts.
        B.waveHandler.StopAllCoroutines();
        B.AddMana(1000);
        Run("tap " + Spawn + "2");
        // Each spawn raises the shown cost by 1 (11, then 12), and a second later it falls back by
        // 1.
        Assert.Equal("11", Text(Spawn + "2/Cost"));
        Run("tap " + Spawn + "2");
        Assert.Equal("12", Text(Spawn + "2/Cost"));
        Run("wait 1");
        Assert.Equal("11", Text(Spawn + "2/Cost"));
        // The two Hunters plus eight of these ten Guard taps reach the cap of 10 allies. The extra
        // taps spawn nothing, and spawns 1 and 3 turn off.
        for (int i = 0; i < 10; i++) Run("tap " + Spawn + "1");
        Assert.Equal(10, B.allies.Count);
        Assert.False(Interactable(Spawn + "1") || Interactable(Spawn + "3"));

        int mana = B.Mana;
        // The upgrade costs double, 20, 40, 80 and 160, and then show Max.
        foreach (var (cost, next) in new[] { (20, "40"), (40, "80"), (80, "160"), (160, "Max") })
        {
            Run("tap " + Res + "ManaUpgrade");
            mana -= cost;
            // The range allows 1 mana regenerated while the tap runs.
            Assert.InRange(B.Mana, mana, mana + 1);
            Assert.Equal(next, Text(Res + "ManaUpgrade/Cost"));
        }
        // A tap at Max spends nothing. Mana may only rise, by up to 8 in the second waited.
        Run("tap " + Res + "ManaUpgrade", "wait 1");
        Assert.InRange(B.Mana, mana, mana + 8);
        // After the upgrades Spawn1 is offered again although ten allies remain.
        Assert.True(Interactable(Spawn + "1"));

        // With no mana a tap spawns nothing, and the Wizard's cost stays at 10.
        B.AddMana(-B.Mana);
        Run("tap " + Spawn + "3");
        Assert.Equal(10, B.allies.Count);
        Assert.Equal("10", Text(Spawn + "3/Cost"));
    }
}
