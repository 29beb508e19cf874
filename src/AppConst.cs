/// <summary>
/// Values the game runs with, filled from HotConfig when it starts (CsMain.preProgressCfg).
/// </summary>
public class AppConst
{
    public static string gameID = string.Empty;
    public static string gameChannel = string.Empty;
    public static string UpdateResUrl = string.Empty;
    public static string redirectUrl = string.Empty;
    public static string flyerID = "--";
    public static string adToken = "--";
    public static string helpID = "--";
    public static string miniVersion = string.Empty;
    public static bool isDebug = false;
    public static bool isCanLog = false;

    public static string getSystemType()
    {
#if UNITY_IPHONE
        return "ios";
#elif UNITY_ANDROID
        return "android";
#else
        return "win";
#endif
    }
}
