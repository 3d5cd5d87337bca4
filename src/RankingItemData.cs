/*
 * Serializable ranking prize entry giving prize id, the rank it goes to, quantity and type.
 */
using System;

[Serializable]
public class RankingItemData
{
    public int Id = 0;           // ランキング賞品ID
    public int Rank = 0;         // 順位
    public int Amount = 0;       // 数量
    public string ItemType = string.Empty;  // itemType
}
