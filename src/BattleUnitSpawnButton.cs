/*
 * Drives a unit spawn button. Init binds an ally construct and shows its portrait, rank and cost.
 * Each Heating call raises the displayed cost by the unit's tier, and a coroutine cools it back
 * down by one point per second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattleUnitSpawnButton : MonoBehaviour {
    [SerializeField]
    private Image unitPortrait;

    [SerializeField]
    private Image unitRankSymbol;

    [SerializeField]
    private TextMeshProUGUI unitCost;

    private int
        m_Heat,
        m_Cost;

    public CharacterConstruct Construct { get; private set; }

    /// <summary>
    /// The effective price is base cost plus heat, so a base cost of 5 with heat 2 shows 7.
    /// </summary>
    public int Cost => m_Cost + m_Heat;

    public void Init (CharacterConstruct cc) {
        StopAllCoroutines();

        if (!cc.IsAlly) {
            Clear();
            return;
        }

        Construct = cc;
        m_Heat = 0;
        m_Cost = Construct.Cost;

        unitPortrait.sprite = GameManager.Instance.gameLibrary.GetCharacterData(cc).CharacterPortrait;
        unitRankSymbol.sprite = GameConfiguration.RankIcon(cc.Tier, true);

        unitCost.text = m_Cost.ToString();

        unitPortrait.enabled = true;
        unitRankSymbol.enabled = true;

        // At Init, only units of tier 1 or lower start clickable.
        ToggleAvailability(cc.Tier <= 1);
    }

    public void ToggleAvailability (bool value) {
        GetComponent<Button>().interactable = value;
        unitPortrait.material = value ? null : GameConfiguration.GrayMaterial;
    }

    public void Clear () {
        ToggleAvailability(false);
        unitPortrait.enabled = false;
        unitRankSymbol.enabled = false;
        unitCost.text = string.Empty;
    }

    public void Heating () {
        if (BattleManager.Instance.Mana < Cost)
            return;

        m_Heat += Construct.Tier;
        unitCost.text = Cost.ToString();

        // Heat equals tier only on the first press from zero heat, so only one cooling coroutine
        // runs at a time, and later presses extend its work.
        if (m_Heat == Construct.Tier)
            StartCoroutine(CoolingDown());
    }

    private IEnumerator CoolingDown () {
        while (m_Heat > 0) {
            yield return new WaitForSeconds(1f);
            m_Heat--;
            unitCost.text = Cost.ToString();
        }
    }
}
