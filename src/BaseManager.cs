/*
 * Drives the base screen: it shows the player's profile and resources, builds one list entry per
 * unit, and fills in the selected unit's stats, talents, story, costumes and the level and tier
 * upgrade controls. Clicking an entry calls LoadCharacterData and then LoadUpgradePanel, which
 * copies the selected construct into m_UpgradedConstruct. UpdateUpgradePanel writes that copy back
 * into the user's unit array and then reloads the character view. PourExp starts a coroutine that
 * turns shards into experience once per frame until the shards run out, level 30 is reached or
 * StopExpPour is called, and StopExpPour saves the user data.
 */
using Firebase.Auth;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BaseManager : MonoBehaviour
{
    [Header("User Data UI")]
    [SerializeField] GameObject userInfoPanel;
    [SerializeField] TextMeshProUGUI userNickname, userLevel;
    [Header("Resources")]
    [SerializeField] TextMeshProUGUI goldText;
    [SerializeField] TextMeshProUGUI crystalText,shardText, energyText;
    [Header("Environment")]
    public Environtment environment;
    GameManager gameManager;
    [Header("Unit Panel")]
    [SerializeField] GameObject m_characterListPrefab;
    [SerializeField] GameObject m_talentPrefab, m_costumePrefab, m_characterUnlockerPrefab;
    [SerializeField] Transform m_characterListContainer, m_characterTalentContainer,m_characterCostumeContainer;
    [SerializeField] TextMeshProUGUI m_characterStory;
    [SerializeField] BaseCharacterDataUIContainer m_CharacterBaseStat;
    [Header("Unlocking Unit")]
    [SerializeField] UnlockingPanel unlockingPanel;
    [Header("Upgrade Unit")]
    [SerializeField] GameObject upgradeLevelButton;
    [SerializeField] GameObject upgradeTierButton;
    [SerializeField] TextMeshProUGUI m_CharacterLevel, m_ProgressionStatus, m_RequiredExp;
    [SerializeField] RectTransform m_LevelProgress;
    [SerializeField] Animator m_UpgradeAnimator;
    Coroutine ExpPour;
    CharacterConstruct m_UpgradedConstruct;
    /// <summary>
    /// Talent tier on display; it is kept when the player switches characters, so LoadCharacterData
    /// reloads the same tier.
    /// </summary>
    int m_TalentTier = 1;
    /// <summary>
    /// Filled in the order of UnitData.units, but UpgradeTier and LoadCharacterData index it by
    /// CharacterID, so entry i must belong to the unit whose CharacterID is i.
    /// </summary>
    List<CharacterItemUI> m_CharacterItem = new List<CharacterItemUI>();
    List<CharacterCostumeUI> m_CharacterCostume = new List<CharacterCostumeUI>();

    /// <summary>
    /// Caches the GameManager that the other methods use through gameManager, so they need Start to
    /// have run first.
    /// </summary>
    void Start() {
        gameManager = GameManager.Instance;
        GameConfiguration.InitBaseStatUI(m_CharacterBaseStat);
    }

    public void LoadUserData() {
        UserData user = GameManager.Instance.user;
        userNickname.text = user.PlayerNickname;
        userLevel.text = "lv " + user.Level.ToString();
        goldText.text = user.Gold.ToString();
        // Free and paid crystals are shown as one sum.
        crystalText.text = (user.FreeCrystals + user.PaidCrystals).ToString();
        shardText.text = user.Shards.ToString();
        energyText.text = user.Energy.ToString();
    }

    #region User Info
    public void LoadUserInfo() {
        gameManager.gamePanels.OpenPanel(userInfoPanel);
    }

    #endregion

    #region Unit Panel
    public void LoadUnitPanel() {
        // Old entries are destroyed first, so reopening the panel does not duplicate the list.
        foreach (CharacterItemUI cg in m_CharacterItem) Destroy(cg.gameObject);
        m_CharacterItem.Clear();
        CharacterConstruct[] cs = gameManager.user.UnitData.units;
        for (int i = 0; i < cs.Length; i++) {
            // A copy of i, so each click listener captures its own index and not the loop's final
            // value.
            int n = i;
            CharacterItemUI temp = Instantiate(m_characterListPrefab, m_characterListContainer).GetComponent<CharacterItemUI>();
            temp.LoadItemUI(cs[i]);
            temp.group = m_characterListContainer.GetComponent<CharacterItemUIGroup>();
            temp.GetComponent<Button>().onClick.AddListener(() => { LoadCharacterData(n); LoadUpgradePanel(); });
            // Tier 0 marks a locked unit, and it gets an unlocker overlay parented to its entry.
            if (cs[i].Tier == 0) Instantiate(m_characterUnlockerPrefab, temp.transform).GetComponent<CharacterUnlocker>().Init(temp);
            m_CharacterItem.Add(temp);
        }
        // Selects the first unit by default; index 0 is read with no check, so the unit array must
        // not be empty.
        m_CharacterItem[0].BaseClicked();
        LoadCharacterData(0);
        LoadUpgradePanel();
    }

    /// <summary>
    /// id is used both as an index into UnitData.units and into m_CharacterItem.
    /// </summary>
    public void LoadCharacterData(int id) {
        gameManager.SelectedCharacter = gameManager.user.UnitData.units[id];
        gameManager.LoadCharacterInfo(m_CharacterBaseStat);
        LoadTalent(m_TalentTier);
        m_characterStory.text = gameManager.gameLibrary.GetCharacterData(gameManager.SelectedCharacter).CharacterStory;
        m_CharacterItem[id].LoadItemUI(gameManager.SelectedCharacter);
        LoadCostumeData();
    }

    public void LoadTalent(int tier) {
        gameManager.LoadCharacterTalent(m_characterTalentContainer,m_talentPrefab, tier , true);
        m_TalentTier = tier;
    }

    void LoadCostumeData() {
        foreach (CharacterCostumeUI cg in m_CharacterCostume) Destroy(cg.gameObject);
        m_CharacterCostume.Clear();
        CharacterCostume[] cc = gameManager.gameLibrary.GetCharacterData(gameManager.SelectedCharacter).CharacterCostume;
        for (int i = 0; i < cc.Length; i++) {
            CharacterCostumeUI temp = Instantiate(m_costumePrefab, m_characterCostumeContainer).GetComponent<CharacterCostumeUI>();
            // A costume counts as owned when the stored unit's OwnedCostume holds its position in
            // the costume array.
            temp.Init(cc[i], i, gameManager.user.UnitData.units[gameManager.SelectedCharacter.CharacterID].OwnedCostume.Contains(i));
            m_CharacterCostume.Add(temp);
        }
    }
    #endregion

    #region Unlocking Panel
    public void OpenUnlockingPanel(CharacterConstruct cc){
        gameManager.gamePanels.OpenPanel(unlockingPanel.gameObject);
        unlockingPanel.Init(GameManager.Instance.gameLibrary.GetCharacterData(cc));
    }

    void CloseUnlockingPanel() {
        // Removes itself from OnBack before going back, so a later back press does not call it
        // again.
        gameManager.gamePanels.OnBack -= CloseUnlockingPanel;
        gameManager.gamePanels.PreviousPanel();
    }
    #endregion

    #region Upgrade
    public void LoadUpgradePanel() {
        // Takes the selected construct as the working copy that the upgrade methods change and
        // then write back.
        m_UpgradedConstruct = gameManager.SelectedCharacter;
        UpdateUpgradePanel();
    }

    public void UpgradeTier() {
        // Tier is capped at 3, and further calls do nothing.
        if (m_UpgradedConstruct.Tier >= 3) return;
        m_UpgradedConstruct.Tier++;
        m_UpgradedConstruct.CharacterExperience = 0;
        // Both the working copy and the stored unit are promoted and reset to 0 experience, so the
        // write-back in UpdateUpgradePanel stays consistent.
        gameManager.user.UnitData.units[m_UpgradedConstruct.CharacterID].Tier++;
        gameManager.user.UnitData.units[m_UpgradedConstruct.CharacterID].CharacterExperience = 0;
        m_CharacterItem[m_UpgradedConstruct.CharacterID].LoadItemUI(gameManager.user.UnitData.units[m_UpgradedConstruct.CharacterID]);
        UpdateUpgradePanel();
        gameManager.SaveUserData();
        gameManager.sFXHandler.PlaySFX(SoundEffectType._UI_UPGRADE);
        m_UpgradeAnimator.SetTrigger("Upgraded");
    }

    void UpdateUpgradePanel() {
        int leftOut;
        // As used here, required is the experience a level needs and leftOut is the progress
        // already made in it. Example: with required 200 and leftOut 50 the text shows 150, and
        // the bar sits at 475 × 0.25 = 118.75.
        float required = m_UpgradedConstruct.RequiredExperience(out leftOut);
        m_CharacterLevel.text = m_UpgradedConstruct.CharacterLevel.ToString();
        m_RequiredExp.text = (required - leftOut).ToString();
        m_LevelProgress.anchoredPosition = new Vector2(475f * (leftOut / required),0);
        // Below the level cap of 30 the level button shows; at the cap the promotion button
        // replaces it, and the bar is drawn full.
        if (m_UpgradedConstruct.CharacterLevel < 30)
        {
            upgradeLevelButton.SetActive(true);
            upgradeTierButton.SetActive(false);
            m_ProgressionStatus.text = "Next Lv";
            // The level button is only drawn active while the player has any shards.
            upgradeLevelButton.GetComponent<Image>().material = gameManager.user.Shards > 0 ?
                GameConfiguration.AzureMaterial : GameConfiguration.GrayMaterial;
        }
        else
        {
            upgradeLevelButton.SetActive(false);
            upgradeTierButton.SetActive(true);
            m_ProgressionStatus.text = m_UpgradedConstruct.Tier < 3 ? "PROMOTION" : "MAXED";
            m_RequiredExp.text = string.Empty;
            m_LevelProgress.anchoredPosition = new Vector2(475f,0f);
            upgradeTierButton.GetComponent<Image>().material = m_UpgradedConstruct.Tier < 3 ?
                GameConfiguration.AzureMaterial : GameConfiguration.GrayMaterial;
        }
        // Writing back before LoadCharacterData matters, because that method reselects units[id]
        // and would otherwise show the old data.
        gameManager.user.UnitData.units[m_UpgradedConstruct.CharacterID] = m_UpgradedConstruct;
        LoadCharacterData(m_UpgradedConstruct.CharacterID);
    }

    public void PourExp() {
        upgradeLevelButton.GetComponent<Image>().material = GameConfiguration.VermillionMaterial;
        gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        ExpPour = StartCoroutine(PouringExp());
    }

    IEnumerator PouringExp() {
        // speed is experience per second, and multiplier sets how fast speed grows while the pour
        // goes on.
        float multiplier = 0.1f,speed = 100f; float poured = 0;
        int lastLevel = m_UpgradedConstruct.CharacterLevel;
        UserData user = gameManager.user;
        while (user.Shards > 0) {
            int leftOut; float required = m_UpgradedConstruct.RequiredExperience(out leftOut);
            // Each frame pours speed × deltaTime, capped by the shards held or by the level's
            // requirement. Example: speed 100 at 0.016 s gives 1.6, which the cast below cuts to
            // 1.
            if (user.Shards < required) poured = Mathf.Clamp((speed * Time.deltaTime),0, user.Shards);
            else { poured = Mathf.Clamp((speed * Time.deltaTime), 0 , required); }
            m_UpgradedConstruct.CharacterExperience += (int)poured;
            user.Shards -= (int)poured;
            shardText.text = user.Shards.ToString();
            m_RequiredExp.text = (required - leftOut).ToString();
            m_LevelProgress.anchoredPosition = new Vector2(475f * (leftOut / required), 0);
            yield return null;
            // After a frame, a higher level means the threshold was passed, so the overflow
            // leftOut is taken off the experience and given back as shards.
            if (lastLevel < m_UpgradedConstruct.CharacterLevel) {
                required = m_UpgradedConstruct.RequiredExperience(out leftOut);
                m_UpgradedConstruct.CharacterExperience -= leftOut;
                user.Shards += leftOut;
                gameManager.sFXHandler.PlaySFX(SoundEffectType._UI_UPGRADE);
                m_UpgradeAnimator.SetTrigger("Upgraded");
                // Level 30 is the cap, so pouring ends here and StopExpPour saves.
                if (m_UpgradedConstruct.CharacterLevel == 30) {
                    StopExpPour();
                    yield break;
                }
                UpdateUpgradePanel();
                upgradeLevelButton.GetComponent<Image>().material = GameConfiguration.VermillionMaterial;
                // speed / 200 stays below the floor of 100 unless speed tops 20000, so speed
                // mostly drops back to 100 after each level-up.
                speed = Mathf.Clamp((speed / 200f), 100f, Mathf.Infinity);
                lastLevel = m_UpgradedConstruct.CharacterLevel;
                // Pauses 0.2 s after each level-up before pouring again.
                yield return new WaitForSeconds(0.2f);
            }
            // multiplier grows by its own share each frame within 0.1 to 8, and speed gains
            // required × multiplier per second, capped at four times the level's requirement.
            multiplier = Mathf.Clamp((multiplier + (Time.deltaTime * multiplier)), 0.1f, 8);
            speed = Mathf.Clamp((speed + (Time.deltaTime * (required * multiplier))), 1, required * 4);
            gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_LOADING);
        }
        StopExpPour();
    }

    public void StopExpPour() {
        if (ExpPour != null) StopCoroutine(ExpPour);
        // New levels may now meet unlock requirements, so every unlocker in the scene checks
        // again.
        foreach (CharacterUnlocker cu in FindObjectsOfType<CharacterUnlocker>()) cu.Refresh();
        gameManager.user.UnitData.units[m_UpgradedConstruct.CharacterID] = m_UpgradedConstruct;
        upgradeLevelButton.GetComponent<Image>().material = GameConfiguration.AzureMaterial;
        shardText.text = gameManager.user.Shards.ToString();
        UpdateUpgradePanel();
        gameManager.SaveUserData();
    }
    #endregion
}
