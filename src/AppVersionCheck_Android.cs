/*
 * Converts the running app's dotted version string into one integer that can be compared with a
 * store version code.
 */
using UnityEngine;

public static class AppVersionCheck_Android
{
    /// <summary>
    /// 実行中のアプリのバージョンコード
    /// "1.2.3" → 10203 (ストアのバージョンと比べる形)
    /// </summary>
    public static int GetVersionCode_Android()
    {
        string[] versionArray = Application.version.Split('.');

        // Fewer than three numeric parts throws, and a minor or patch part above 99 spills into
        // the next part's digits.
        return int.Parse(versionArray[0]) * 10000 + int.Parse(versionArray[1]) * 100 + int.Parse(versionArray[2]);
    }
}
