/*
 * Serializable character record: a unique ID, the region, prefecture and character IDs, and a
 * name.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CharacterData
{
    public string UniqId = "";
    public int RegionId = 0;
    public int PrefecturesId = 0;
    public int CharacterId = 0;
    public string CharacterName = "";
}
