/*
 * Checks the game start through TestGame. The start fills AppConst from the config and starts each
 * SDK from its id. It then runs the Lua hooks that count frames and record focus, pause and late
 * updates. The tests also cover stopping, restarting with a hot update object, '--' ids, and a
 * device id that turns logging on. The loader and the signature check on Lua files are covered
 * last.
 */
using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartFillsAppConstStartsSdksAndRunsTheHooks()
    {
        // This device id leaves logging off; the third test uses one that turns it on.
        SystemInfo.deviceUniqueIdentifier = "an-ordinary-device";
        TestGame.Start(TestGame.Config(host: "res.test:80"));

        Assert.Equal(("game001", "test", "http://res.test:80/d/ios_res/", "redirect"), (AppConst.gameID, AppConst.gameChannel, AppConst.UpdateResUrl, AppConst.redirectUrl));
        Assert.False(AppConst.isCanLog);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(("fid", "test"), (AppsFlyer.appId, TalkingDataGA.channelId));
        Assert.Equal("ato", com.adjust.sdk.Adjust.startedConfig.appToken);
        Assert.Equal("hid", Helpshift.HelpshiftSdk.getInstance().appId);
        Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
        Assert.True(FB.IsInitialized);
        Assert.True(CsMain.Instance.isStart);

        TestGame.Frame(3); // after the start's own frame
        int activations = FB.ActivateAppCount;
        Engine.ApplicationFocus(false);
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        // The focus and pause calls add no frames, so the hook's count stays at 1 for the start
        // plus the 3 frames run here.
        Assert.Equal(4L, TestGame.Lua("return frames"));
        Assert.NotNull(TestGame.Lua("return late"));
        // The hooks keep the last value they saw: focus false, then pause true and then false.
        Assert.Equal((false, false), ((bool)TestGame.Lua("return focused"), (bool)TestGame.Lua("return paused")));
        // Exactly one of these focus and pause calls leads to a Facebook app activation.
        Assert.Equal(activations + 1, FB.ActivateAppCount);

        CsMain.Instance.stopGame();
        TestGame.Frame(2);
        // After stopGame the frame hook no longer runs, so the count stays at 4.
        Assert.Equal(4L, TestGame.Lua("return frames"));
    }

    [Fact]
    public void ARestartWithAHotUpdateObjectDisposesTheOldLuaEnvironment()
    {
        TestGame.Start();
        XLua.LuaEnv old = CsMain.Instance.luaEnv;
        GameObject hotUpdateGO = new GameObject("HotUpdate");
        hotUpdateGO.SetActive(false);
        // A restart given a hot update object disposes the earlier Lua environment, so running
        // code in it throws.
        TestGame.Start(hotUpdateGO: hotUpdateGO);
        Engine.ApplicationFocus(true);

        Assert.False(CsMain.Instance.isStart);
        Assert.ThrowsAny<Exception>(() => old.DoString("return 1"));
    }

    [Fact]
    public void DashIdsSkipTheirSdksAndATestDeviceLogs()
    {
        AppsFlyer.appId = null;
        com.adjust.sdk.Adjust.startedConfig = null;
        Helpshift.HelpshiftSdk.getInstance().appId = null;
        // This device id turns logging on and leaves isDebug off.
        SystemInfo.deviceUniqueIdentifier = "23A9662A5156DB2FB05B6E0F4647D909";

        // The fields were cleared above, so a start of any of these SDKs would have set them
        // again.
        TestGame.Start(TestGame.Config(sdkIds: "f_id = '--', a_to = '--', h_id = '--'"));

        Assert.Null(AppsFlyer.appId);
        Assert.Null(com.adjust.sdk.Adjust.startedConfig);
        Assert.Null(Helpshift.HelpshiftSdk.getInstance().appId);
        Assert.False(AppConst.isDebug);
        Assert.True(AppConst.isCanLog);
    }

    [Fact]
    public void LoaderPrefersThePersistentCopyButNotForHotConfig()
    {
        TestGame.Start();
        TestGame.WriteLua(TestGame.ReadOnly, "pkg.mod", "return 'read-only'");
        TestGame.WriteLua(TestGame.Write, "pkg.mod", "return 'persistent'");
        // A HotConfig file is written to the persistent folder, but the loader still resolves that
        // name to the read-only copy.
        TestGame.WriteLua(TestGame.Write, "HotConfig", TestGame.Config(gameID: "game002"));

        Assert.Equal("persistent", TestGame.Lua("return require 'pkg.mod'"));
        string path = "HotConfig";
        // The loader takes the module name by ref and replaces it with the resolved file path.
        CsMain.Instance.loader(ref path);
        Assert.Equal(TestGame.ReadOnly + "/HotConfig.lu", path);
    }

    [Fact]
    public void SignatureLoaderRefusesTamperedAndUnsignedFiles()
    {
        TestGame.Start();
        string tampered = TestGame.WriteLua(TestGame.ReadOnly, "tampered", "return 1");
        byte[] bytes = File.ReadAllBytes(tampered);
        // Changing the last byte alters the signed content, so the check fails and the error names
        // the file.
        bytes[bytes.Length - 1] = (byte)'2';
        File.WriteAllBytes(tampered, bytes);
        // This file was not made with TestGame.Sign, so it has no valid signature.
        File.WriteAllText(Path.Combine(TestGame.ReadOnly, "unsigned.lu"), new string('-', 200) + "\nreturn 1");

        Assert.Contains("tampered.lu", Assert.ThrowsAny<Exception>(() => TestGame.Lua("return require 'tampered'")).Message);
        Assert.Contains("unsigned.lu", Assert.ThrowsAny<Exception>(() => TestGame.Lua("return require 'unsigned'")).Message);
    }
}
