/*
 * A serializable entry that pairs an item's name and data with its stock count.
 */
using UnityEngine;
  
[System.Serializable]
public class ConsumeableItem
{
  public string ItemName;
  public ConsumeableItemData ItemData;
  public int Stock;
}
