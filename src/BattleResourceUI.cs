/*
 * Shows one battle resource slot: Load sets the icon sprite and value text and reveals the value
 * holder, while Disable hides the icon and the value holder.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[Serializable]
public class BattleResourceUI {
    [SerializeField]
    private Image preview;

    [SerializeField]
    private TextMeshProUGUI value;

    [SerializeField]
    private GameObject valueHolder;

    [SerializeField]
    private GameObject highlight;

    public void Load (Sprite icon, string val) {
        preview.sprite = icon;
        value.text = val;
        valueHolder.SetActive(true);
    }

    public void Disable () {
        preview.enabled = false;
        valueHolder.SetActive(false);
    }
}
