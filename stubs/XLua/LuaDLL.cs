// Replacement for XLua's native calls (XLua.LuaDLL) over KeraLua, the Lua 5.4 library under NLua.
// rapidjson and pb are native libraries that are not rebuilt: each builtin gives a plain module table.
using System;

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        public static int LoadRapidJson(IntPtr L)
        {
            KeraLua.Lua.FromIntPtr(L).NewTable();
            return 1;
        }

        public static int LoadPB(IntPtr L)
        {
            KeraLua.Lua.FromIntPtr(L).NewTable();
            return 1;
        }

        /// <summary>Raises a Lua error with the message; it does not return to its caller.</summary>
        public static int luaL_error(IntPtr L, string message)
        {
            return KeraLua.Lua.FromIntPtr(L).Error(message);
        }
    }
}
