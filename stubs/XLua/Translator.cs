// Replacement for XLua's translator and the register calls of its generated wraps, over NLua's Lua
// state. A class table gets a metatable whose __call is the wrap's creator, and is placed at CS.<name>.
using System;
using System.Collections.Generic;

namespace XLua
{
    public class ObjectTranslator
    {
        internal readonly LuaEnv env;
        internal ObjectTranslator(LuaEnv env) { this.env = env; }

        public void Push(IntPtr L, object o) { env.lua.Push(o); }
    }

    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        internal void Add(IntPtr L, ObjectTranslator translator) { translators[L] = translator; }

        internal void Remove(IntPtr L) { translators.Remove(L); }

        /// <summary>The translator of the environment that owns the Lua state (or one of its threads).</summary>
        public ObjectTranslator Find(IntPtr L) { return translators[KeraLua.Lua.FromIntPtr(L).MainThread.Handle]; }
    }

    public static class Utils
    {
        // Pushes the meta, method, getter and setter tables of the type's instances.
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count,
            int getter_count, int setter_count, int type_id = -1)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            for (int i = 0; i < 4; i++)
                state.NewTable();
        }

        // Instances reach Lua through NLua's own metatables, so the four tables are only popped.
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer,
            LuaDLL.lua_CSFunction csNewIndexer, Type base_type, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer)
        {
            KeraLua.Lua.FromIntPtr(L).Pop(4);
        }

        // Pushes the class table, its metatable (__call is the creator), and the static getter and setter tables.
        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int class_field_count,
            int static_getter_count, int static_setter_count)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            KeraLua.LuaFunction native = new KeraLua.LuaFunction(creator);
            ObjectTranslatorPool.Instance.Find(L).env.natives.Add(native);
            state.NewTable();
            state.NewTable();
            state.PushCFunction(native);
            state.SetField(-2, "__call");
            state.NewTable();
            state.NewTable();
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string field, object obj)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            int table = state.AbsIndex(idx);
            state.PushString(field);
            translator.Push(L, obj);
            state.RawSet(table);
        }

        // The wrap has no static getters or setters, so their tables are only popped.
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            KeraLua.Lua state = KeraLua.Lua.FromIntPtr(L);
            state.Pop(2);
            state.SetMetaTable(-2);
            state.GetGlobal("__xlua_setclass");
            state.PushString(type.FullName);
            state.PushCopy(-3);
            state.Call(2, 0);
            state.Pop(1);
        }
    }
}
