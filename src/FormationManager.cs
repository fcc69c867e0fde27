/*
 * Builds the pre-battle menus: campaign and chapter buttons, stage toggles with enemy previews,
 * and the unit list for the active formation. Each builder destroys the objects it made last time
 * before instantiating fresh ones. Button and toggle listeners carry the chosen chapter, stage or
 * unit into GameManager. CalculateCost then enables or disables each formation slot from the
 * active formation's cost and the selected character's tier. Formation data is read through
 * GameManager, which is cached in Start, so these properties need Start to have run.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FormationManager : MonoBehaviour
{
  [Header("Unit Formation")]
  public int ActiveFormationId;

  [SerializeField] private GameObject talentPrefab;

  [SerializeField] private GameObject rankSelector;

  private GameManager gameManager;

  /// <summary>
  /// ActiveFormationId must be a valid index into the user's formation list.
  /// </summary>
  public FormationData ActiveFormation => gameManager.user.FormationData.formations[ActiveFormationId];

  public CharacterConstruct[] ActiveFormationUnits =>
    gameManager.user.FormationData.formations[ActiveFormationId].units;

  public int ActiveFormationUnitCount
  {
    get
    {
      // Counts only the slots whose construct is an ally; other entries are ignored.
      var c = 0;
      foreach (var cc in ActiveFormationUnits)
      {
        if (cc.IsAlly)
          c++;
      }

      return c;
    }
  }

  private void Start()
  {
    gameManager = GameManager.Instance;
    GameConfiguration.InitBaseStatUI(m_CharacterBaseStat);
  }

  #region StageSelection

  public GameObject campaignListPanel;
  public GameObject campaignPanel;
  public TextMeshProUGUI campaignTitle;
  public Transform chapterParent, stageParent, enemyInfoParent, specialCampaignParent;
  public GameObject chapterPrefab, stagePrefab, enemyInfoPrefab,specialCampaignPrefab;

  List<GameObject> campaignObject = new List<GameObject>();
  List<GameObject> chapterObject = new List<GameObject>();
  List<GameObject> stageObject = new List<GameObject>();
  List<GameObject> enemyInfoObject = new List<GameObject>();

  public void LoadMainCampaign()
  {
    gameManager.gamePanels.OpenPanel(campaignPanel);
    LoadCampaignData(gameManager.gameLibrary.CampaignLibrary.MainCampaignData);
  }

  public void LoadSpecialCampaignPanel()
  {
    gameManager.gamePanels.OpenPanel(campaignListPanel);
    // Buttons from the previous opening are destroyed so that repeated openings do not stack
    // duplicates.
    foreach (var c in campaignObject)
      Destroy(c);

    campaignObject.Clear();
    foreach (var cp in gameManager.gameLibrary.CampaignLibrary.SpecialCampaignData)
    {
      var campaignItem = Instantiate(specialCampaignPrefab, specialCampaignParent).GetComponent<Button>();
      campaignItem.GetComponentInChildren<TextMeshProUGUI>().text = cp.campaignName;
      // Each foreach iteration captures its own cp, so every button loads its own campaign.
      campaignItem.onClick.AddListener(() =>
      {
        gameManager.gamePanels.OpenPanel(campaignPanel);
        LoadCampaignData(cp);
      });
      campaignObject.Add(campaignItem.gameObject);
    }
  }

  public void LoadSpecialCampaign(int id)
  {
    LoadCampaignData( gameManager.gameLibrary.CampaignLibrary.SpecialCampaignData[id]);
  }

  public void LoadCampaignData(Campaign campaign)
  {
    campaignTitle.text = campaign.campaignName;
    foreach (var c in chapterObject)
      Destroy(c);

    chapterObject.Clear();

    foreach (var cp in campaign.chapterData)
    {
      var chapter = Instantiate(chapterPrefab, chapterParent).GetComponent<Button>();
      chapter.GetComponentInChildren<TextMeshProUGUI>().text = cp.chapterName;
      // A chapter click leaves the menu for the pre-battle view, and the chapter stays on
      // GameManager for LoadActiveCampaignChapter.
      chapter.onClick.AddListener(() =>
      {
        gameManager.ActiveCampaignChapter = cp;
        gameManager.baseCanvas.SetActive(false);
        gameManager.gamePanels.CloseAllPanel();
        gameManager.SetBattleground(cp.campaignChapterBattleground);
        gameManager.cameraMovement.ToPreBattle();
        LoadFormationPanel();
      });
      chapterObject.Add(chapter.gameObject);
    }
  }

  public void LoadActiveCampaignChapter()
  {
    LoadChapter(gameManager.ActiveCampaignChapter);
  }

  private void LoadChapter(CampaignChapter cp)
  {
    foreach (var s in stageObject)
      Destroy(s);

    stageObject.Clear();

    foreach (var sd in cp.stageData)
    {
      var newStage = Instantiate(stagePrefab, stageParent).GetComponent<Toggle>();
      // All stage toggles share the parent's ToggleGroup, so only one stage is on at a time.
      newStage.group = stageParent.GetComponent<ToggleGroup>();
      newStage.GetComponentInChildren<TextMeshProUGUI>().text = sd.stageName;
      newStage.onValueChanged.AddListener((a) =>
      {
        // onValueChanged also fires when a toggle turns off, and the isOn check ignores that case.
        if (newStage.isOn)
        {
          gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
          LoadStageData(sd);
          gameManager.ActiveStageData = sd;
        }
      });
      stageObject.Add(newStage.gameObject);
    }

    // Switching the first stage on selects it by default, so the chapter needs at least one stage.
    stageObject[0].GetComponent<Toggle>().isOn = true;
  }

  private void LoadStageData(StageData sd)
  {
    foreach (var e in enemyInfoObject)
      Destroy(e);

    enemyInfoObject.Clear();

    // Each wave entry is an index into the enemy library, and its portrait goes on the prefab's
    // first child.
    foreach (var c in sd.waveInfo.m_waveEnemy)
    {
      var enemyInfo = Instantiate(enemyInfoPrefab, enemyInfoParent);
      enemyInfo.transform.GetChild(0).GetComponent<Image>().sprite = 
        gameManager.gameLibrary.CharacterLibrary.EnemyData[c].CharacterPortrait;
      enemyInfoObject.Add(enemyInfo);
    }
  }
  #endregion

  #region UnitsFormation

  public FormationPanel m_FormationPanel;
  [SerializeField] private TextMeshProUGUI m_FormationCost;
  [SerializeField] private GameObject m_characterListPrefab;
  [SerializeField] private Transform m_characterListContainer;
  [SerializeField] private Transform m_characterTalentContainer;
  [SerializeField] private BaseCharacterDataUIContainer m_CharacterBaseStat;


  [HideInInspector] public List<CharacterItemUI> m_CharacterItem = new List<CharacterItemUI>();

  public void LoadFormationPanel()
  {
    foreach (var ci in m_CharacterItem)
      Destroy(ci.gameObject);

    m_CharacterItem.Clear();
    var units = gameManager.user.UnitData.units;
    for (var i = 0; i < units.Length; i++)
    {
      var newCharacter = Instantiate(m_characterListPrefab, m_characterListContainer).GetComponent<CharacterItemUI>();
      newCharacter.SetIndex(i);
      newCharacter.LoadItemUI(units[i]);
      newCharacter.group = m_characterListContainer.GetComponent<CharacterItemUIGroup>();
      // Clicking an entry selects its construct, and the rank symbol gets a Button added at
      // runtime that opens the rank selector.
      newCharacter.GetComponent<Button>().onClick.AddListener(() => { SetSelectedCharacter(newCharacter.construct); });
      newCharacter.RankSymbol.gameObject.AddComponent<Button>().onClick
        .AddListener(() => { OpenRankSelector(newCharacter); });
      m_CharacterItem.Add(newCharacter);
    }

    m_FormationPanel.LoadFormation();
    // The first unit is selected by default, which needs the user to own at least one unit.
    m_CharacterItem[0].BaseClicked();
    SetSelectedCharacter(m_CharacterItem[0].construct);
  }

  void OpenRankSelector(CharacterItemUI target)
  {
    // All entries are disabled and only the target is re-enabled while the selector, spawned as
    // its child, is open.
    ToggleAllCharacterItem(false);
    target.ToggleAvailability(true, false);
    Instantiate(rankSelector, target.transform).GetComponent<FormationRankSelector>().Init(target);
  }

  public void ToggleAllCharacterItem(bool value)
  {
    foreach (var a in m_CharacterItem) a.ToggleAvailability(value, false);
  }

  public void SetSelectedCharacter(CharacterConstruct cc)
  {
    gameManager.SelectedCharacter = cc;
    gameManager.LoadCharacterInfo(m_CharacterBaseStat);
    gameManager.LoadCharacterTalent(m_characterTalentContainer, talentPrefab, gameManager.SelectedCharacter.Tier, true);
    // Slot availability depends on the selected character, so costs are recalculated on every
    // selection.
    CalculateCost();
  }

  public void CalculateCost()
  {
    var cost = ActiveFormation.Cost;
    m_FormationCost.text = cost.ToString();
    var selectedInFormation = ActiveFormation.MemberExist(gameManager.SelectedCharacter);
    // Walks six slots, so units and formationItem must each have at least six entries.
    for (var i = 0; i < 6; i++)
    {
      int memberTier;
      // If the selected character is already in the formation and outranks this slot, its tier
      // stands in for the slot's tier.
      if (selectedInFormation && gameManager.SelectedCharacter.Tier > ActiveFormationUnits[i].Tier)
        memberTier = gameManager.SelectedCharacter.Tier;
      else
        memberTier = ActiveFormationUnits[i].Tier;

      // A slot stays open when swapping in the selected tier keeps the total at most 10. With cost
      // 8 and selected tier 3, a slot of tier 2 gives 3 + 6 = 9 and stays open. A slot of tier 0
      // gives 11 and is closed unless lastSelectedUnit is 0 or more.
      m_FormationPanel.formationItem[i].ToggleAvailability(
        gameManager.SelectedCharacter.Tier + (cost - memberTier) <= 10 || m_FormationPanel.lastSelectedUnit >= 0, true);
    }
  }

  #endregion
}
