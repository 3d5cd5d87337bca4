/*
 * Compares the installed version code from AppVersionCheck_Android with the store version string
 * in GameData.AppInfoData and formats the installed code as dotted text, with two decimal digits
 * per part.
 */
using UnityEngine;

public class AppVersionCheck : MonoBehaviour
{
    /// <summary>
    /// バージョンチェックを行う
    /// </summary>
    /// <returns>true:アップデートあり　false:アップデートなし</returns>
    public static bool CheckLatestVersion()
    {
		int userVersion = 0;
		userVersion =  AppVersionCheck_Android.GetVersionCode_Android();

        int storeVersion = ConvertCompareInteger(GameData.AppInfoData.appVersion);

        Debug.Log("userVersion=" + userVersion + "storeVersion=" + storeVersion);

        if (userVersion < storeVersion)
        {
            return true;
        }
        return false;
    }

    private static int ConvertCompareInteger(string bundleVersion)
    {
        char[] kugiri = new char[] { '.' };
        string[] bundleVersionArray = bundleVersion.Split(kugiri);

		// Example: "1.2" and "1.2.9" both give 10200, since the third part is never added; a
		// string with fewer than two parts throws IndexOutOfRangeException.
		return int.Parse(bundleVersionArray[0]) *10000 + int.Parse(bundleVersionArray[1])*100;
    }

	public static string IntToString()
	{
		int userVersion = 0;
		string str = "";
		userVersion =  AppVersionCheck_Android.GetVersionCode_Android();

		// Unpacks two digits per part, e.g. 10203 becomes "1.2.3".
		str = userVersion / 10000 + "." + userVersion / 100 % 100 + "." + userVersion % 100;


		return str;
	}
}
public static class AppVersionCheck_iOS
{
    public static int GetBundleVersion_iOS()
    {
        return 0;

    }
}
