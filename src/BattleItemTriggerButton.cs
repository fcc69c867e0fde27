/*
 * Item slot button. Init shows the consumable's sprite and stock, grayed out at zero. UseItem
 * spends one stock by spawning the item's prefab and initializing it with the utility area.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattleItemTriggerButton : MonoBehaviour {
    [SerializeField]
    private Image itemPreview;
    [SerializeField]
    private TextMeshProUGUI itemStockText;

    private ConsumeableItem consumeableItem;

    public void Init(ConsumeableItem cid) {
        itemPreview.sprite = cid.ItemData.ItemPreview;
        consumeableItem = cid;
        itemStockText.text = consumeableItem.Stock.ToString();
        // Init also resets the colour to white, which is how a slot grayed out by UseItem lights
        // up again after RefreshItemStock.
        if (consumeableItem.Stock <= 0) {
            itemPreview.color = Color.gray;
        }
        else {
            itemPreview.color = Color.white;
        }
    }

    public void UseItem() {
        if (consumeableItem.Stock > 0) {
            GameManager.Instance.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
            Instantiate(consumeableItem.ItemData.ItemPrefab, Vector3.zero, Quaternion.identity).GetComponent<BaseConsumeable>().Init(GameManager.Instance.utilityArea);
            consumeableItem.Stock--;
            itemStockText.text = consumeableItem.Stock.ToString();
            if (consumeableItem.Stock <= 0) {
                itemPreview.color = Color.gray;
            }
        }
    }
}
