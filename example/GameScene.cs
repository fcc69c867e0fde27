// The "Game" scene and its UI prefabs as Unity held them: managers, canvases, panels, buttons and persistent listeners.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using static Example.Build;

namespace Example;

public static class GameScene
{
    /// <summary>
    /// Prefab roots that BuildPrefabs fills and Build reads when it wires the managers. Build must
    /// run after BuildPrefabs, which Host.Start guarantees by calling it before any scene is
    /// registered or loaded.
    /// </summary>
    static GameObject characterItem, talentItem, costumeItem, unlocker, rankSelector, chapter, stageToggle, enemyInfo, specialCampaignItem, tutorial;

    /// <summary>
    /// One caption per tutorial step, read as TutorialTexts[i] for step i. BuildPrefabs makes
    /// exactly eleven steps, so a new step needs a new text here or the loop throws
    /// IndexOutOfRangeException.
    /// </summary>
    static readonly string[] TutorialTexts =
    {
        "Tap Battlefield", "Tap to continue", "Tap Unit", "Pick a unit", "Pick a unit again", "Fill the formation, then Next",
        "Close the unit panel", "Tap Battle", "Tap to continue", "Upgrade the mana tier", "Open the items",
    };

    /// <summary>
    /// Length is seconds times 44100 samples per second, in two channels and not streamed. For
    /// example, 0.2 seconds gives (int)(0.2 * 44100) = 8820 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);

    /// <summary>
    /// Returns one new named sprite per argument, in argument order. Index i therefore matches the
    /// i-th name, which is how the mana tier arrays line up tiers 1 to 3.
    /// </summary>
    static Sprite[] Sprites(params string[] names)
    {
        var s = new Sprite[names.Length];
        for (int i = 0; i < s.Length; i++) { s[i] = new Sprite(); s[i].name = names[i]; }
        return s;
    }

    static GameObject Panel(string name, GameObject parent) => Off(Go(name, parent));

    /// <summary>
    /// Puts a Close button in a Header child of the panel, and its click calls
    /// GamePanels.PreviousPanel. Every closeable panel below is dismissed through this same
    /// GamePanels instance.
    /// </summary>
    static GameObject Close(GameObject panel, GamePanels panels) => Button("Close", Go("Header", panel), panels, "PreviousPanel");

    /// <summary>Children that fill serialized fields: "field=Name" a text, "field=@Name" an image.</summary>
    static void Fields(object target, GameObject parent, string spec)
    {
        // Entries are separated by single spaces. In "characterPreview=@Preview" the child Preview
        // is made as an image; in "characterName=Name" it is made as a text. The result goes into
        // the field named on the left.
        foreach (var e in spec.Split(' '))
        {
            var kv = e.Split('=');
            // An entry with no '=' makes kv[1] throw IndexOutOfRangeException. An empty right-hand
            // side throws on kv[1][0].
            Set(target, kv[0], kv[1][0] == '@' ? Img(kv[1].Substring(1), parent) : (object)Text(kv[1], parent));
        }
    }

    static RuntimeAnimatorController Controller(string name, params string[] states)
    {
        var c = new RuntimeAnimatorController();
        c.name = name;
        // The Upgraded state alone gets 0.5 and "Idle" as its extra arguments; every other state
        // gets 1 and null.
        foreach (var s in states) EngineHost.AddAnimatorState(c, s, s == "Upgraded" ? 0.5f : 1f, s == "Upgraded" ? "Idle" : null);
        return c;
    }

    /// <summary>
    /// Turns go into a character tile: an Image, a CharacterItemUI with its name, level, preview,
    /// rank and progress children, and a Highlight child passed through Off. The CharacterItem
    /// prefab and all six formation slots share this layout.
    /// </summary>
    static CharacterItemUI ItemUI(GameObject go)
    {
        go.AddComponent<Image>();
        var ui = Add<CharacterItemUI>(go);
        Fields(ui, go, "characterName=Name characterLevel=Level characterPreview=@Preview rankSymbol=@Rank levelProgress=@Progress");
        ui.highlight = Off(Go("Highlight", go));
        return ui;
    }

    /// <summary>
    /// Builds the stat block that both the unit panel and the formation unit list use. The Avatar
    /// image is created first, then the eight stat texts in spec order.
    /// </summary>
    static BaseCharacterDataUIContainer Stats(GameObject parent)
    {
        var s = Go("Stats", parent);
        var c = new BaseCharacterDataUIContainer { m_Avatar = Img("Avatar", s) };
        Fields(c, s, "m_Health=Health m_Power=Power m_Defense=Defense m_AttackRate=AttackRate m_MoveSpeed=MoveSpeed m_Evasion=Evasion m_Critical=Critical m_ManaCost=ManaCost");
        // GetChild(i + 1) skips the Avatar at child 0, so icon 0 lands under Health (child 1) and
        // icon 7 under ManaCost (child 8). Reordering the spec, or adding a child before these,
        // shifts every icon.
        for (int i = 0; i < 8; i++) c.icons[i] = Img("Icon", s.transform.GetChild(i + 1).gameObject);
        return c;
    }

    /// <summary>The UI prefabs the scene's scripts instantiate (assets; built once per run, after Prefabs.BuildAll).</summary>
    public static void BuildPrefabs()
    {
        characterItem = EngineHost.Prefab("CharacterItem");
        // A tap on the tile calls BaseClicked on its own CharacterItemUI.
        OnClick(characterItem, ItemUI(characterItem), "BaseClicked");

        talentItem = EngineHost.Prefab("TalentItem");
        var talent = Add<CharacterTalentUI>(talentItem);
        Fields(talent, talentItem, "talentName=Name talentDetail=Detail talentIcon=@Icon");
        Set(talent, "ranks", new[] { Img("Rank1", talentItem), Img("Rank2", talentItem), Img("Rank3", talentItem) });

        costumeItem = EngineHost.Prefab("CostumeItem");
        var costume = Add<CharacterCostumeUI>(costumeItem);
        Fields(costume, costumeItem, "m_ConstumeName=Name m_CostumePreview=@Preview");
        var equip = Button("Equip", costumeItem);
        // The price text is a child of the Equip button, so m_ConstumePrice and m_EquipButton
        // point into the same branch.
        Set(costume, "m_ConstumePrice", Text("Price", equip));
        Set(costume, "m_EquipButton", equip);

        unlocker = EngineHost.Prefab("CharacterUnlocker");
        unlocker.AddComponent<Image>();
        unlocker.AddComponent<Button>();
        var cu = Add<CharacterUnlocker>(unlocker);
        // The root also carries an Image and Button, but the Unlock child is the one that calls
        // CharacterUnlocker.Unlock and is stored as unlockButton.
        Set(cu, "unlockButton", Off(Button("Unlock", unlocker, cu, "Unlock", null, "Unlock")));

        rankSelector = EngineHost.Prefab("RankSelector");
        var rs = Add<FormationRankSelector>(rankSelector);
        var ranks = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            // Passes 1, 2 and 3 to SelectRank, so ranks[i] holds the image of the button for rank
            // i + 1. Every rank button starts not interactable.
            var r = Button("Rank" + (i + 1), rankSelector, rs, "SelectRank", i + 1);
            r.GetComponent<Button>().interactable = false;
            ranks[i] = r.GetComponent<Image>();
        }
        Set(rs, "ranks", ranks);
        Button("Close", rankSelector, rs, "SelfDestroy");

        chapter = EngineHost.Prefab("Chapter");
        specialCampaignItem = EngineHost.Prefab("SpecialCampaignItem");
        // Chapter and special campaign entries share one shape: an Image, a Button and a Text
        // child.
        foreach (var b in new[] { chapter, specialCampaignItem }) { b.AddComponent<Image>(); b.AddComponent<Button>(); Text("Text", b); }
        stageToggle = EngineHost.Prefab("StageToggle");
        stageToggle.AddComponent<Image>();
        stageToggle.AddComponent<Toggle>();
        Text("Label", stageToggle);
        enemyInfo = EngineHost.Prefab("EnemyInfo");
        Img("Portrait", enemyInfo);

        tutorial = EngineHost.Prefab("Tutorial");
        var th = Add<TutorialHandler>(tutorial);
        var steps = new GameObject[11];
        for (int i = 0; i < 11; i++)
        {
            steps[i] = Panel("Step" + (i + 1), tutorial);
            steps[i].AddComponent<Image>();
            Text("Text", steps[i], TutorialTexts[i]);
        }
        // Only the sixth step (index 5) gets a Next button, and it calls StepSix, matching its
        // caption about filling the formation.
        Button("Next", steps[5], th, "StepSix", null, "Next");
        var skip = Panel("SkipPanel", tutorial);
        Text("Text", skip, "Skip the tutorial?");
        Button("Yes", skip, th, "SkipTutorial", null, "Yes");
        Button("No", skip, th, "CancelSkip", null, "No");
        Set(th, "tutorialPanels", steps);
        Set(th, "skipPanel", skip);
    }

    public static void Build()
    {
        // Managers, each on its own root; GameManager first (its Start loads the profile).
        var gmGo = Go("GameManager");
        var gm = Add<GameManager>(gmGo);
        // The libraries are read from GameData, so GameData.Load must already have run; Host.Start
        // calls it before registering this scene.
        var lib = gm.gameLibrary = Add<GameLibrary>(gmGo);
        Set(lib, "m_CharacterLibrary", GameData.CharacterLibrary);
        Set(lib, "m_ItemLibrary", GameData.ItemLibrary);
        Set(lib, "m_CampaignLibrary", GameData.CampaignLibrary);
        Set(lib, "m_ExtraStageLibrary", GameData.ExtraStageLibrary);
        Set(lib, "m_QuestLibrary", GameData.QuestLibrary);
        Set(lib, "m_AchievementLibrary", GameData.AchievementLibrary);
        gm.gameConfig = GameData.GameConfiguration;
        gm.UsedItem = new[] { 0, 1, 2, 3, 4, 5 };
        Set(gm, "m_BasicTutorial", tutorial);

        var sfxGo = Go("SFXHandler");
        sfxGo.AddComponent<AudioSource>();
        var sfx = gm.sFXHandler = Add<SFXHandler>(sfxGo);
        // The four UI clips sit in index order UIButton, UILoading, UIUpgrade, UICount, so
        // anything that plays them by index depends on this order.
        sfx.m_SFXLibrary = new[] { Clip("UIButton", 0.2f), Clip("UILoading", 0.1f), Clip("UIUpgrade", 0.8f), Clip("UICount", 0.1f) };

        var bgmGo = Go("BGMHandler");
        bgmGo.AddComponent<AudioSource>().volume = 1;
        var bgm = gm.bGMHandler = Add<BGMHandler>(bgmGo);
        var library = new List<BGMData>();
        // Five tracks in the order Town, PreBattle, Battle, Boss, Finish, each with a 2-second
        // intro and a 30-second loop. Index 0 is therefore the town track.
        foreach (var n in new[] { "Town", "PreBattle", "Battle", "Boss", "Finish" })
            library.Add(new BGMData { m_Intro = Clip(n + "Intro", 2f), m_Loop = Clip(n + "Loop", 30f) });
        Set(bgm, "m_BGMLibrary", library.ToArray());

        // Each manager is created and stored on the GameManager in one statement, so the
        // GameManager fields hold the very objects that the buttons below target.
        var panels = gm.gamePanels = Add<GamePanels>(Go("GamePanels"));
        var bm = gm.baseManager = Add<BaseManager>(Go("BaseManager"));
        var fm = gm.formationManager = Add<FormationManager>(Go("FormationManager"));
        var battle = gm.battleManager = Add<BattleManager>(Go("BattleManager"));
        var waves = battle.waveHandler = Add<WaveHandler>(Go("WaveHandler"));
        waves.m_spawnPos = -58;

        var fbGo = Go("BattleFeedback");
        var feedback = Add<BattleFeedback>(fbGo);
        Set(feedback, "m_FloatingText", Prefabs.Get("FloatingText"));
        var fbClips = new AudioClip[8];
        // Indices 0 to 6 hold Battle0 to Battle6 and index 7 holds GateShield. The gate's soundId
        // of 7 below is that last index.
        for (int i = 0; i < 8; i++) fbClips[i] = Clip(i < 7 ? "Battle" + i : "GateShield", 0.5f);
        Set(feedback, "m_SFXLibrary", fbClips);
        Set(feedback, "m_SFXSource", fbGo.AddComponent<AudioSource>());
        // The second source lets BattleFeedback play dedicated sounds that its 0.1-second throttle
        // on m_SFXSource never drops.
        Set(feedback, "m_DedicatedSource", fbGo.AddComponent<AudioSource>());

        var dialog = Add<DialogManager>(Go("DialogManager"));

        var gateGo = Go("BattleGate");
        gateGo.transform.position = new Vector3(-106, 0, 0);
        gateGo.AddComponent<BoxCollider2D>().size = new Vector2(1, 10);
        var gate = battle.battleGate = Add<BattleGate>(gateGo);
        gate.soundId = 7;

        // Town environment (parallax layers; the foreground logs taps) and the battleground parent.
        var town = Go("Town");
        town.transform.position = new Vector3(-163.6f, 0, 0);
        var env = bm.environment = Add<Environtment>(town);
        Prefabs.Layers(env, "Town");
        // The collider gives taps on the foreground something to hit, so they reach ClickTest.
        env.foreGround.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(40, 10);
        env.foreGround.gameObject.AddComponent<ClickTest>();
        gm.townEnvirontmentParent = town.transform;
        var ground = Go("Battleground");
        ground.transform.position = new Vector3(-80, 0, 0);
        gm.battleEnvironmentParent = ground.transform;
        // The camera object exists this early so CameraMovement can be wired into buttons. Its
        // Camera component, tag and position are set at the end of Build.
        var cam = Go("Main Camera");
        var cameraMovement = gm.cameraMovement = Add<CameraMovement>(cam);

        // BaseCanvas: the town's top and bottom bars, unit, unlocking and campaign panels.
        var baseCanvas = gm.baseCanvas = Go("BaseCanvas");
        var main = Go("MainBasePanel", baseCanvas);
        var top = Go("TopBar", main);
        // Nickname and level texts sit inside the UserInfo button, whose click calls LoadUserInfo;
        // the four currency texts sit directly under the top bar.
        Fields(bm, Button("UserInfo", top, bm, "LoadUserInfo"), "userNickname=Nickname userLevel=Level");
        Fields(bm, top, "goldText=Gold crystalText=Crystals shardText=Shards energyText=Energy");
        // No listener yet, because the settings panel it opens is built later in the front canvas
        // section, where the listener is added.
        var settingsButton = Button("Settings", top);
        // The panels are created before the bottom bar so that its buttons can pass them to
        // OpenPanel.
        var unitPanel = Panel("UnitPanel", baseCanvas);
        var unlocking = Panel("UnlockingPanel", baseCanvas);
        var campaignList = fm.campaignListPanel = Panel("CampaignListPanel", baseCanvas);
        var campaign = fm.campaignPanel = Panel("CampaignPanel", baseCanvas);

        var bottom = Go("BottomBar", main);
        Button("Battlefield", bottom, gm, "LoadBattleground", null, "Battlefield");
        // One click runs two listeners: OpenPanel with the unit panel first, then
        // BaseManager.LoadUnitPanel.
        OnClick(Button("Units", bottom, panels, "OpenPanel", unitPanel, "Units"), bm, "LoadUnitPanel");
        Button("Campaign", bottom, fm, "LoadMainCampaign", null, "Campaign");
        Button("SpecialCampaign", bottom, fm, "LoadSpecialCampaignPanel", null, "Special");

        Close(unitPanel, panels);
        var list = Go("CharacterList", unitPanel);
        list.AddComponent<CharacterItemUIGroup>();
        Set(bm, "m_characterListContainer", list.transform);
        // These prefab references come from BuildPrefabs; if it had not run, they would be null
        // here.
        Set(bm, "m_characterListPrefab", characterItem);
        Set(bm, "m_talentPrefab", talentItem);
        Set(bm, "m_costumePrefab", costumeItem);
        Set(bm, "m_characterUnlockerPrefab", unlocker);
        Set(bm, "m_CharacterBaseStat", Stats(unitPanel));
        Set(bm, "m_characterStory", Text("Story", unitPanel));
        var tiers = Go("Tiers", unitPanel);
        // The tier buttons pass 1, 2 and 3 to LoadTalent.
        for (int i = 1; i <= 3; i++) Button("Tier" + i, tiers, bm, "LoadTalent", i, "Tier " + i);
        Set(bm, "m_characterTalentContainer", Go("Talents", unitPanel).transform);
        Set(bm, "m_characterCostumeContainer", Go("Costumes", unitPanel).transform);
        var upgrade = Go("Upgrade", unitPanel);
        var upAnim = upgrade.AddComponent<Animator>();
        upAnim.runtimeAnimatorController = Controller("UpgradeController", "Idle", "Upgraded");
        Set(bm, "m_UpgradeAnimator", upAnim);
        Fields(bm, upgrade, "m_CharacterLevel=Level m_ProgressionStatus=Status m_RequiredExp=RequiredExp");
        Set(bm, "m_LevelProgress", Rect(Go("Progress", upgrade)));
        var levelUp = Button("LevelUp", upgrade);
        // LevelUp has no click listener. Holding it runs PourExp on pointer down, and releasing it
        // runs StopExpPour on pointer up.
        Trigger(levelUp, EventTriggerType.PointerDown, bm, "PourExp");
        Trigger(levelUp, EventTriggerType.PointerUp, bm, "StopExpPour");
        Set(bm, "upgradeLevelButton", levelUp);
        Set(bm, "upgradeTierButton", Off(Button("Promote", upgrade, bm, "UpgradeTier")));

        var up = Add<UnlockingPanel>(unlocking);
        Set(bm, "unlockingPanel", up);
        Set(up, "m_LockedPreview", Img("Preview", unlocking));
        // Requirement is a non-public nested type, so the array and its elements are created by
        // reflection and filled by field name. If the name or visibility stops matching,
        // GetNestedType returns null and CreateInstance throws.
        var reqType = typeof(UnlockingPanel).GetNestedType("Requirement", System.Reflection.BindingFlags.NonPublic);
        var reqs = System.Array.CreateInstance(reqType, 3);
        for (int i = 0; i < 3; i++)
        {
            var rp = Go("Requirement" + (i + 1), unlocking);
            object r = System.Activator.CreateInstance(reqType);
            Set(r, "panel", rp);
            // The Preview, UnitName and Stat fields of each requirement get children made under
            // that requirement's own panel.
            Fields(r, rp, "Preview=@Preview UnitName=Name Stat=Stat");
            reqs.SetValue(r, i);
        }
        Set(up, "m_requirements", reqs);
        Set(up, "nextButton", Button("Next", unlocking, up, "NextPage"));
        Set(up, "previousButton", Button("Previous", unlocking, up, "PreviousPage"));
        Close(unlocking, panels);

        Close(campaignList, panels);
        // Special campaign entries are instantiated under the List child of the campaign list
        // panel.
        fm.specialCampaignParent = Go("List", campaignList).transform;
        fm.specialCampaignPrefab = specialCampaignItem;
        Close(campaign, panels);
        fm.campaignTitle = Text("Title", campaign);
        // Chapter entries go under the Chapters child of the campaign panel.
        fm.chapterParent = Go("Chapters", campaign).transform;
        fm.chapterPrefab = chapter;

        // FormationCanvas: the six formation slots, pre-battle bar, unit panel, stage panel.
        var formationCanvas = gm.formationCanvas = Off(Go("FormationCanvas"));
        var formation = Go("Formation", formationCanvas);
        var fp = fm.m_FormationPanel = Add<FormationPanel>(formation);
        Set(fm, "m_FormationCost", Text("Cost", formation));
        fp.formationItem = new List<CharacterItemUI>();
        for (int i = 0; i < 6; i++)
        {
            var slot = Go("Slot" + (i + 1), formation);
            fp.formationItem.Add(ItemUI(slot));
            // Pointer down passes the slot index (0 to 5) to Hold, and pointer up calls Release
            // with no argument.
            Trigger(slot, EventTriggerType.PointerDown, fp, "Hold", i);
            Trigger(slot, EventTriggerType.PointerUp, fp, "Release");
        }
        var unitList = Panel("FormationPanel", formationCanvas);
        var stagePanel = Panel("StagePanel", formationCanvas);
        var fbar = Go("BottomBar", formationCanvas);
        Button("Unit", fbar, panels, "OpenPanel", unitList, "Unit");
        // Opens the stage panel, then runs LoadActiveCampaignChapter on the same click.
        OnClick(Button("Stage", fbar, panels, "OpenPanel", stagePanel, "Stage"), fm, "LoadActiveCampaignChapter");
        Button("Battle", fbar, gm, "LoadStage", null, "Battle");
        // Returns to town through CameraMovement.ToTown rather than through GamePanels.
        Button("Town", fbar, cameraMovement, "ToTown", null, "Town");

        Close(unitList, panels);
        var flist = Go("CharacterList", unitList);
        flist.AddComponent<CharacterItemUIGroup>();
        Set(fm, "m_characterListContainer", flist.transform);
        // The formation list reuses the same tile, talent and stat layouts as the town unit panel,
        // so changes to those prefabs affect both.
        Set(fm, "m_characterListPrefab", characterItem);
        Set(fm, "m_CharacterBaseStat", Stats(unitList));
        Set(fm, "m_characterTalentContainer", Go("Talents", unitList).transform);
        Set(fm, "talentPrefab", talentItem);
        Set(fm, "rankSelector", rankSelector);

        Close(stagePanel, panels);
        var stages = Go("Stages", stagePanel);
        // Stage toggles are instantiated into this object, which holds the ToggleGroup.
        stages.AddComponent<ToggleGroup>();
        fm.stageParent = stages.transform;
        fm.stagePrefab = stageToggle;
        fm.enemyInfoParent = Go("EnemyInfo", stagePanel).transform;
        fm.enemyInfoPrefab = enemyInfo;

        // BattleCanvas: mana and tier, spawn and item buttons, utility bar, pause and finish panels.
        var battleCanvas = gm.battleCanvas = battle.battleCanvas = Off(Go("BattleCanvas"));
        var res = battle.resourcePanel = Go("BattleResources", battleCanvas);
        var mana = Go("Mana", res);
        battle.m_ManaTransform = Rect(mana);
        Set(battle, "m_manaText", Text("Text", mana));
        var manaUp = Button("ManaUpgrade", res, battle, "UpgradeTier");
        battle.m_manaTier = Img("Tier", manaUp);
        battle.m_upgradeCostText = Text("Cost", manaUp);
        // Three sprites per array, tiers 1 to 3, in the same order for the normal and active
        // looks.
        Set(battle, "m_tierSprite", Sprites("ManaTier1", "ManaTier2", "ManaTier3"));
        Set(battle, "m_tierActiveSprite", Sprites("ManaTier1Active", "ManaTier2Active", "ManaTier3Active"));
        Set(battle, "m_BaseUpgradeCost", 10);
        Button("ResourceToggle", res, battle, "ToggleResourcePanel", null, "Items");
        var allies = battle.m_alliesPanel = Go("Allies", res);
        var items = battle.m_itemPanel = Off(Go("Items", res));
        var spawns = new BattleUnitSpawnButton[6];
        var itemButtons = new BattleItemTriggerButton[6];
        // Spawn(i+1) and Item(i+1) fill index i of their arrays, so button order on screen matches
        // array order.
        for (int i = 0; i < 6; i++)
        {
            var sb = Button("Spawn" + (i + 1), allies);
            var s = spawns[i] = Add<BattleUnitSpawnButton>(sb);
            Fields(s, sb, "unitPortrait=@Portrait unitRankSymbol=@Rank unitCost=Cost");
            OnClick(sb, battle, "SpawnUnit", s);
            // A spawn click first calls SpawnUnit with this button, then Heating on the button
            // itself, in registration order.
            OnClick(sb, s, "Heating");
            var ib = Go("Item" + (i + 1), items);
            ib.AddComponent<Image>();
            var t = itemButtons[i] = Add<BattleItemTriggerButton>(ib);
            Fields(t, ib, "itemPreview=@Preview itemStockText=Stock");
            // Items fire on pointer down, not on click.
            Trigger(ib, EventTriggerType.PointerDown, t, "UseItem");
        }
        Set(battle, "m_unitSpawnButtons", spawns);
        Set(battle, "m_itemTriggerButtons", itemButtons);
        Set(battle, "m_BattleMana", Prefabs.Get("BattleMana"));
        Set(battle, "m_ItemDrop", Prefabs.Get("ItemDrop"));
        battle.m_minimapAlly = Prefabs.Get("MinimapAlly");
        battle.m_minimapEnemy = Prefabs.Get("MinimapEnemy");
        (battle.m_spawnPos, battle.m_minSpawnSpread, battle.m_maxSpawnSpread) = (-104f, -3.5f, -1f);

        var utility = battle.utilityPanel = Go("Utility", battleCanvas);
        Fields(battle, utility, "waveNumber=Wave unitNumber=Units statText=Stat");
        Button("Pause", utility, battle, "PauseBattle", null, "Pause");
        // The speed buttons pass their multiplier: 2 for x2, and 1 to return to normal.
        Button("Speed", utility, battle, "SetBattleSpeed", 2f, "x2");
        Button("NormalSpeed", utility, battle, "SetBattleSpeed", 1f, "x1");
        var pause = battle.pausePanel = Panel("PausePanel", battleCanvas);
        Button("Resume", pause, battle, "ResumeBattle", null, "Resume");
        Button("Abandon", pause, battle, "Abandon", null, "Abandon");

        var win = battle.finishWinPanel = Panel("FinishWinPanel", battleCanvas);
        Fields(battle, win, "nameText=Name lvlText=Level playTimeText=PlayTime expText=Exp goldText=Gold chestText=Chest");
        Set(battle, "lvlProgress", Rect(Go("LevelProgress", win)));
        // An empty array, so the win panel has no acquired-item slots.
        Set(battle, "acquiredItemsUI", new BattleResourceUI[0]);
        Set(battle, "m_FinishSkipButton", Button("Skip", win, battle, "SkipFinishProcess", null, "Skip"));
        var lose = battle.finishLosePanel = Panel("FinishLosePanel", battleCanvas);
        Text("Text", lose, "Defeat");
        // Each finish panel gets its own Town and Retry buttons. Because win is handled last, both
        // fields end up pointing at the win panel's buttons.
        foreach (var p in new[] { lose, win })
        {
            Set(battle, "m_FinishTownButton", Button("Town", p, cameraMovement, "ToTown", null, "Town"));
            Set(battle, "m_FinishRetryButton", Button("Retry", p, gm, "LoadStage", null, "Retry"));
        }

        // BackCanvas: the camera drag area and the minimap.
        var back = gm.backCanvas = Go("BackCanvas");
        var area = Go("UtilityArea", back);
        area.AddComponent<Image>();
        // The drag area is a full EventTrigger. Pointer down starts the camera drag and pointer up
        // ends it.
        gm.utilityArea = area.AddComponent<EventTrigger>();
        Trigger(area, EventTriggerType.PointerDown, cameraMovement, "InitDrag");
        Trigger(area, EventTriggerType.PointerUp, cameraMovement, "EndDrag");
        var minimap = Go("Minimap", back);
        var minimapCamera = cameraMovement.minimapCamera = Rect(Go("MinimapCamera", minimap));
        minimapCamera.sizeDelta = new Vector2(178, 100);
        battle.m_minimapPanel = Go("Units", minimap).transform;

        // FrontCanvas: user info, settings, quit and dialog panels, above everything.
        var front = gm.frontCanvas = Go("FrontCanvas");
        var info = Panel("UserInfoPanel", front);
        Set(bm, "userInfoPanel", info);
        // The icon preview shows the resource icons from the game configuration.
        Add<IconPreview>("Icons", info).icons = GameData.GameConfiguration.resourceIcon;
        Close(info, panels);
        var settings = Panel("SettingsPanel", front);
        // This is where the settings button built in the top bar gets its listener, now that the
        // panel exists.
        OnClick(settingsButton, panels, "OpenPanel", settings);
        // The BGM and SFX handlers are paired with their slider names, so each handler's field
        // named slider gets its own slider.
        foreach (var (n, h) in new (string, object)[] { ("BGM", bgm), ("SFX", sfx) })
        {
            var s = Add<Slider>(n, settings);
            (s.minValue, s.maxValue, s.value) = (0, 1, 1);
            Set(h, "slider", s);
        }
        Button("Reset", settings, gm, "ResetUserData", null, "Reset profile");
        Close(settings, panels);
        var quit = Panel("QuitPanel", front);
        Set(panels, "m_quitPanel", quit);
        Text("Text", quit, "Quit the game?");
        Button("Yes", quit, gm, "QuitGame", null, "Yes");
        // No closes the quit panel through PreviousPanel rather than a dedicated handler.
        Button("No", quit, panels, "PreviousPanel", null, "No");

        var dialogPanel = Panel("DialogPanel", front);
        // Tapping anywhere on the dialog panel calls SkipSentence.
        OnClick(dialogPanel, dialog, "SkipSentence");
        var dialogAnim = dialogPanel.AddComponent<Animator>();
        dialogAnim.runtimeAnimatorController = Controller("DialogController", "Idle", "Left", "Right");
        Set(dialog, "dialogPanel", dialogPanel);
        Set(dialog, "dialogAnim", dialogAnim);
        Fields(dialog, dialogPanel, "leftCharacter=@Left rightCharacter=@Right leftName=LeftName rightName=RightName dialogText=Text");
        Set(dialog, "dialogData", GameData.DialogData);

        // UserCreationPanel: nickname and done.
        var creation = Off(Go("UserCreationPanel"));
        Text("Title", creation, "Choose a nickname");
        // The nickname field and the creation panel are stored on the GameManager so
        // DoneUserCreation can read the typed name.
        Set(gm, "m_UserNicknameField", Add<TMP_InputField>("NicknameField", creation));
        Button("Done", creation, gm, "DoneUserCreation", null, "Done");
        Set(gm, "m_UserCreationPanel", creation);

        // The camera: orthographic, tagged main.
        cam.tag = "MainCamera";
        var camera = cam.AddComponent<Camera>();
        (camera.orthographic, camera.orthographicSize) = (true, 5);
        cam.transform.position = new Vector3(-163.6f, 0, -10);
    }
}
