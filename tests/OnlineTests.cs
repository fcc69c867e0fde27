/*
 * Checks what the game writes to the console while online reporting is on, by swapping Console.Out
 * in Logged, then touches the tap logger, the icon preview and SetTown. The battle helpers come
 * from ItemTests. The test changes the static OnlineHandler.SignedIn and sets it back to true
 * before it goes on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Online reports and the small parts: ClickTest, IconPreview, the town environment.
public class OnlineTests : GameFixture
{
    /// <summary>What the game logs while a call made by the test runs.</summary>
    static string Logged(Action a)
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        // The old writer is restored even if the action throws.
        try { a(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    static string Kill(Character c) => Logged(() => c.TakeDamage(100000, false, false));

    [Fact]
    public void KillsWhileSignedInAreRecordedAndTheFinishReportsThePlayTime()
    {
        NewProfile();
        Assert.True(OnlineHandler.SignedIn);
        ItemTests.StartBattleWithAnAlly();
        Vector3 at = new Vector3(-90, -2, 0);

        OnlineHandler.SignedIn = false;
        // While signed out a kill records no event.
        Assert.DoesNotContain("IncrementEvent", Kill(ItemTests.Enemy(0, at)));
        OnlineHandler.SignedIn = true;
        Assert.Contains("IncrementEvent: ACHIEVEMENT_ID_MINION_KILL", Kill(ItemTests.Enemy(0, at)));
        Assert.Contains("IncrementEvent: ACHIEVEMENT_ID_BOSS_KILL", Kill(ItemTests.Enemy(6, at, boss: true)));

        // The waves come and fall until the stage is won.
        string log = string.Empty;
        // Up to 60 rounds: each waits 2 s and then kills all enemies, collecting both logs until
        // the win panel shows.
        for (int i = 0; i < 60 && Find("BattleCanvas/FinishWinPanel") == null; i++)
            log += Run("wait 2") + Logged(() => BattleManager.Instance.enemies.ToList().ForEach(e => e.TakeDamage(100000, false, false)));
        var playTime = TimeSpan.Parse(Text("BattleCanvas/FinishWinPanel/PlayTime"));
        // The score is the play time in whole seconds, so a shown 00:01:05 expects 65.
        Assert.Contains($"Social.ReportScore: {(int)playTime.TotalSeconds} to ", log);
    }

    [Fact]
    public void ATapOnTheTownIsLoggedTheIconsArePreviewedAndSetTownPlacesATown()
    {
        NewProfile();
        // The main camera needs a Physics2DRaycaster for the tap to reach the ForeGround collider.
        Assert.NotNull(Camera.main.GetComponent<Physics2DRaycaster>());
        Assert.Contains("Clicked: ForeGround", Run("tap Town/ForeGround"));

        Run("tap BaseCanvas/MainBasePanel/TopBar/UserInfo");
        Transform icons = Find("FrontCanvas/UserInfoPanel/Icons").transform;
        Sprite[] expected = GameManager.Instance.gameConfig.resourceIcon;
        Assert.NotEmpty(expected);
        // The icons appear in the same order as gameConfig.resourceIcon.
        Assert.Equal(expected, Enumerable.Range(0, icons.childCount).Select(i => icons.GetChild(i).GetComponent<Image>().sprite));

        GameManager.Instance.SetTown(Example.Prefabs.Get("ForestBattleground"));
        // The new town is placed under the scene's Town object.
        Assert.Equal(Find("Town").transform, GameManager.Instance.Town.transform.parent);
    }
}
