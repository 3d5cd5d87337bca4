/// <summary>
/// Serializable app info: a maintenance value, the OS, the app version and a maintenance message.
/// </summary>
[System.Serializable]
public class AppInfoData
{
    public int maintenance;
    public string os = string.Empty;
    public string appVersion = string.Empty;
    public string maintenanceInfo = string.Empty;
}
