/*
 * Holds one lazily created LuaEnv for the whole process. destroyEnv clears CsMain.luaEnv, fully
 * collects and disposes the current environment, then resets the field, so the next Instance
 * access builds a fresh one.
 */
using UnityEngine;
using XLua;

/// <summary>
/// 管理整个游戏生命期的Lua虚拟机对象
/// </summary>
public class LuaEnvSingleton
{
    private static LuaEnv instance = null;
    public static LuaEnv Instance {
        get {
            if (instance == null) {
                instance = new LuaEnv();
            }
            return instance;
        }
    }


    public static void destroyEnv() {

        Core.PersistentSingleton<CsMain>.Instance.luaEnv = null;

        if (null != instance)
        {
            instance.FullGc();
            instance.Dispose();
            instance = null;
        }

    }

}
