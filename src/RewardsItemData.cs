/*
 * Serializable reward entry naming an obtained item's id, amount and type.
 */
using System;

[Serializable]
public class RewardsItemData
{
    public int ItemId = 0;         // 入手アイテムID
    public int Amount = 0;         // 数量
    public string ItemType = string.Empty;       // itemType
}
