/*
 * Boots and drives the Lua game runtime from a persistent Unity singleton. startGame sets file
 * directories and frame settings, rebuilds the Lua environment, and registers the built-in modules
 * and a SignatureLoader around loader. It then reads the hot-config globals into AppConst and
 * initialises the SDKs, and finally either activates the hot-update object or calls enterGame.
 * enterGame requires the entry script, sets isStart and caches four Lua hook functions. Update and
 * LateUpdate forward to those hooks only while isStart is true; the focus and pause callbacks
 * forward whenever their hook is non-null.
 */
using UnityEngine;
using XLua;
using System.IO;
using Core.Resource;
using System;
using Core;
using Core.Net;
using XPackage;

public class CsMain : PersistentSingleton<CsMain> {
   
    /// <summary>
    /// Replaced on every startGame; LuaEnvSingleton.destroyEnv sets it to null before disposing the
    /// old environment.
    /// </summary>
    public LuaEnv luaEnv;
    /// <summary>
    /// Gates Update and LateUpdate; enterGame sets it true and stopGame sets it false.
    /// </summary>
    public bool isStart = false;
    /// <summary>
    /// Hooks looked up from Lua globals in enterGame; each stays null if its global is missing, and
    /// the callers then skip it.
    /// </summary>
    LuaFunction updateCall;
    LuaFunction lateUpdateCall;
    LuaFunction appFocusCall;
    LuaFunction appPauseCall;

    ///////////////////////////////////////
    public static string PUBLIC_KEY = "BgIAAACkAABSU0ExAAQAAAEAAQAJumZwkMXeDSzTM5iXxBh/QutNL7yNSdLkddvtpJyLN1l9wNMr+CKTm9a2y58vrAeG8vH0LFVfFeAnymUOjCfWL8jyU27KbNBRCsHQu88iA2gnDQc5cqc7MUozTte5toiEm5tTsVH+Zi8c4HP40mAWiY9fn+LIVv9Ds85jkLMRzA==";
    ///////////////////////////////////////

    string adjust_adid;

    /// <summary>
    /// game停止时，清理lua占的内存
    /// </summary>
    public void stopGame() {
		XDebug.Log ("stop game");
		// Only frame pumping stops; the environment and cached hooks stay alive, so focus and
		// pause events still reach Lua.
		isStart = false;
		if (luaEnv != null)
			luaEnv.FullGc ();
	}


    /// <summary>
    /// Lua loader callback: it gets a dotted module name and rewrites filepath to the resolved
    /// path, e.g. "ui.main" becomes persistentDataPath + "/ui/main.lu". A persistent-data copy is
    /// used first unless the name contains HotConfig; otherwise the file comes from streaming
    /// assets. Returns null when that request reports an error.
    /// </summary>
    public byte[] loader(ref string filepath)
    {
        
		string tmppath = filepath;
		filepath = UnityEngine.Application.persistentDataPath + "/" + tmppath.Replace ('.', '/') + ".lu";
        // Names containing HotConfig skip the persistent copy, so that config always comes from
        // streaming assets.
        if(File.Exists(filepath)
            && tmppath.IndexOf("HotConfig") == -1)
        {
            return File.ReadAllBytes(filepath);
        }
		filepath = UnityEngine.Application.streamingAssetsPath + "/" + tmppath.Replace ('.', '/') + ".lu";
        // The request is polled with 1 ms sleeps, so this call blocks its thread until the file
        // has been read or has failed.
        WWW www = new WWW(filepath);
        while(!www.isDone)
            System.Threading.Thread.Sleep(1);
        byte[] all = www.error == null ? www.bytes : null;
        www.Dispose();
        return all;
    }

    //负责加载热更配置相关的数据
    public void preProgressCfg() {
        // Loads HotConfig through the loader registered in startGame; it must define the globals
        // _h_c_, _t_s_, _GAME_ID and _GAME_CHANNEL read below.
        luaEnv.DoString("require 'HotConfig'");
        LuaTable t_HotConfig = luaEnv.Global.Get<LuaTable>("_h_c_");
        LuaTable ThirdSdks = luaEnv.Global.Get<LuaTable>("_t_s_");
		
		AppConst.gameID = luaEnv.Global.Get<string> ("_GAME_ID");
		AppConst.gameChannel = luaEnv.Global.Get<string> ("_GAME_CHANNEL");

		AppConst.UpdateResUrl = "http://" + t_HotConfig.Get<string>("h") + "/" + t_HotConfig.Get<string>("d") + "/" + AppConst.getSystemType () + "_res/";
		AppConst.redirectUrl = t_HotConfig.Get<string>("u");
		AppConst.flyerID = ThirdSdks.Get<string>("f_id");
		AppConst.adToken = ThirdSdks.Get<string>("a_to");
		AppConst.helpID = ThirdSdks.Get<string>("h_id");
		AppConst.isDebug = ThirdSdks.Get<bool>("isDebug");
		// Logging defaults to the debug flag and is forced on below for listed devices.
		AppConst.isCanLog = AppConst.isDebug;

		//包含测试机的列表
		string mDeviceID = UtilsWaper.getDeviceID();
		// The device ID is compared without regard to case against a fixed list; any match enables
		// logging.
		bool bIsTestDevice = string.Equals(mDeviceID, "2316e7eb24b499aaf75407a72c548abc", StringComparison.OrdinalIgnoreCase)
			|| string.Equals(mDeviceID, "abcab7f6d7bb9936343daf9646c67082", StringComparison.OrdinalIgnoreCase)
			|| string.Equals(mDeviceID, "1AC58EDF-0A3D-4456-AF05-6A95DD4A3778", StringComparison.OrdinalIgnoreCase)
			|| string.Equals(mDeviceID, "c9d2261643cf51e7bc6112c580fa7a2b", StringComparison.OrdinalIgnoreCase)
			|| string.Equals(mDeviceID, "922bc8815725f6ba7a22dea45ddb617c", StringComparison.OrdinalIgnoreCase)
			|| string.Equals(mDeviceID, "4D48218E-0C0D-42BC-A99B-DB54497DD6F1", StringComparison.OrdinalIgnoreCase)
			|| string.Equals(mDeviceID, "626b62cf201d281574061d3dae105942", StringComparison.OrdinalIgnoreCase);

		if (bIsTestDevice)
		{
			AppConst.isCanLog = true;
        }
    }

    /// <summary>
    /// 初始化第三方sdk
    /// </summary>
    void initThirdSdks() {
        //初始化FB
        Core.PersistentSingleton<FacebookManager>.Instance.initFB();

        //init talking data
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", AppConst.gameChannel);

        //初始化AF
        if (AppConst.flyerID != "--")
        {
            // Reached only when the config's flyerID is not the "--" value, which switches this
            // SDK off.
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setIsDebug(AppConst.isDebug);
            AppsFlyer.setAppID(AppConst.flyerID);
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        }

        //初始化Adjust
        if (AppConst.adToken != "--")
        {
            //Adjust Init
            Core.PersistentSingleton<AdjustManager>.Instance.initThirdSdk(AppConst.isDebug);
        }

        //初始化GPG
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration mConfig = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        // Unlike the other SDKs, Play Games has no config switch: it is always built with a
        // default configuration, initialised and activated.
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(mConfig);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = AppConst.isDebug;
        GooglePlayGames.PlayGamesPlatform.Activate();

        // 初始化HelpShift
        if (AppConst.helpID != "--")
        {
            // Skipped when the config's helpID is "--".
            Core.PersistentSingleton<HelpShiftManager>.Instance.initHelpShift();
        }
    }

    /// <summary>
    /// Order matters. Built-ins and the loader must be registered before preProgressCfg requires
    /// HotConfig, and preProgressCfg must fill AppConst before initThirdSdks reads it. When
    /// hotUpdateGO is non-null, this method activates it and does not call enterGame.
    /// </summary>
    public void startGame(GameObject hotUpdateGO) {
		//设置文件系统的路径，读和写的
		FileUtil.SetReadOnlyDirectory (UnityEngine.Application.streamingAssetsPath + "/");
		FileUtil.SetWriteDirectory (UnityEngine.Application.persistentDataPath + "/");
		// Fixed 30 fps, normal time scale, and the screen kept awake.
		UnityEngine.Application.targetFrameRate = 30;
		UnityEngine.Time.timeScale = 1.0f;
		UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Any earlier Lua environment is discarded, with the hooks it defined, so a restart begins
        // from a fresh state.
        updateCall = lateUpdateCall = appFocusCall = appPauseCall = null;
        // destroyEnv nulls luaEnv and disposes the old environment, so Instance then creates a new
        // one.
        LuaEnvSingleton.destroyEnv();
        luaEnv = LuaEnvSingleton.Instance;

        luaEnv.AddBuildin("rapidjson", XLua.LuaDLL.Lua.LoadRapidJson);
        luaEnv.AddBuildin("pb", XLua.LuaDLL.Lua.LoadPB);
        // Every later require goes through loader, wrapped by a SignatureLoader built from
        // PUBLIC_KEY.
        luaEnv.AddLoader(new SignatureLoader(PUBLIC_KEY, loader));
		preProgressCfg();
        initThirdSdks();
        
        if (hotUpdateGO != null) {
            hotUpdateGO.SetActive(true);
        } else {
            enterGame();
        }
    }

    public void enterGame() {
		// The entry module must define update_lua, lateupdate_lua, onapplicationfocus_lua and
		// onapplicationpause_lua for the hooks below to be set.
		luaEnv.DoString ("require 'c347e2f1c99fe32d7eb6c7b4735facd2.64fea43893b845d96ac6cb974b3a5d23'");
        isStart = true;
        updateCall = luaEnv.Global.Get<LuaFunction>("update_lua");
        lateUpdateCall = luaEnv.Global.Get<LuaFunction>("lateupdate_lua");
        appFocusCall = luaEnv.Global.Get<LuaFunction>("onapplicationfocus_lua");
        appPauseCall = luaEnv.Global.Get<LuaFunction>("onapplicationpause_lua");
    }

    void Update () {
        if (isStart) {
            // Sockets are pumped before the Lua update, so packages dispatched here are handled by
            // their callbacks earlier in the same frame.
            XSocketManager.Instance.updateProcess();        //将new down的package分发给相应的完成回调:针对不同的业务
            if (updateCall != null) {
                updateCall.Call(Time.deltaTime);
            }
            if (PingServerManager.Instance.isPinging) {     //ping server 业务
                PingServerManager.Instance.progress();
            }

            // Runs an incremental Lua GC step once per started frame.
            luaEnv.GC();
        }
    }

    void LateUpdate() {
        if (isStart && lateUpdateCall != null) {
            lateUpdateCall.Call(Time.deltaTime);
        }
    }

    void OnApplicationFocus(bool focus) {
        if (null != appFocusCall) {
            appFocusCall.Call(focus);
        }
    }

    void OnApplicationPause(bool pause) {
        // On resume Facebook is re-initialised before the Lua pause hook runs.
        if (!pause) {
            //切换回游戏, 重启FB
            Core.PersistentSingleton<FacebookManager>.Instance.initFB();
        }

        if (null != appPauseCall) {
            appPauseCall.Call(pause);
        }
    }
}
