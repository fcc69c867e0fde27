/*
 * Drives the campaign lists, the formation screen and the camera through UI commands, then checks
 * the rule that keeps a formation's cost at or below 10. Ids and Open take snapshots of the active
 * formation: the unit id in each of the six slots (-1 when not an ally) and which slots are open
 * for the selected unit. OpenFormation sets owned ranks and opens the unit panel.
 * FormationAtCostTen builds on it the cost 10 formation that the cost tests share. Offered opens a
 * unit's rank selector, reads which of ranks 1 to 3 can be pressed and closes it again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Campaigns, formation, camera; then the formation cost rules.
public class FormationTests : GameFixture
{
    static GameManager Gm => GameManager.Instance;
    static float CamX => Find("Main Camera").transform.position.x;
    static string Slot(int i) => "FormationCanvas/Formation/Slot" + i;
    /// <summary>
    /// The result holds one entry per slot, so an empty formation reads as six -1 values.
    /// </summary>
    static int[] Ids => Gm.formationManager.ActiveFormationUnits.Select(u => u.IsAlly ? u.CharacterID : -1).ToArray();
    static bool[] Open => Gm.formationManager.m_FormationPanel.formationItem.Select(s => s.isActive).ToArray();

    // Owned ranks: Guard 3, Hunter 3, Acolyte 3, Wizard 3, Rogue 2; then the Battlefield button.
    protected void OpenFormation()
    {
        NewProfile();
        // The tiers are set before the battlefield opens, so the unit list and rank selectors are
        // built with these ranks.
        foreach (var (id, tier) in new[] { (0, 3), (1, 3), (2, 3), (3, 3), (4, 2) })
            Gm.user.UnitData.units[id].Tier = tier;
        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 2", "tap FormationCanvas/BottomBar/Unit");
    }

    [Fact]
    public void CampaignsOpenChaptersIntoThePreBattleViewWithStagesAndEnemies()
    {
        NewProfile();
        var lib = Gm.gameLibrary.CampaignLibrary;
        Run("tap BaseCanvas/MainBasePanel/BottomBar/SpecialCampaign", "tap BaseCanvas/CampaignListPanel/List/SpecialCampaignItem(Clone)[1]");
        // The second list item opens special campaign 1, and its first chapter's name must appear
        // in the chapter list.
        Assert.Contains("BaseCanvas/CampaignPanel/Chapters/Chapter(Clone)/Text = " + lib.SpecialCampaignData[1].chapterData[0].chapterName, Run("show"));

        // Two escapes close both campaign panels. Tapping chapter index 1 then opens the
        // pre-battle view.
        Run("key escape", "key escape", "tap BaseCanvas/MainBasePanel/BottomBar/Campaign", "tap BaseCanvas/CampaignPanel/Chapters/Chapter(Clone)[1]", "wait 2");
        var chapter = lib.MainCampaignData.chapterData[1];
        Assert.Same(chapter, Gm.ActiveCampaignChapter);
        Assert.False(Gm.baseCanvas.activeSelf);
        Assert.True(Gm.formationCanvas.activeSelf);
        Assert.NotNull(Find("Battleground/" + chapter.campaignChapterBattleground.name + "(Clone)"));
        Assert.Equal(-103 + 2 * 1920f / 1080, CamX, 3);

        Run("tap FormationCanvas/BottomBar/Stage");
        string show = Run("show");
        // The first stage toggle is on by default.
        Assert.Contains("StageToggle(Clone)[0] [toggle on]", show);
        Assert.Contains("StageToggle(Clone)[1]/Label = " + chapter.stageData[1].stageName, show);
        Run("tap FormationCanvas/StagePanel/Stages/StageToggle(Clone)[1]");
        Assert.Same(chapter.stageData[1], Gm.ActiveStageData);
        var enemies = Find("FormationCanvas/StagePanel/EnemyInfo").transform;
        // The enemy info holds one portrait per wave enemy entry, and the first shows that entry's
        // portrait from EnemyData.
        Assert.Equal(chapter.stageData[1].waveInfo.m_waveEnemy.Length, enemies.childCount);
        Assert.Same(Gm.gameLibrary.CharacterLibrary.EnemyData[chapter.stageData[1].waveInfo.m_waveEnemy[0]].CharacterPortrait,
            enemies.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite);

        // The chosen stage's battle starts from the chapter's formation; abandoning it leads back to town.
        Run("tap FormationCanvas/BottomBar/Unit", "tap " + Slot(1), "tap FormationCanvas/BottomBar/Battle", "wait 1");
        Assert.True(Gm.battleCanvas.activeSelf);
        // The battle takes its possible drops from the stage chosen with the toggle.
        Assert.Same(chapter.stageData[1].possibleDrop, BattleManager.Instance.PossibleDrop);
        Run("tap BattleCanvas/Utility/Pause", "tap BattleCanvas/PausePanel/Abandon", "wait 2", "tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 2");
        // Reopening the battlefield restores special campaign 1's chapter picked at the start, not
        // the main chapter just played.
        Assert.Same(lib.SpecialCampaignData[1].chapterData[0], Gm.ActiveCampaignChapter);
        // There is one character item per unit in UnitData, eight on a new profile.
        Assert.Equal(8, Gm.formationManager.m_CharacterItem.Count);
    }

    [Fact]
    public void FormationPlacesMovesSwapsCancelsAndHoldsToRemove()
    {
        OpenFormation();
        Run("tap " + Slot(1), $"tap {List}[1]", "tap " + Slot(2), "tap " + Slot(3));
        // Guard lands in slot index 0. Hunter is placed at index 1, then moved to index 2 by the
        // following slot tap.
        Assert.Equal(new[] { 0, -1, 1, -1, -1, -1 }, Ids);
        Run($"tap {List}[0]", "tap " + Slot(3));
        // Tapping Hunter's slot with the placed Guard selected swaps them.
        Assert.Equal(new[] { 1, -1, 0, -1, -1, -1 }, Ids);
        // Tapping the selected unit's own slot cancels the selection, so lastSelectedUnit returns
        // to -1.
        Run("tap " + Slot(3));
        Assert.Equal(new[] { 1, -1, 0, -1, -1, -1 }, Ids);
        Assert.Equal(-1, Gm.formationManager.m_FormationPanel.lastSelectedUnit);

        // A 0.5 s press is not a hold: Guard ends up back at index 0 and Hunter at index 2.
        Run("down " + Slot(1), "wait 0.5", "up " + Slot(1));
        Assert.Equal(new[] { 0, -1, 1, -1, -1, -1 }, Ids);
        // A 1.2 s hold vibrates and removes the unit in slot 1. Reloading the data shows the
        // removal was saved.
        Run("down " + Slot(1));
        Assert.Contains("Vibrate", Run("wait 1.2"));
        Run("up " + Slot(1));
        Gm.LoadUserData();
        Assert.Equal(new[] { -1, -1, 1, -1, -1, -1 }, Ids);
        // Cost equals the sum of ranks: Hunter alone at rank 3 costs 3.
        Assert.Equal("3", Text("FormationCanvas/Formation/Cost"));
    }

    [Fact]
    public void CameraDragsWithinBoundsWithParallaxAndSwipesOn()
    {
        NewProfile();
        var town = Gm.Town;
        float x0 = CamX, fg = town.foreGround.position.x, b1 = town.backGround1.position.x, b2 = town.backGround2.position.x;
        // Dragging the pointer from x -163 to -162 moves the camera 1 left, opposite to the
        // pointer.
        Run("point -163 0", "down BackCanvas/UtilityArea", "point -162 0");
        Assert.Equal(x0 - 1, CamX, 3);
        // The minimap follows (80 + camera x) × 10.
        Assert.Equal((80 + CamX) * 10, Gm.cameraMovement.minimapCamera.anchoredPosition.x, 2);
        // The parallax layers move by fixed ratios of the camera step: foreground +1, backGround1
        // -0.25 and backGround2 -1/1.5.
        Assert.Equal(fg + 1, town.foreGround.position.x, 3);
        Assert.Equal(b1 - 0.25f, town.backGround1.position.x, 3);
        Assert.Equal(b2 - 1 / 1.5f, town.backGround2.position.x, 3);

        float x1 = CamX;
        Run("up BackCanvas/UtilityArea", "wait 0.2");
        float x2 = CamX;
        Run("wait 0.2");
        // After release the camera keeps drifting left and slows down: the second 0.2 s covers
        // less distance than the first.
        Assert.True(x2 < x1 && CamX < x2 && x2 - CamX < x1 - x2, $"{x1} {x2} {CamX}");
        Run("point -170 0", "down BackCanvas/UtilityArea", "point -100 0", "up BackCanvas/UtilityArea", "wait 1");
        // A large drag is clamped at x -185, the town's lower bound.
        Assert.Equal(-185, CamX, 3);

        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 0.3");
        // 0.3 s after the Battlefield tap the camera is still travelling between the town bound
        // and its target.
        Assert.InRange(CamX, -185, -103 + 2 * 1920f / 1080 - 1);
        Run("wait 2", "point -90 0", "down BackCanvas/UtilityArea", "point -140 0", "up BackCanvas/UtilityArea", "wait 1");
        // On the battlefield the camera x is clamped at -62.
        Assert.Equal(-62, CamX, 3);
        Run("tap FormationCanvas/BottomBar/Town", "wait 2");
        Assert.Equal(-160 - 2 * 1920f / 1080, CamX, 3);
    }

    // Guard placed at rank 1 (through its rank selector), then Hunter, Wizard and Acolyte at rank 3: cost 10.
    void FormationAtCostTen()
    {
        OpenFormation();
        Run("tap " + Slot(1), $"tap {List}[0]/Rank", $"tap {List}[0]/RankSelector(Clone)/Rank1");
        // The chosen rank is copied to the list item, the formation slot item and the active
        // formation unit alike.
        Assert.Equal(1, Gm.formationManager.m_CharacterItem[0].construct.Tier);
        Assert.Equal(1, Gm.formationManager.m_FormationPanel.formationItem[0].construct.Tier);
        Assert.Equal(1, Gm.formationManager.ActiveFormationUnits[0].Tier);
        Run($"tap {List}[1]", "tap " + Slot(2), $"tap {List}[3]", "tap " + Slot(3), $"tap {List}[2]", "tap " + Slot(4));
        // 1 + 3 + 3 + 3 = 10.
        Assert.Equal(10, Gm.formationManager.ActiveFormation.Cost);
    }

    static bool[] Offered(int item)
    {
        Run($"tap {List}[{item}]/Rank");
        // The selector is a clone under the list item, and its Rank1 to Rank3 buttons report
        // whether each rank is offered.
        var ranks = Enumerable.Range(1, 3).Select(r => Find($"{List}[{item}]/RankSelector(Clone)/Rank{r}").GetComponent<UnityEngine.UI.Button>().interactable).ToArray();
        Run($"tap {List}[{item}]/RankSelector(Clone)/Close");
        return ranks;
    }

    [Fact]
    public void CalculateCostOpensOnlySlotsKeepingTheCostAtTen()
    {
        FormationAtCostTen();
        // Rogue (rank 2, not placed) fits only in place of a rank 3 unit.
        Run($"tap {List}[4]");
        // Replacing a rank 3 unit gives 10 - 3 + 2 = 9. Replacing the rank 1 Guard gives 11, and
        // an empty slot gives 12, so only slots 1 to 3 open.
        Assert.Equal(new[] { false, true, true, true, false, false }, Open);
        Run("tap " + Slot(5));
        // Slot 5 is closed, so tapping it changes nothing.
        Assert.Equal(new[] { 0, 1, 3, 2, -1, -1 }, Ids);
        // A placed unit counts at the higher of its rank and the slot's, so it may move anywhere.
        Run($"tap {List}[0]");
        Assert.All(Open, Assert.True);
        Run("tap " + Slot(5));
        // Guard moves from index 0 to index 4 while the cost stays at 10.
        Assert.Equal(new[] { -1, 1, 3, 2, 0, -1 }, Ids);
        // Saved at cost 9 without the Guard: on the next run's first visit the Guard (rank 3, selected) fits nowhere.
        Run("down " + Slot(5), "wait 1.2", "up " + Slot(5));
        EnterGame();
        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 2", "tap " + Slot(1));
        // The Guard placed nowhere, and the rest of the saved formation is unchanged.
        Assert.Equal(new[] { -1, 1, 3, 2, -1, -1 }, Ids);
    }

    [Fact]
    public void RankSelectorOffersOwnedRanksWithinTheCost()
    {
        FormationAtCostTen();
        // Guard in the cost 10 formation may only stay at rank 1, since rank 2 would make 11. The
        // unplaced Rogue is offered only its owned ranks 1 and 2.
        Assert.Equal(new[] { true, false, false }, Offered(0));
        Assert.Equal(new[] { true, true, false }, Offered(4));
        Gm.LoadUserData();
        // The rank 1 choice for the Guard survives reloading the user data.
        Assert.Equal(1, Gm.formationManager.ActiveFormationUnits[0].Tier);
    }
}
