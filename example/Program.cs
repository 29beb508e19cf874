// The start: plays the engine's part and no more. It lays out a device, builds the scene that the
// game ships with (a start canvas, the inactive hot-update object, and CsStart naming both), runs
// frames as Unity would, sends a pause and a resume, and prints what happened.
using System;
using System.IO;
using System.Threading;
using Core;
using HotUpdate;
using UnityEngine;

class Program
{
    // Public half of the development key that signed the Lua files in StreamingAssets and server/.
    const string DevPublicKey = "BgIAAACkAABSU0ExAAQAAAEAAQC1u/4qddk8JFOtSHkK/ZFzwiOIhvlqpk5ZngrNhtavIn+S9DycSjDaPJzbqrSK1ltfXdWTwPXVMEj19vd6rKJ7OIPdj+pOk5jX06ncXpXHjodnueJWweDOUZTz5/7Cq4zVuZasj07k76vtTVDEwREln9ujUncu3E2vDlYej+m98w==";
    const float FrameTime = 1f / 30;

    static void Main()
    {
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"))).FullName;
        Screen.width = 2436;
        Screen.height = 1125;
        SystemInfo.deviceUniqueIdentifier = "example-device";
        NativeApp.bundleVersion = "1";
        CsMain.PUBLIC_KEY = DevPublicKey;

        GameObject startCanvas = new GameObject("StartCanvas");
        GameObject hotUpdateGO = new GameObject("HotUpdate");
        hotUpdateGO.SetActive(false);
        hotUpdateGO.AddComponent<HotUpdater>();
        CsStart start = new GameObject("CsStart").AddComponent<CsStart>();
        start.startCanvas = startCanvas;
        start.hotUpdateGO = hotUpdateGO;

        Frame();
        Console.WriteLine("AppConst: gameID=" + AppConst.gameID + " gameChannel=" + AppConst.gameChannel + " UpdateResUrl=" + AppConst.UpdateResUrl
            + " redirectUrl=" + AppConst.redirectUrl + " flyerID=" + AppConst.flyerID + " adToken=" + AppConst.adToken
            + " helpID=" + AppConst.helpID + " isDebug=" + AppConst.isDebug + " isCanLog=" + AppConst.isCanLog);
        Console.WriteLine("SDKs: Facebook initialized=" + Facebook.Unity.FB.IsInitialized + ", TalkingData channel=" + TalkingDataGA.channelId
            + ", AppsFlyer app=" + AppsFlyer.appId + " started=" + AppsFlyer.started + ", Adjust=" + com.adjust.sdk.Adjust.startedConfig?.environment
            + ", Google Play Games active=" + (Social.Active is GooglePlayGames.PlayGamesPlatform)
            + ", Helpshift app=" + Helpshift.HelpshiftSdk.getInstance().appId);

        for (int i = 0; i < 150 && !CsMain.Instance.isStart; i++)
            Frame();
        if (!CsMain.Instance.isStart)
        {
            Console.WriteLine("The game was not entered: the hot update did not finish (is the resource server up?)");
            return;
        }
        for (int i = 0; i < 30; i++)
            Frame();
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        Frame();
        Console.WriteLine("Lua hooks: update_lua ran " + CsMain.Instance.luaEnv.Global.Get<int>("frames") + " frames, lateupdate_lua "
            + CsMain.Instance.luaEnv.Global.Get<int>("lateframes") + "; Facebook activations: " + Facebook.Unity.FB.ActivateAppCount);
        CsMain.Instance.stopGame();
    }

    static void Frame()
    {
        Engine.Frame(FrameTime);
        Thread.Sleep((int)(FrameTime * 1000));
    }
}
