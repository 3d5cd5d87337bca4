/*
 * Serializable item record holding an item's id, type, price, payment type and priority, plus what
 * is owned in each clothing category and in tickets. Each category is kept twice, as a string
 * field and as an int list. The class has no methods, so nothing here converts one form to the
 * other or keeps them in step.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemData
{
    public int ItemId = 0;
    public string ItemType = "";
    public int Price = 0;
    public int PaymentType = 0;
    public int Priority = 0;
    /// <summary>
    /// String forms of the owned-item lists, one per category; the parallel List&lt;int&gt; fields
    /// follow below.
    /// </summary>
    public string PossessionItemListStr_Tops = string.Empty;
    public string PossessionItemListStr_Face_Acc = string.Empty;
    public string PossessionItemListStr_Hair_Acc = string.Empty;
    public string PossessionItemListStr_Hair_Front = string.Empty;
    public string PossessionItemListStr_Hair_Back = string.Empty;
    public string PossessionItemListStr_Eye = string.Empty;
    public string PossessionItemListStr_Mouth = string.Empty;
    public string PossessionItemListStr_Bottoms = string.Empty;
    public string PossessionItemListStr_Shoes = string.Empty;
    public string PossessionItemListStr_Socks = string.Empty;
    /// <summary>
    /// Int list forms of the same categories, initialized empty rather than null.
    /// </summary>
    public List<int> PossessionItemList_Tops = new List<int>();
    public List<int> PossessionItemList_Face_Acc = new List<int>();
    public List<int> PossessionItemList_Hair_Acc = new List<int>();
    public List<int> PossessionItemList_Hair_Front = new List<int>();
    public List<int> PossessionItemList_Hair_Back = new List<int>();
    public List<int> PossessionItemList_Eye = new List<int>();
    public List<int> PossessionItemList_Mouth = new List<int>();
    public List<int> PossessionItemList_Bottoms = new List<int>();
    public List<int> PossessionItemList_Shoes = new List<int>();
    public List<int> PossessionItemList_Socks = new List<int>();
    /// <summary>
    /// Tickets follow the same string-plus-list pairing as the categories above.
    /// </summary>
    public string PossessionItemListStr_Ticket = string.Empty;
    public List<int> PossessionItemList_Ticket = new List<int>();

}
