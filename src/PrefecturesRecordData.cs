/*
 * Serializable ranking row for one prefecture: id, name, rank and points.
 */
using System;

[Serializable]
public class PrefecturesRecordData
{
    public int PrefecturesId = 0;
    public string PrefecturesName = "";
    public int Rank = 0;
    public int Point = 0;
}
