/*
 * Runs first start, the town display, the back key, audio and save and reset through UI commands.
 * EnterGame acts as a new run on the same save folder and reloads the profile from disk.
 * AssertFreshUnits states what a fresh profile holds: units 0, 1 and 3 at tier 1, all others at 0,
 * and no ally in any formation. Tests that save and then call EnterGame rely on SaveUserData
 * having written playerInfo.dat first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// First run and profile, settings and sound; the profile rules they rest on.
public class ProfileTests : GameFixture
{
    static GameManager Game => GameManager.Instance;

    /// <summary>
    /// Null while no clip is set.
    /// </summary>
    static string Music => Find("BGMHandler").GetComponent<AudioSource>().clip?.name;

    static void AssertFreshUnits(UserData user)
    {
        int[] owned = user.UnitData.units.Select(u => u.Tier).ToArray();
        Assert.Equal(new[] { 1, 1, 0, 1, 0, 0, 0, 0 }, owned);
        Assert.All(user.FormationData.formations, f => Assert.DoesNotContain(f.units, u => u.IsAlly));
    }

    [Fact]
    public void FirstRunCreatesTheProfileWhichALaterRunShowsInTown()
    {
        EnterGame();
        Assert.True(Find("UserCreationPanel").activeSelf);
        AssertFreshUnits(Game.user);

        // The field is typed twice, and the last value, Bob, becomes the nickname.
        Run("type UserCreationPanel/NicknameField Bo", "type UserCreationPanel/NicknameField Bob", "tap UserCreationPanel/Done", "wait 0.5");
        Assert.True(File.Exists(Path.Combine(SaveDir, "playerInfo.dat")));
        Assert.Null(Find("UserCreationPanel"));
        Assert.NotNull(Find("Tutorial(Clone)/Step1"));

        (Game.user.Experience, Game.user.Gold, Game.user.FreeCrystals, Game.user.PaidCrystals) = (250, 70, 5, 3);
        (Game.user.Shards, Game.user.Energy, Game.user.BasicTutorial) = (12, 9, true);
        Game.SaveUserData();

        string town = EnterGame() + Run("show"); // a later run on the same save folder
        Assert.Null(Find("UserCreationPanel"));
        Assert.Null(Find("Tutorial(Clone)"));
        // Crystals shows free plus paid crystals: 5 + 3 = 8.
        foreach (string line in new[] { "UserInfo/Nickname = Bob", "UserInfo/Level = lv 3", "Gold = 70", "Crystals = 8", "Shards = 12", "Energy = 9" })
            Assert.Contains("BaseCanvas/MainBasePanel/TopBar/" + line, town);
    }

    [Fact]
    public void BackKeyClosesTheLastPanelThenAsksToQuit()
    {
        NewProfile();
        Run("tap BaseCanvas/MainBasePanel/TopBar/UserInfo");
        Assert.NotNull(Find("FrontCanvas/UserInfoPanel"));

        // The first escape only closes the open panel. The quit panel comes with the next one.
        Run("key escape");
        Assert.Null(Find("FrontCanvas/UserInfoPanel"));
        Assert.Null(Find("FrontCanvas/QuitPanel"));

        Run("key escape");
        Assert.NotNull(Find("FrontCanvas/QuitPanel"));
        Run("tap FrontCanvas/QuitPanel/Yes");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void SlidersSetTheVolumesAndMusicFollowsTheGame()
    {
        NewProfile();
        Run("wait 3");
        Assert.Equal("TownLoop", Music);

        // A slider value goes to the configuration and to every audio source, including all
        // sources on BattleFeedback.
        Run("tap BaseCanvas/MainBasePanel/TopBar/Settings", "slide FrontCanvas/SettingsPanel/BGM 0.5", "slide FrontCanvas/SettingsPanel/SFX 0.25");
        Assert.Equal(0.5f, GameConfiguration.BGMVolume);
        Assert.Equal(0.25f, GameConfiguration.SFXVolume);
        Assert.Equal(0.5f, Find("BGMHandler").GetComponent<AudioSource>().volume);
        Assert.Equal(0.25f, Find("SFXHandler").GetComponent<AudioSource>().volume);
        Assert.All(Find("BattleFeedback").GetComponents<AudioSource>(), s => Assert.Equal(0.25f, s.volume));
        Run("key escape");

        AudioSource source = Find("BGMHandler").GetComponent<AudioSource>();
        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield");
        Assert.Equal("TownLoop", Music);
        // Just after the tap the town music is still playing, fading below the set 0.5.
        Assert.InRange(source.volume, 0.01f, 0.25f);
        Run("wait 1");
        Assert.Equal("PreBattleIntro", Music);
        // The intro plays once. The loop that follows plays at about the set 0.5.
        Assert.False(source.loop);
        Run("wait 2");
        Assert.Equal("PreBattleLoop", Music);
        Assert.True(source.loop && source.isPlaying);
        Assert.Equal(0.5f, source.volume, 0.05f);
        // Slot 0 is given unit 0 so the Battle button can start a stage.
        Game.user.FormationData.formations[0].units[0] = Game.user.UnitData.units[0]; // a one-unit formation
        Run("tap FormationCanvas/BottomBar/Battle", "wait 4");
        Assert.Equal("BattleLoop", Music);
        Game.battleManager.FinishStage(false); // the battle lost (BattleTests play battles)
        Run("wait 3");
        Assert.Equal("FinishLoop", Music);
        Assert.False(source.loop);
        Run("tap BattleCanvas/FinishLosePanel/Town", "wait 3");
        Assert.Equal("TownLoop", Music);
    }

    [Fact]
    public void SavedProfileRoundTripsWithItsUnitsAndFormations()
    {
        NewProfile();
        CharacterConstruct[] units = Game.user.UnitData.units;
        // Unit 3 gets tier 2, experience 140, owned costumes 0 and 1, and uses costume 1.
        units[3] = new CharacterConstruct(true, 3, 2, 140, new List<int> { 0, 1 }, 1);
        units[5].Tier = 1;
        Game.user.FormationData.formations[2].units[4] = units[3];
        Game.SaveUserData();

        EnterGame();
        CharacterConstruct[] loaded = Game.user.UnitData.units;
        Assert.Equal(new[] { 1, 1, 0, 2, 0, 1, 0, 0 }, loaded.Select(u => u.Tier));
        Assert.Equal((140, 1), (loaded[3].CharacterExperience, loaded[3].UsedCostume));
        Assert.Equal(new[] { 0, 1 }, loaded[3].OwnedCostume);
        FormationData formation = Game.user.FormationData.formations[2];
        Assert.Equal(6, formation.units.Length);
        // The formation stores its own copy of the unit's fields, which read back as ally, id 3,
        // tier 2.
        Assert.Equal((true, 3, 2), (formation.units[4].IsAlly, formation.units[4].CharacterID, formation.units[4].Tier));
        Assert.Equal(1, formation.units.Count(u => u.IsAlly));
    }

    [Fact]
    public void ResetGivesAFreshProfile()
    {
        NewProfile();
        (Game.user.Gold, Game.user.Experience) = (500, 300);
        Game.user.UnitData.units[6].Tier = 2;
        Game.user.FormationData.formations[0].units[0] = Game.user.UnitData.units[0];
        Game.SaveUserData();

        Run("tap BaseCanvas/MainBasePanel/TopBar/Settings", "tap FrontCanvas/SettingsPanel/Reset");
        Assert.Null(Find("BaseCanvas"));
        Assert.Null(Find("FrontCanvas/SettingsPanel"));
        Assert.True(Find("UserCreationPanel").activeSelf);
        // Reset clears the nickname to null and zeroes the currencies and tutorial flag before the
        // creation panel opens.
        Assert.Equal((null, 0, 0, false), (Game.user.PlayerNickname, Game.user.Gold, Game.user.Experience, Game.user.BasicTutorial));
        AssertFreshUnits(Game.user);

        Run("type UserCreationPanel/NicknameField Ann", "tap UserCreationPanel/Done");
        EnterGame();
        // The new nickname is saved and a later run loads it with gold still at 0.
        Assert.Equal(("Ann", 0), (Game.user.PlayerNickname, Game.user.Gold));
        AssertFreshUnits(Game.user);
    }
}
