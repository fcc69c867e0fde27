/*
 * Checks battle items by driving item buttons with press, pointer enter, point and release
 * commands over the utility area. StartBattleWithAnAlly and Enemy set up a battle with one Guard
 * and enemies built as the wave handler builds them, and OnlineTests reuses both. SetStock writes
 * an item's stock in the library and refreshes the battle's shown stock, so the stock must be set
 * this way before a button is pressed. Drop repeats a plain drag-and-release, and Field reads
 * private fields declared on the direct base of a unit's runtime type. Each test gives a new
 * profile before calling the battle helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Battle items (stock, drag onto units, release), Egg item drops and mana orbs.
public class ItemTests : GameFixture
{
    const string Items = "BattleCanvas/BattleResources/Items/Item";

    /// <summary>A Guard in the formation, the first battle, the Guard spawned with mana, the items panel open.</summary>
    internal static Character StartBattleWithAnAlly()
    {
        // The 12 s wait lets mana reach the Guard's spawn cost, as in BattleTests.
        Run("tap BaseCanvas/MainBasePanel/BottomBar/Battlefield", "wait 1", "tap FormationCanvas/BottomBar/Unit",
            $"tap {List}[0]", "tap FormationCanvas/Formation/Slot1", "tap FormationCanvas/FormationPanel/Header/Close",
            "tap FormationCanvas/BottomBar/Battle", "wait 12", "tap BattleCanvas/BattleResources/Allies/Spawn1",
            "tap BattleCanvas/BattleResources/ResourceToggle");
        return BattleManager.Instance.allies.Single();
    }

    /// <summary>An enemy made as the wave handler makes it.</summary>
    internal static Character Enemy(int id, Vector3 at, bool boss = false)
    {
        // Unlike BattleTests.Unit, no costume list is given. InitEnemy runs after Init, as for
        // wave enemies.
        var cc = new CharacterConstruct(false, id, 1, 0, null, 0);
        var c = UnityEngine.Object.Instantiate(GameManager.Instance.gameLibrary.GetCharacterData(cc).CharacterPrefab, at, Quaternion.identity).GetComponent<Character>();
        c.Init(cc);
        c.InitEnemy(boss);
        return c;
    }

    static ConsumeableItem Item(int id) => GameManager.Instance.gameLibrary.ItemLibrary.ConsumeableItem(id);

    static void SetStock(int id, int stock)
    {
        Item(id).Stock = stock;
        // Without this refresh the button labels would still show the old stock.
        BattleManager.Instance.RefreshItemStock();
    }

    /// <summary>Presses item button n, drags into the utility area onto a position and releases there.</summary>
    static string Drop(int n, Vector3 at) => Run($"down {Items}{n}", "enter BackCanvas/UtilityArea",
        FormattableString.Invariant($"point {at.x} {at.y}"), "wait 0.2", "release");

    /// <summary>
    /// It reads private fields one level above the runtime type, where the boon fields of these
    /// units are declared.
    /// </summary>
    static T Field<T>(object o, string name) => (T)o.GetType().BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    [Fact]
    public void PotionHealsAWoundedAllyAndAReleaseOutsideTheAreaReturnsTheStock()
    {
        NewProfile();
        Character ally = StartBattleWithAnAlly();
        ally.TakeDamage(200, false, false);
        float wounded = ally.Health, max = ally.BaseStat.Health;
        Assert.True(wounded < max);
        SetStock(0, 3);
        // Button 1 shows item 0's stock.
        Assert.Equal("3", Text(Items + "1/Stock"));

        Vector3 at = ally.transform.position;
        // The pointer is on the ally and then moved 20 to the right before release.
        Run($"down {Items}1", "enter BackCanvas/UtilityArea", FormattableString.Invariant($"point {at.x} {at.y}"), "wait 0.2",
            FormattableString.Invariant($"point {at.x + 20} {at.y}"), "wait 0.2", "release");
        Assert.Equal(wounded, ally.Health); // the ally left the potion's area before the release
        Run("wait 0.6", $"down {Items}1", "enter BackCanvas/UtilityArea");
        // The pointer leaves the area and re-enters at once, so the drag goes on.
        EngineHost.PointerExit(Find("BackCanvas/UtilityArea"));
        Run("enter BackCanvas/UtilityArea"); // within the 0.1 s of the delayed exit
        at = ally.transform.position;
        Run(FormattableString.Invariant($"point {at.x} {at.y}"), "wait 0.2", "release");
        // A potion heals half of max health, capped at max: with max 100 and 30 left, health
        // becomes 80.
        Assert.Equal(Math.Min(max, wounded + max / 2), ally.Health);
        Assert.NotNull(Find("Guard(Clone)/HealEffect(Clone)"));
        // Two potions used out of a stock of 3 leave 1.
        Assert.Equal(1, Item(0).Stock);
        Assert.Equal("1", Text(Items + "1/Stock"));

        Run("wait 0.6", $"down {Items}1");
        // Pressing takes the stock at once and creates a potion. Releasing without entering the
        // area gives the stock back and removes the potion.
        Assert.Equal(0, Item(0).Stock);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ConsumeablePotion>());
        Run("release");
        Assert.Equal(1, Item(0).Stock);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ConsumeablePotion>());
    }

    [Fact]
    public void EachItemActsOnTheUnitsOfItsSideUnderThePointerKeptBelowItsThreshold()
    {
        NewProfile();
        Character ally = StartBattleWithAnAlly();
        Run($"down {Items}2");
        // With zero stock a press creates no consumable at all.
        Assert.Null(UnityEngine.Object.FindObjectOfType<BaseConsumeable>()); // no stock: nothing
        // Buttons 2 to 6 show items 1 to 5.
        for (int id = 1; id < 6; id++) SetStock(id, 1);
        Vector3 at = ally.transform.position;
        Character enemy = Enemy(7, at), other = Enemy(7, at + new Vector3(12, 0, 0));

        Run($"down {Items}2", "enter BackCanvas/UtilityArea", FormattableString.Invariant($"point {at.x} 3"));
        var meteor = UnityEngine.Object.FindObjectOfType<ConsumeableMeteor>();
        // A meteor pointed at y 3 is held at its yThreshold.
        Assert.Equal(meteor.yThreshold, meteor.transform.position.y);
        float health = enemy.Health;
        Run(FormattableString.Invariant($"point {at.x} {at.y}"), "wait 0.2", "release");
        Assert.InRange(health - enemy.Health, 70 - enemy.BaseStat.Defense, 80 - enemy.BaseStat.Defense); // 80 less defense
        // The second enemy, 12 to the right, is outside the meteor's reach.
        Assert.Equal(other.BaseStat.Health, other.Health);
        Assert.NotNull(Find("MeteorImpact(Clone)"));

        Drop(3, at);
        // The poison item records its boon under the key "ConsumeablePoison".
        Assert.True(Field<Dictionary<string, float>>(enemy, "m_BoonStack").ContainsKey("ConsumeablePoison"));
        Drop(4, at);
        Assert.Equal(0.4f, Field<float>(enemy, "m_BoonMoveSpeed"), 3);
        Drop(5, at);
        Drop(6, at);
        // Items 4 to 6 change only their own side: the enemy is slowed to 0.4, the ally's power
        // and defense rise to 1.4, and enemy power and ally speed stay at 1.
        Assert.Equal(1.4f, ally.BoonedPower, 3);
        Assert.Equal(1.4f, Field<float>(ally, "m_BoonDefense"), 3);
        Assert.NotNull(Find("Guard(Clone)/AttackBuffEffect(Clone)"));
        Assert.Equal(1f, enemy.BoonedPower);
        Assert.Equal(1f, Field<float>(ally, "m_BoonMoveSpeed"));
    }

    [Fact]
    public void AnEggDropsAnItemOfTheStageIntoStockAndKillsDropManaOrbs()
    {
        NewProfile();
        StartBattleWithAnAlly();
        var bm = BattleManager.Instance;
        // Three enemies of id 4, the Eggs the stock check counts, and two of id 0 are placed
        // together at x -100.
        var kills = new[] { 4, 4, 4, 0, 0 }.Select(id => Enemy(id, new Vector3(-100, -2, 0))).ToList();
        Run("wait 0.1");
        kills.ForEach(m => m.TakeDamage(10000, false, false));
        Run("wait 0.5");
        bm.StopAllCoroutines(); // no more mana regeneration: only the orbs add mana from here
        // After the kills, orbs and at least one item drop lie on the field.
        int orbs = UnityEngine.Object.FindObjectsOfType<BattleMana>().Length, mana = bm.Mana;
        Assert.True(orbs > 0);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BattleItemDrop>());

        Run("wait 5");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<BattleItemDrop>());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<BattleMana>());
        // Within 5 s every drop and orb is collected, and each orb adds one mana.
        Assert.Equal(mana + orbs, bm.Mana);
        int[] stocked = Enumerable.Range(0, 6).Where(id => Item(id).Stock > 0).ToArray();
        Assert.Equal(3, stocked.Sum(id => Item(id).Stock)); // one a killed Egg, of the stage's possible drops
        Assert.All(stocked, id => Assert.Contains(id, bm.PossibleDrop));
    }
}
