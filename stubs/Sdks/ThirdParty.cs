// Stand-ins for the analytics and attribution SDKs (TalkingData, AppsFlyer, Facebook, Adjust) and
// for the native call that gives the app's build number: each keeps what it was given so a run can
// see it, and sends nothing anywhere.
using System;

public static class TalkingDataGA
{
    public static string appId, channelId;

    public static void OnStart(string appId, string channelId)
    {
        TalkingDataGA.appId = appId;
        TalkingDataGA.channelId = channelId;
    }
}

public static class AppsFlyer
{
    public static string devKey, appId;
    public static bool isDebug, started;

    public static void setAppsFlyerKey(string key) { devKey = key; }
    public static void setIsDebug(bool debug) { isDebug = debug; }
    public static void setAppID(string id) { appId = id; }
    public static void init(string key) { started = key == devKey; }
}

/// <summary>The native side of the app (Xcode project): its build number, set by the host.</summary>
public static class NativeApp
{
    public static string bundleVersion = "0";

    public static string getBundleVersion() { return bundleVersion; }
}

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static int ActivateAppCount { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() { ActivateAppCount++; }
    }
}

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public class AdjustConfig
    {
        public string appToken;
        public AdjustEnvironment environment;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }
    }

    public static class Adjust
    {
        public static AdjustConfig startedConfig;

        public static void start(AdjustConfig config) { startedConfig = config; }
    }
}
