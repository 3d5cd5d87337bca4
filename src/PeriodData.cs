/*
 * Serializable event period with an on/off flag and string start and end bounds.
 */
using System;

[Serializable]
public class PeriodData
{
    public int Period = 0;
    public int Enable = 0;        // 0:無効 / 1:有効
    public string PeriodFrom;    // 開催期間(開始)
    public string PeriodTo;      // 開催期間(終了)
}
