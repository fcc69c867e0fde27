/*
 * Shows one unit as a list or formation slot: name, level, portrait, rank icon and level bar, with
 * locked or unavailable units grayed out. Clicks go through BaseClicked, which has the group move
 * the highlight and then raises OnClick; inactive entries ignore clicks. Clear resets the slot to
 * an empty state with no highlight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CharacterItemUI : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI characterName;
    [SerializeField] TextMeshProUGUI characterLevel;
    [SerializeField] Image characterPreview;
    [SerializeField] Image rankSymbol;
    [SerializeField] Image levelProgress;
    public CharacterItemUIGroup group;
    public delegate void ClickAction();
    public event ClickAction OnClick;
    public GameObject highlight;
    public bool isActive { get; private set; }
    [HideInInspector]
    public CharacterConstruct construct;

    /// <summary>
    /// An entry stays clickable until ToggleAvailability turns it off.
    /// </summary>
    private void Awake() {
        isActive = true;
    }

    public Image RankSymbol {
        get {
            return rankSymbol;
        }
    }

    public int ItemIndex { get; private set; }

    public void SetIndex(int id) {
        ItemIndex = id;
    }

    /// <summary>
    /// A non-ally construct, such as an empty formation slot, clears the entry. A unit with Tier
    /// above 0 shows full data, and a locked unit shows "???" with its portrait grayed.
    /// </summary>
    public void LoadItemUI(CharacterConstruct newConstruct) {
        construct = newConstruct;
        if (!construct.IsAlly) {
            Clear();
            return;
        }
        CharacterData chara = GameManager.Instance.gameLibrary.GetCharacterData(construct);
        if (characterPreview) {
            characterPreview.sprite = chara.CharacterPortrait;
            characterPreview.enabled = true;
        }
        if (construct.Tier > 0) {
            if (characterName) {
                characterName.text = chara.CharacterName;
            }
            if (characterLevel) {
                characterLevel.text = "lv " + construct.CharacterLevel.ToString();
            }
            if (rankSymbol) {
                rankSymbol.sprite = GameConfiguration.RankIcon(construct.Tier, true);
                rankSymbol.enabled = true;
            }
            if (levelProgress) {
                int leftOut; float requiredExp = newConstruct.RequiredExperience(out leftOut);
                levelProgress.enabled = true;
                // Example: 30 progress out of a 120 requirement fills a quarter of the bar.
                levelProgress.fillAmount = (leftOut / requiredExp);
            }
            ToggleAvailability(true, false);
        }
        else if (!construct.IsAlly)
        {
            Clear();
        }
        else
        {
            if (characterName)
            {
                characterName.text = "???";
            }
            if (characterLevel)
            {
                characterLevel.text = string.Empty;
            }
            if (rankSymbol)
            {
                rankSymbol.enabled = false;
            }
            if (levelProgress)
            {
                levelProgress.enabled = false;
            }
            ToggleAvailability(false, false);
        }
    }

    /// <summary>
    /// Without ignoreTier, any unit at Tier 0 or lower is forced unavailable. An unavailable entry
    /// gets a gray portrait, and BaseClicked stops acting on it.
    /// </summary>
    public void ToggleAvailability(bool value, bool ignoreTier) {
        if (construct.Tier <= 0 && !ignoreTier) value = false;
        if (rankSymbol && rankSymbol.GetComponent<Button>()) rankSymbol.GetComponent<Button>().interactable = value;
        if (GetComponent<Button>()) GetComponent<Button>().interactable = value;
        characterPreview.material = value ? null : GameConfiguration.GrayMaterial;
        isActive = value;
    }

    public void BaseClicked() {
        if (!isActive) return; 
        GameManager.Instance.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        // The highlight moves before OnClick runs, so handlers see the new selection already
        // shown.
        group.SetSelected(this);
        if (OnClick != null) OnClick();
    }

    public void Clear()
    {
        if (characterName)
        {
            characterName.text = "???";
        }
        if (characterLevel)
        {
            characterLevel.text = string.Empty;
        }
        if (characterPreview)
        {
            characterPreview.enabled = false;
        }
        if (rankSymbol)
        {
            rankSymbol.enabled = false;
        }
        if (levelProgress)
        {
            levelProgress.enabled = false;
        }
        Deselect();
    }

    public void Deselect() {
        highlight.SetActive(false);
    }
}
