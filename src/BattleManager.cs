/*
 * Runs one battle as a singleton. BattleInit resets counters, item stocks and the tier, then
 * starts mana regeneration and a once-per-second BattleStat tick. Mana is spent on units and tier
 * upgrades and comes in through AddMana, from regeneration and from pickups. Time scale is the
 * product of world, battle and game speeds, so the gate's slow motion, the speed setting and pause
 * all combine. A stage ends through FinishStage, called by the gate or by FinishingStage once the
 * last wave's enemies are gone. For a win or a survival run, FinishingProcess then counts up the
 * rewards, credits them to the user and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattleManager : MonoBehaviour {
    /// <summary>
    /// Only the first instance to wake sets Instance and creates the ally and enemy lists.
    /// </summary>
    public static BattleManager Instance;
    private GameManager gameManager;

    [Header("Ally Spawn Parameter")]
    public float m_spawnPos;
    public float m_minSpawnSpread;
    public float m_maxSpawnSpread;
    /// <summary>
    /// Six formation constructs, one per spawn button index, read in BattleInit.
    /// </summary>
    private CharacterConstruct[] m_usedAllies;

    public List<Character> allies;
    public List<Character> enemies;

    [SerializeField]
    private GameObject m_BattleMana;
    [SerializeField]
    private GameObject m_ItemDrop;

    /// <summary>
    /// Current mana tier. It also sets the ally cap, which is m_Tier * 10.
    /// </summary>
    private int m_Tier;
    private int m_upgradeCost;
    [SerializeField]
    private int m_BaseUpgradeCost;

    [Header("Battle Resource UI")]
    public RectTransform m_ManaTransform;
    public Transform m_minimapPanel;
    public Image m_manaTier;
    [SerializeField]
    private Sprite[] m_tierSprite;
    [SerializeField]
    private Sprite[] m_tierActiveSprite;
    public TextMeshProUGUI m_upgradeCostText;
    [SerializeField]
    private TextMeshProUGUI m_manaText;


    [Header("Battle Unit UI")]
    public GameObject m_minimapAlly;
    public GameObject m_minimapEnemy;
    public GameObject m_alliesPanel;
    [SerializeField]
    private BattleUnitSpawnButton[] m_unitSpawnButtons;

    [Header("Battle Item UI")]
    public GameObject m_itemPanel;
    [SerializeField]
    private BattleItemTriggerButton[] m_itemTriggerButtons;

    public int[] PossibleDrop { get; private set; }

    private bool m_survival;

    [Header("Battle Panels")]
    public GameObject battleCanvas;
    public GameObject finishWinPanel;
    public GameObject finishLosePanel;
    public GameObject resourcePanel;
    public GameObject utilityPanel;
    public GameObject pausePanel;

    [Header("Battle Prequisites")]
    public WaveHandler waveHandler;
    public BattleGate battleGate;
    public TextMeshProUGUI statText;

    [Header("Finish Panel UI")]
    [SerializeField]
    private GameObject m_FinishSkipButton;
    [SerializeField]
    private GameObject m_FinishTownButton;
    [SerializeField]
    private GameObject m_FinishRetryButton;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI lvlText;
    [SerializeField]
    private RectTransform lvlProgress;
    [SerializeField]
    private TextMeshProUGUI playTimeText;
    [SerializeField]
    private TextMeshProUGUI expText;
    [SerializeField]
    private TextMeshProUGUI goldText;
    [SerializeField]
    private TextMeshProUGUI chestText;
    [SerializeField]
    private BattleResourceUI[] acquiredItemsUI;
    private bool m_FinishProcessSkip;

    [SerializeField]
    private TextMeshProUGUI waveNumber;
    [SerializeField]
    private TextMeshProUGUI unitNumber;

    private int playTime;
    private int acquiredExp;
    private int acquiredGolds;
    private int acquiredShards;
    private int minionKilled;
    private int bossKilled;
    private Dictionary<string, ConsumeableItem> acquiredItems = new Dictionary<string, ConsumeableItem>();
    public bool StageFinished {
        get;private set;
    }

    /// <summary>
    /// Divisor on the regeneration interval. The value 1 is normal, and each active ManaBoon adds
    /// its value for its duration.
    /// </summary>
    private int m_manaRegenerationBoon = 1;

    private void Awake() {
        if(Instance == null) {
            Instance = this;
            allies = new List<Character>();
            enemies = new List<Character>();
        }
    }

    private void Start() {
        gameManager = GameManager.Instance;
    }

    public void BattleInit() {
        StageFinished = false;
        m_survival = gameManager.ActiveStageData.survival;
        // Hooks the back action to pause. PauseBattle and ResumeBattle then swap this subscription
        // on each press.
        gameManager.gamePanels.OnBack += PauseBattle;
        playTime = 0;
        acquiredExp = 0;
        acquiredGolds = 0;
        acquiredShards = 0;
        minionKilled = 0;
        bossKilled = 0;
        PossibleDrop = gameManager.ActiveStageData.possibleDrop;
        waveHandler.WaveInit(m_survival);
        battleGate.ShieldBack();

        gameManager.bGMHandler.ChangeBGM(2, true);
        SetTimeScale();
        // BattleStat runs every second and advances playTime, which is later reported as the score
        // and shown on the finish panel.
        InvokeRepeating("BattleStat", 0, 1);
        m_Tier = 0;
        m_usedAllies = gameManager.formationManager.ActiveFormationUnits;
        for (int i = 0; i < 6; i++) {
            m_unitSpawnButtons[i].Init(m_usedAllies[i]);
            // Each used item's stock is zeroed before its button is set up, so a battle starts
            // with empty slots that only drops refill.
            gameManager.gameLibrary.ItemLibrary.ConsumeableItem(gameManager.UsedItem[i]).Stock = 0;
            m_itemTriggerButtons[i].Init(gameManager.gameLibrary.ItemLibrary.ConsumeableItem(gameManager.UsedItem[i]));
        }
        m_upgradeCost = 0;
        Mana = 0;
        AddMana(0);
        // A boon still waiting out its duration when the last battle ended never took itself off.
        m_manaRegenerationBoon = 1;
        // The regeneration coroutine yields at once on its one-second wait. That means UpgradeTier
        // below has already raised the tier to 1 before the first interval is computed.
        StartCoroutine(ManaRegeneration());
        // With mana and cost both at 0, this upgrade always succeeds. The tier becomes 1 and the
        // next cost is m_BaseUpgradeCost * 2, for example 20 for a base of 10.
        UpgradeTier();

        finishWinPanel.SetActive(false);
        finishLosePanel.SetActive(false);
        resourcePanel.SetActive(true);
        utilityPanel.SetActive(true);
        battleCanvas.SetActive(true);
    }

    public void SpawnUnit(BattleUnitSpawnButton spawn) {
        CharacterConstruct construct = spawn.Construct;
        if(Mana < spawn.Cost) {
            return;
        }
        Instantiate(gameManager.gameLibrary.GetCharacterData(construct).CharacterPrefab, new Vector3(m_spawnPos, UnityEngine.Random.Range(m_minSpawnSpread, m_maxSpawnSpread), 0), Quaternion.identity).GetComponent<Character>().Init(construct);
        AddMana(-spawn.Cost);
        // Once the ally count reaches m_Tier * 10 (20 at tier 2), every spawn button is disabled
        // until BattleStat sees the count below the cap.
        if(allies.Count >= m_Tier * 10) {
            foreach(BattleUnitSpawnButton usb in m_unitSpawnButtons) {
                usb.ToggleAvailability(false);
            }
        }
    }

    public void UseItem(int itemID) {
        ConsumeableItem item = gameManager.gameLibrary.ItemLibrary.ConsumeableItem(itemID);
    }

    public void RefreshItemStock() {
        for (int i = 0; i < 6; i++) {
            m_itemTriggerButtons[i].Init(gameManager.gameLibrary.ItemLibrary.ConsumeableItem(gameManager.UsedItem[i]));
        }
    }

    public void DropItem(Vector3 pos, int id) {
        Instantiate(m_ItemDrop, pos, Quaternion.identity).GetComponent<BattleItemDrop>().Init(id);
    }

    public void AddMana(int value) {
        Mana += value;
        m_manaText.text = Mana.ToString();
        // The tier badge shows the active sprite when an upgrade is affordable. The index is
        // m_Tier - 1 clamped to 0..2, so tier 0 uses the first sprite and tiers 3 to 5 share the
        // last one.
        m_manaTier.sprite = Mana >= m_upgradeCost ? m_tierActiveSprite[Mathf.Clamp(m_Tier - 1, 0, 2)] : m_tierSprite[Mathf.Clamp(m_Tier - 1, 0, 2)];
    }

    public void BoonMana(int value, float duration) {
        StartCoroutine(ManaBoon(value, duration));
    }

    public int Mana {
        get;private set;
    }

    public void UpgradeTier() {
        // Upgrades stop at tier 5. The cost is base times 2^tier, for example a base of 10 gives
        // 40 at tier 2 and 320 at tier 5, where the label reads Max.
        if(Mana >= m_upgradeCost && m_Tier < 5) {
            AddMana(-m_upgradeCost);
            m_Tier++;
            for (int i = 0; i < 6; i++) {
                if (m_usedAllies[i].IsAlly) {
                    // Only ally slots are toggled. A slot becomes usable once its construct's tier
                    // is at most the new tier.
                    m_unitSpawnButtons[i].ToggleAvailability(m_usedAllies[i].Tier <= m_Tier);
                }
            }
            m_upgradeCost = (int)(m_BaseUpgradeCost * Mathf.Pow(2f, m_Tier));
            m_upgradeCostText.text = m_Tier == 5 ? "Max" : m_upgradeCost.ToString();
        }
    }

    private IEnumerator ManaBoon(int value, float duration) {
        // Boons stack additively: two +1 boons give a divisor of 3 until each one expires.
        m_manaRegenerationBoon += value;
        yield return new WaitForSeconds(duration);
        m_manaRegenerationBoon -= value;
	}

    private IEnumerator ManaRegeneration() {
        yield return new WaitForSeconds(1f);
        // The loop stops when StageFinished is set, and ResetWorld also ends it by stopping all
        // coroutines.
        while (!StageFinished) {
            AddMana(1);
            // By operator precedence the interval is 1.2 / (1 + m_Tier - 1/m_Tier) / boon. Tier 1
            // gives 1.2 s and tier 2 gives 1.2 / 2.5 = 0.48 s; a boon divisor of 2 halves either
            // value.
            yield return new WaitForSeconds(1.2f / (1 + (m_Tier - 1f / m_Tier)) / m_manaRegenerationBoon);
        }
    }

    public void DropMana(Vector3 pos, int count) {
        StartCoroutine(GenerateBattleMana(pos, count));
    }

    private IEnumerator GenerateBattleMana(Vector3 pos, int count) {
        // Spawns count pickups with random gaps of 0.01 to 0.1 s. A count of zero or less spawns
        // none.
        while(count > 0) {
            Instantiate(m_BattleMana, pos, Quaternion.identity);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f, 0.1f));
            count--;
        }
    }

    public void ToggleResourcePanel() {
        m_itemPanel.SetActive(!m_itemPanel.activeSelf);
    }

    public RectTransform InitMinimap(bool isAlly) {
        return Instantiate(isAlly ? m_minimapAlly : m_minimapEnemy, m_minimapPanel).GetComponent<RectTransform>();
    }

    public void KillAll() {
        // The loop runs over a snapshot copy rather than the live ally and enemy lists.
        List<Character> all = new List<Character>(allies);
        all.AddRange(enemies);
        foreach(Character c in all) {
            c.SetState(CharacterState.Dead);
        }
    }

    public void SetBattleSpeed(float value) {
        m_battleSpeed = value;
        SetTimeScale();
    }

    public void SetWorldSpeed(float value) {
        m_worldSpeed = value;
        SetTimeScale();
    }

    public void SetGameSpeed(float value) {
        m_gameSpeed = value;
        SetTimeScale();
    }

    private float m_worldSpeed = 1;
    private float m_battleSpeed = 1;
    private float m_gameSpeed = 1;

    private void SetTimeScale() {
        BattleFeedback.Instance.SetSFXSpeed(m_battleSpeed);
        // SFX speed follows only the battle speed, while the time scale multiplies all three. For
        // example, world 0.2 with battle 2 runs at 0.4, and a game speed of 0 stops everything.
        Time.timeScale = m_worldSpeed * m_battleSpeed * m_gameSpeed;
    }

    public void PauseBattle() {
        // Swapping the back handler makes the next back press resume instead of pausing again.
        gameManager.gamePanels.OnBack -= PauseBattle;
        gameManager.gamePanels.OnBack += ResumeBattle;
        gameManager.cameraMovement.StopAllCoroutines();
        gameManager.gamePanels.OpenPanel(pausePanel);
        SetGameSpeed(0);
    }

    public void ResumeBattle() {
        gameManager.gamePanels.OnBack -= ResumeBattle;
        gameManager.gamePanels.PreviousPanel();
        gameManager.gamePanels.OnBack += PauseBattle;
        SetGameSpeed(1);
    }

    public void LastWave() {
        StartCoroutine(FinishingStage());
    }

    private IEnumerator FinishingStage() {
        bool win = false;
        // After a 5 s grace period, this polls every 2 s for an empty enemy list. Only that sets
        // win, and then FinishStage(true) follows after a further 1 s pause.
        yield return new WaitForSeconds(5);
        while (!StageFinished) {
            if(enemies.Count == 0) {
                win = true;
                StageFinished = true;
            }
            yield return new WaitForSeconds(2);
        }
        if (win) {
            yield return new WaitForSeconds(1);
            FinishStage(true);
        }
    }

    public void FinishStage(bool won) {
        // ResetWorld calls StopAllCoroutines, so it has to run before FinishingProcess starts
        // below; otherwise the tally would be stopped at once.
        ResetWorld();
        Social.ReportScore(playTime, "LEADERBOARD_ID_PLACEHOLDER", (bool success) => { });
        // Survival runs always get the win panel and the reward tally, even when the gate reported
        // a loss.
        if (won || m_survival) { //승리 or 서바이벌
            gameManager.bGMHandler.ChangeBGM(4, false);
            finishWinPanel.SetActive(true);
            StartCoroutine(FinishingProcess());
        }
        else { //패배
            gameManager.bGMHandler.ChangeBGM(4, false);
            finishLosePanel.SetActive(true);
        }
    }

    public void Abandon() {
        ResetWorld();
        gameManager.cameraMovement.ToTown();
    }

    private void ResetWorld() {
        // CancelInvoke comes first so that it ends BattleStat without cancelling the KillAll
        // invoke scheduled at the end.
        CancelInvoke();
        SetWorldSpeed(1);
        SetGameSpeed(1);
        StopAllCoroutines();
        waveHandler.StopAllCoroutines();
        Time.timeScale = 1;
        StageFinished = true;
        // Keeps the first two utility triggers and removes the rest.
        gameManager.utilityArea.triggers.RemoveRange(2, gameManager.utilityArea.triggers.Count - 2);
        gameManager.gamePanels.OnBack -= PauseBattle;
        gameManager.gamePanels.OnBack -= ResumeBattle;
        // Closes the pause panel if the stage ended while paused.
        if (pausePanel.activeSelf) {
            gameManager.gamePanels.PreviousPanel();
        }
        resourcePanel.SetActive(false);
        utilityPanel.SetActive(false);
        Invoke("KillAll", 1f);
    }

    public void SkipFinishProcess() {
        m_FinishProcessSkip = true;
        gameManager.sFXHandler.PlaySFX(SoundEffectType._UI_BUTTON);
    }

    private IEnumerator FinishingProcess() {
        UserData user = gameManager.user;
        m_FinishTownButton.SetActive(false);
        m_FinishRetryButton.SetActive(false);
        m_FinishSkipButton.SetActive(true);
        playTimeText.text = "00:00:00";
        expText.text = "0";
        goldText.text = "0";
        chestText.text = "0";
        int exp = user.Experience;
        // RequiredExperience fills exp through its out parameter, and exp is then used as the
        // progress toward required. The bar's x position runs from 90 (empty) to 377.5 (full).
        int required = user.RequiredExperience(out exp);
        int lastLevel = user.Level;
        float poured = 0;
        float speed = required;
        nameText.text = user.PlayerNickname;
        lvlText.text = "lv " + lastLevel;
        lvlProgress.anchoredPosition = new Vector2(90f + 287.5f * ((float)exp / (float)required), -1.2f);
        playTimeText.text = GameConfiguration.TimeFormat(playTime);
        float coeff = 0;
        // Each counter lerps from 0 over about one second of scaled time. The skip flag forces
        // coeff to 1, and since Lerp clamps, the final value shows on that same frame.
        while(coeff < 1) {
            if (m_FinishProcessSkip) {
                coeff = 1;
            }
            coeff += Time.deltaTime;
            // expText counts up to minionKilled; below, goldText counts to bossKilled and
            // chestText to acquiredShards.
            expText.text = ((int)Mathf.Lerp(0, minionKilled, coeff)).ToString();
            gameManager.sFXHandler.PlaySFXOnce(3);
            yield return null;
        }
        yield return new WaitForSeconds(.2f);

        coeff = 0;
        while (coeff < 1) {
            if (m_FinishProcessSkip) {
                coeff = 1;
            }
            coeff += Time.deltaTime;
            goldText.text = ((int)Mathf.Lerp(0, bossKilled, coeff)).ToString();
            gameManager.sFXHandler.PlaySFXOnce(3);
            yield return null;
        }
        yield return new WaitForSeconds(.2f);
        // Gold is credited after the second counter and shards after the third.
        user.Gold += acquiredGolds;

        coeff = 0;
        while (coeff < 1) {
            if (m_FinishProcessSkip) {
                coeff = 1;
            }
            coeff += Time.deltaTime;
            chestText.text = ((int)Mathf.Lerp(0, acquiredShards, coeff)).ToString();
            gameManager.sFXHandler.PlaySFXOnce(3);
            yield return null;
        }
        yield return new WaitForSeconds(.2f);
        user.Shards += acquiredShards;

        // Each frame pours speed * deltaTime experience, capped by what is left and by the current
        // level's requirement. Because speed equals required, a level fills in about a second; for
        // example, required 200 at deltaTime 0.02 pours 4.
        while(acquiredExp > 0) {
            required = user.RequiredExperience(out exp);
            poured = Mathf.Clamp(speed * Time.deltaTime, 0, acquiredExp > required ? required : acquiredExp);
           
            if (m_FinishProcessSkip) {
                // Skipping pours all the remaining experience in one step.
                poured = acquiredExp;
            }
            user.Experience += (int)poured;
            acquiredExp -= (int)poured;


            lvlProgress.anchoredPosition = new Vector2(90f + 287.5f * ((float)exp / (float)required), -1.2f);
            // A level-up shows a full bar for half a second, then resets it to empty and sets
            // speed to the requirement read this frame.
            if(lastLevel < user.Level) {
                gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_LOADING);
                lastLevel = user.Level;
                lvlText.text = "lv " + lastLevel;
                lvlProgress.anchoredPosition = new Vector2(377.5f, -1.2f);
                yield return new WaitForSeconds(.5f);
                lvlProgress.anchoredPosition = new Vector2(90f, -1.2f);
                speed = required;
                gameManager.sFXHandler.PlaySFX(SoundEffectType._UI_UPGRADE);
            }
            gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_LOADING);
            yield return null;
        }
        m_FinishTownButton.SetActive(true);
        m_FinishRetryButton.SetActive(true);
        m_FinishSkipButton.SetActive(false);

        // Clearing the skip flag keeps the next finish screen from starting already skipped.
        // Saving happens only after everything has been credited.
        m_FinishProcessSkip = false;
        gameManager.SaveUserData();
    }

    public void AddExp(int value) {
        acquiredExp += value;
    }

    public void AddGolds(int value) {
        acquiredGolds += value;
    }

    public void AddMinionKill() {
        minionKilled++;
    }

    public void AddBossKill() {
        bossKilled++;
    }

    public void AddShards(int value) {
        acquiredShards += value;
    }

    public void AddItem(ConsumeableItem item) {
        // Items are keyed by name. The first pickup stores the given object, and later ones
        // increment that stored object's Stock.
        if (acquiredItems.ContainsKey(item.ItemName)) {
            acquiredItems[item.ItemName].Stock++;
        }
        else {
            acquiredItems.Add(item.ItemName, item);
        }
    }

 

    private void BattleStat() {
        playTime++;
        // While the ally count is below the m_Tier * 10 cap, this re-enables eligible ally buttons
        // each second, undoing the disable from SpawnUnit once allies drop.
        if (allies.Count < m_Tier * 10) {
            for (int i = 0; i < 6; i++) {
                if (m_usedAllies[i].IsAlly) {
                    m_unitSpawnButtons[i].ToggleAvailability(m_usedAllies[i].Tier <= m_Tier);
                }
            }
        }
        waveNumber.text = "Wave " + waveHandler.CurrentWave;
        // Shows allies over the cap, for example "7 / 20" at tier 2.
        unitNumber.text = allies.Count + " / " + m_Tier * 10;
    }
}
