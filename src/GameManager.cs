/*
 * Central singleton that connects the game's managers and canvases and owns the player's save
 * data. Start picks a default stage, takes the town environment from BaseManager and loads the
 * save; with no save file it opens the nickname panel, and DoneUserCreation then saves and shows
 * the base. Other methods fill the character stat and talent UI from GameLibrary, add or remove
 * environments, and move between the base, formation and battle canvases. The user object is
 * written and read with BinaryFormatter at a fixed file under Application.persistentDataPath.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections;
using GooglePlayGames;
using Firebase;
using Firebase.Auth;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public GameConfiguration gameConfig;
    public UserData user;

    [Header("Singletons")]
    public GameLibrary gameLibrary;
    public BGMHandler bGMHandler;
    public SFXHandler sFXHandler;
    public BaseManager baseManager;
    public FormationManager formationManager;
    public BattleManager battleManager;
    public GamePanels gamePanels;
    public CameraMovement cameraMovement;

    private CharacterConstruct m_SelectedCharacter;

    [Header("Game Canvas")]
    public GameObject baseCanvas;
    public GameObject formationCanvas;
    public GameObject battleCanvas;
    public GameObject backCanvas;
    public GameObject frontCanvas;

    [Header("Used Item")]
    public int [] UsedItem;

    [Header("Campaign Data")]
    public CampaignChapter ActiveCampaignChapter;
    public StageData ActiveStageData;

    public Transform townEnvirontmentParent;
    public Transform battleEnvironmentParent;

    private Environtment townEnvirontment;
    private Environtment battleEnvirontment;
    
    public EventTrigger utilityArea;

    [Header("User Data")]
    [SerializeField] private GameObject m_UserCreationPanel;
    [SerializeField] private TMP_InputField m_UserNicknameField;

    [Header("Tutorials")]
    [SerializeField] private GameObject m_BasicTutorial;

    [Header("Character UI")]
    private List<CharacterTalentUI> m_TalentItems = new List<CharacterTalentUI>();

    private void Awake()
    {
        if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			// Destroy(this) removes only this component from the duplicate, not its GameObject.
			Destroy(this);
		}
    }
    void Start()
    {
        // The stage is fixed to chapter 0, stage 0 of special campaign entry 1.
        ActiveStageData = gameLibrary.CampaignLibrary.SpecialCampaignData[1].chapterData[0].stageData[0];

        townEnvirontment = baseManager.environment;

        LoadUserData();
    }

    public CharacterConstruct SelectedCharacter
    {
        get { return m_SelectedCharacter; }
        set { m_SelectedCharacter = value; }
    }

    public void LoadCharacterInfo(BaseCharacterDataUIContainer bd)
    {
        bd.m_Avatar.sprite = gameLibrary.GetCharacterData(SelectedCharacter).DefaultCostume;

        BaseCharacterStat stat = gameLibrary.GetBaseStat(SelectedCharacter);

        bd.m_Health.text = ((int)stat.Health).ToString();
        bd.m_Power.text = ((int)stat.Power).ToString();
        bd.m_Defense.text = ((int)stat.Defense).ToString();
        // Rates are shown scaled by ten and truncated: 1.25 displays as 12.
        bd.m_AttackRate.text = ((int)(stat.AttackRate * 10)).ToString();
        bd.m_MoveSpeed.text = ((int)(stat.MoveSpeed * 10)).ToString();
        bd.m_Evasion.text = ((int)stat.Evasion).ToString();
        bd.m_Critical.text = ((int)stat.Critical).ToString();

        bd.m_ManaCost.text = SelectedCharacter.Cost.ToString();
    }

    public void LoadCharacterTalent(Transform container, GameObject prefab, int tier, bool filtered)
    {
        var _char = SelectedCharacter;

        _char.Tier = tier;

        // Previous talent rows are destroyed and the list is cleared before rebuilding, so the
        // container holds only the current set.
        foreach (var item in m_TalentItems)
        {
            Destroy(item.gameObject);
        }

        m_TalentItems.Clear();

        // When filtered, only the character's active talents are shown; otherwise every talent
        // from its library data is shown.
        var talents = filtered ? _char.ActiveTalents : gameLibrary.GetCharacterData(_char).CharacterTalents;

        foreach (var item in talents)
        {
            var talentItem = Instantiate(prefab, container).GetComponent<CharacterTalentUI>();
            // A talent counts as met when its requirement contains the tier as text; for example,
            // tier 2 checks for "2".
            talentItem.Init(item, item.TalentRequirement.Contains(SelectedCharacter.Tier.ToString()));
            m_TalentItems.Add(talentItem);
        }
    }

    public void LoadStage()
    {
        bool hasAlly = false;

        foreach (var item in formationManager.ActiveFormationUnits)
        {
            if(item.IsAlly)
            {
                hasAlly = true;
                break;
            }
        }

        // Without at least one ally in the formation nothing happens, so no battle starts.
        if(hasAlly)
        {
            bGMHandler.ChangeBGM(1, true);
            gamePanels.CloseAllPanel();
            
            baseCanvas.SetActive(false);
            formationCanvas.SetActive(false);
            battleCanvas.SetActive(true);

            battleManager.BattleInit();
        }

    }

    public void LoadBattleground()
    {
        // Uses the same chapter that Start takes the default stage from.
        CampaignChapter chapter = gameLibrary.CampaignLibrary.SpecialCampaignData[1].chapterData[0];
        ActiveCampaignChapter = chapter;

        baseCanvas.SetActive(false);
        gamePanels.CloseAllPanel();

        // The battleground must exist before ToPreBattle runs, because its coroutine reads it from
        // Battleground once the frame ends.
        SetBattleground(chapter.campaignChapterBattleground);

        cameraMovement.ToPreBattle();
        formationManager.LoadFormationPanel();
    }

    public Environtment Town
    {
        get { return townEnvirontment; }
    }

    public Environtment Battleground
    {
        get { return battleEnvirontment; }
    }

    public void SetTown(GameObject value)
    {
        townEnvirontment = Instantiate(value, townEnvirontmentParent).GetComponent<Environtment>();
    }

    public void SetBattleground(GameObject value)
    {
        battleEnvirontment = Instantiate(value, battleEnvironmentParent).GetComponent<Environtment>();
    }

    public void UnloadTown()
    {
        SetVisibility(townEnvirontment, false);
    }

    public void UnloadBattleground()
    {
        if (battleEnvirontment)
        {
            // Removed after 0.5 s; the field is not cleared here.
            Destroy(battleEnvirontment.gameObject, 0.5f);
        }
    }

    private void SetVisibility(MonoBehaviour target, bool value)
    {
        StartCoroutine(VisibilityToggle(target.GetComponentsInChildren<SpriteRenderer>(), value));
    }

    private IEnumerator VisibilityToggle(SpriteRenderer[] sr, bool visible)
    {
        // Renderers change only after a 0.2 s delay.
        yield return new WaitForSeconds(0.2f);

        foreach (var item in sr)
        {
            item.enabled = visible;
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void AddShard(int value)
    {
        user.Shards += value;
        baseManager.LoadUserData();
    }

    public void SaveUserData()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // File.Create overwrites any existing save.
        FileStream stream = File.Create(Application.persistentDataPath + "/playerInfo.dat");

        formatter.Serialize(stream, user);
        stream.Close();
    }

    public void LoadUserData()
    {
        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (FileStream stream = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open))
            {
                user = (UserData)formatter.Deserialize(stream);

                // Init runs on every user, loaded or new, before it is used.
                user.Init();

                stream.Close();
            }

            baseManager.LoadUserData();
            
            // The tutorial is shown on every load until the user's BasicTutorial flag is set.
            if(!user.BasicTutorial) Instantiate(m_BasicTutorial);
        }
        else
        {
            UserCreation();
        }
    }

    public void ResetUserData()
    {
        gamePanels.CloseAllPanel();
        UserCreation();
    }
    
    public void UserCreation()
    {
        user = new UserData();

        user.Init();
        
        baseCanvas.SetActive(false);

        // Grants tier 1 to the starting units at indices 0, 1 and 3, because i == 2 maps to 3.
        for(int i = 0; i < 3; i++)
        {
            user.UnitData.units[(i == 2) ? 3 : i].Tier = 1;
        }
        // The nickname is captured when the field finishes editing; DoneUserCreation removes this
        // listener.
        m_UserNicknameField.onEndEdit.AddListener(SetNickname);

        m_UserCreationPanel.SetActive(true);
    }

    public void SetNickname(string nickName)
    {
        user.PlayerNickname = nickName;
    }

    public void DoneUserCreation()
    {
        // The order matters: the listener is removed, the user is saved to disk, then the base UI
        // is reloaded from the new user.
        m_UserNicknameField.onEndEdit.RemoveListener(SetNickname);
        SaveUserData();
        baseManager.LoadUserData();
        m_UserCreationPanel.SetActive(false);
        baseCanvas.SetActive(true);
        Instantiate(m_BasicTutorial);
    }
}
