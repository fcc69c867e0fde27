/*
 * Drives the running game with the fixture's text commands (tap, wait, key, down, up) on scene
 * paths. It checks which tutorial step objects exist and whether the Close and Battle buttons can
 * be pressed. Finishing or skipping the tutorial must persist the profile, and this is checked by
 * entering the game again on the same save folder. The dialog test starts the host without a
 * prepared profile and reads the panel's animator state through reflection.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tutorial, its skip by the back key, and the dialog.
public class TutorialTests : GameFixture
{
    /// <summary>
    /// The tutorial locks and unlocks these two buttons, so both tests assert on their interactable
    /// state at each step.
    /// </summary>
    const string Close = "FormationCanvas/FormationPanel/Header/Close";
    const string Battle = "FormationCanvas/BottomBar/Battle";

    /// <summary>
    /// True only while the tutorial clone has a child named StepN. It is false both when that step
    /// is not yet shown and when the whole tutorial is gone.
    /// </summary>
    static bool Step(int n) => Find("Tutorial(Clone)/Step" + n) != null;

    /// <summary>A later run on the same save folder: true when the saved profile still asks for the tutorial.</summary>
    bool TutorialOnReload()
    {
        EnterGame();
        return Find("Tutorial(Clone)") != null;
    }

    [Fact]
    public void TutorialAdvancesStepByStepThenMarksAndSavesTheProfile()
    {
        // keepTutorial makes the fresh profile start the tutorial, so Step1 is present at once.
        NewProfile(keepTutorial: true);
        Assert.True(Step(1));

        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 1");
        Assert.True(Step(2));
        Run("tap Tutorial(Clone)/Step2");
        Assert.True(Step(3));
        // Battle stays locked from step 3 until Close has been tapped at step 7.
        Assert.False(Interactable(Battle));

        Run("tap FormationCanvas/BottomBar/Unit");
        Assert.True(Step(4));
        Assert.False(Interactable(Close));
        // Tapping list items 0 and 1 moves the tutorial from step 4 to step 6.
        Run($"tap {List}[0]", $"tap {List}[1]");
        Assert.True(Step(6));

        Run("tap Tutorial(Clone)/Step6/Next");
        Assert.False(Step(7)); // hidden until three units are placed
        // Placing list items 0, 1 and 3 into the first three slots reveals Step7 and unlocks
        // Close. Battle still stays locked at this point.
        Run($"tap {List}[0]", "tap FormationCanvas/Formation/Slot1", $"tap {List}[1]", "tap FormationCanvas/Formation/Slot2",
            $"tap {List}[3]", "tap FormationCanvas/Formation/Slot3");
        Assert.True(Step(7));
        Assert.True(Interactable(Close));
        Assert.False(Interactable(Battle));

        Run($"tap {Close}");
        Assert.True(Step(8));
        Assert.True(Interactable(Battle));
        Run($"tap {Battle}", "wait 1");
        Assert.True(Step(9));
        Assert.True(Find("BattleCanvas").activeSelf);
        // Tapping Step9 and then ManaUpgrade brings the tutorial to step 11.
        Run("tap Tutorial(Clone)/Step9", "tap BattleCanvas/BattleResources/ManaUpgrade");
        Assert.True(Step(11));
        // This toggle ends the tutorial. The clone is destroyed, BasicTutorial is set on the user,
        // and a reload shows no tutorial.
        Run("tap BattleCanvas/BattleResources/ResourceToggle");

        Assert.Null(Find("Tutorial(Clone)"));
        Assert.True(GameManager.Instance.user.BasicTutorial);
        Assert.False(TutorialOnReload());
    }

    [Fact]
    public void BackKeyAsksToSkipNoReturnsYesEndsUnlocksAndSaves()
    {
        NewProfile(keepTutorial: true);
        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 1", "tap Tutorial(Clone)/Step2",
            "tap FormationCanvas/BottomBar/Unit");
        Assert.True(Step(4));

        // While the tutorial runs, escape opens the tutorial's own SkipPanel. Choosing No closes
        // the panel and leaves the tutorial on step 4.
        Run("key escape");
        Assert.NotNull(Find("Tutorial(Clone)/SkipPanel"));
        Run("tap Tutorial(Clone)/SkipPanel/No");
        Assert.Null(Find("Tutorial(Clone)/SkipPanel"));
        Assert.True(Step(4));

        // Choosing Yes removes the tutorial and releases both the Battle and Close locks.
        Run("key escape", "tap Tutorial(Clone)/SkipPanel/Yes");
        Assert.Null(Find("Tutorial(Clone)"));
        Assert.True(Interactable(Battle));
        Run("tap FormationCanvas/BottomBar/Unit");
        Assert.True(Interactable(Close));
        Assert.DoesNotContain("Exception", Run($"tap {List}[0]")); // step four's listener went with the tutorial
        Run("key escape", "key escape");
        Assert.NotNull(Find("FrontCanvas/QuitPanel")); // the back key no longer goes to the tutorial
        Assert.False(TutorialOnReload());
    }

    /// <summary>
    /// Reads the Animator's non-public m_State field and then its Name field by reflection. If
    /// either field is absent, GetField returns null and the next call throws.
    /// </summary>
    static string AnimatorState(Animator a)
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        object state = typeof(Animator).GetField("m_State", Private).GetValue(a);
        return (string)state.GetType().GetField("Name", Private).GetValue(state);
    }

    [Fact]
    public void DialogTypesLinesTapFinishesThenMovesOnAndClosesAfterTheLast()
    {
        // The host is started on the save folder directly, and the game reaches the opening dialog
        // after the start button is tapped.
        Example.Host.Start(SaveDir);
        Run("wait 1", "tap StartCanvas/Start", "wait 0.1");
        const string Panel = "FrontCanvas/DialogPanel";
        Animator anim = Find(Panel).GetComponent<Animator>();
        string Text(string name) => Find(Panel + "/" + name).GetComponent<TMPro.TextMeshProUGUI>().text;
        string first = "Commander! Bandits were seen on the road to the town.";

        // After 0.1 seconds the line is still being typed, so the text is a non-empty proper
        // prefix of the full first line.
        string typed = Text("Text");
        Assert.True(typed.Length > 0 && typed.Length < first.Length && first.StartsWith(typed));
        Assert.Equal("Commander", Text("LeftName"));
        Assert.Equal("Guard", Text("RightName"));
        Assert.Equal("CommanderPortrait", Find(Panel + "/Left").GetComponent<Image>().sprite.name);
        Assert.Equal("GuardPortrait", Find(Panel + "/Right").GetComponent<Image>().sprite.name);
        Assert.Equal("Left", AnimatorState(anim));

        // The first tap completes the typed line. The second tap moves to the next line and
        // switches the animator to the Right state.
        Run($"tap {Panel}");
        Assert.Equal(first, Text("Text"));
        Run($"tap {Panel}");
        Assert.StartsWith("Then", Text("Text"));
        Assert.Equal("Right", AnimatorState(anim));

        // After three seconds a single tap moves to the next line. That line brings in
        // MobCommander's name and portrait on the right.
        Run("wait 3", $"tap {Panel}");
        Assert.StartsWith("Heh", Text("Text"));
        Assert.Equal("MobCommander", Text("RightName"));
        Assert.Equal("MobCommanderPortrait", Find(Panel + "/Right").GetComponent<Image>().sprite.name);
        Run($"tap {Panel}", $"tap {Panel}");
        Assert.Equal("Left", AnimatorState(anim));

        // The panel survives this tap and is destroyed by the tap after the final line.
        Run($"tap {Panel}");
        Assert.NotNull(Find(Panel));
        Run($"tap {Panel}");
        Assert.Null(Find(Panel));
    }
}
