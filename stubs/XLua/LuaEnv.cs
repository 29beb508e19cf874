// Replacement for XLua: XLua's API over NLua (real Lua 5.4). Lua reaches C# classes as
// CS.Namespace.Type, and the generated wraps in XLua.CSObjectWrap are registered when a LuaEnv is made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace XLua
{
    public class LuaEnv
    {
        public delegate byte[] CustomLoader(ref string filepath);

        const string init = @"
local function namespace(path)
    return setmetatable({}, { __index = function(t, k)
        local name = path and (path .. '.' .. k) or k
        local assembly = __xlua_assembly(name)
        local v
        if assembly then
            luanet.load_assembly(assembly)
            v = luanet.import_type(name)
        else
            v = namespace(name)
        end
        rawset(t, k, v)
        return v
    end })
end
CS = namespace(nil)
function __xlua_setclass(name, cls)
    local t = CS
    for part, dot in name:gmatch('([^.]+)(%.?)') do
        if dot == '' then rawset(t, part, cls) else t = t[part] end
    end
end
table.insert(package.searchers, 2, function(name)
    local loaded = __xlua_load(name)
    if type(loaded) == 'string' then error(loaded, 0) end
    return loaded or ('\n\tno custom loader for ' .. name)
end)";

        internal readonly NLua.Lua lua = new NLua.Lua();
        internal readonly List<KeraLua.LuaFunction> natives = new List<KeraLua.LuaFunction>();
        readonly List<CustomLoader> loaders = new List<CustomLoader>();

        public LuaTable Global { get; private set; }

        public LuaEnv()
        {
            lua.LoadCLRPackage();
            lua.RegisterFunction("__xlua_assembly", typeof(LuaEnv).GetMethod(nameof(AssemblyOf)));
            lua.RegisterFunction("__xlua_load", this, typeof(LuaEnv).GetMethod(nameof(Load)));
            lua.DoString(init);
            Global = new LuaTable(lua.GetTable("_G"));
            IntPtr L = lua.State.Handle;
            ObjectTranslatorPool.Instance.Add(L, new ObjectTranslator(this));
            string stubs = typeof(LuaEnv).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == stubs)))
                foreach (Type wrap in assembly.GetTypes().Where(t => t.Namespace == "XLua.CSObjectWrap"))
                    wrap.GetMethod("__Register")?.Invoke(null, new object[] { L });
        }

        /// <summary>The assembly that holds the named C# type, or null when there is none.</summary>
        public static string AssemblyOf(string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType(typeName) != null)?.GetName().Name;
        }

        /// <summary>
        /// require's searcher: the chunk of the first loader that gives bytes for the module, or the
        /// message of a loader that refuses it.
        /// </summary>
        public object Load(string name)
        {
            foreach (CustomLoader loader in loaders)
            {
                string path = name;
                byte[] bytes;
                try
                {
                    bytes = loader(ref path);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                if (bytes != null)
                    return lua.LoadString(bytes, "@" + path);
            }
            return null;
        }

        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            return lua.DoString(chunk, chunkName);
        }

        public void AddLoader(CustomLoader loader)
        {
            loaders.Add(loader);
        }

        /// <summary>The builtin is what require gives for name, through package.preload.</summary>
        public void AddBuildin(string name, LuaDLL.lua_CSFunction initer)
        {
            KeraLua.LuaFunction native = new KeraLua.LuaFunction(initer);
            natives.Add(native);
            KeraLua.Lua L = lua.State;
            L.GetGlobal("package");
            L.GetField(-1, "preload");
            L.PushCFunction(native);
            L.SetField(-2, name);
            L.Pop(2);
        }

        public void GC()
        {
            lua.State.GarbageCollector(KeraLua.LuaGC.Step, 0);
        }

        public void FullGc()
        {
            lua.State.GarbageCollector(KeraLua.LuaGC.Collect, 0);
        }

        /// <summary>Closes the Lua state and lets go of its translator and native functions.</summary>
        public void Dispose()
        {
            ObjectTranslatorPool.Instance.Remove(lua.State.Handle);
            lua.Dispose();
            natives.Clear();
        }

        internal static T To<T>(object value)
        {
            if (value == null)
                return default(T);
            if (typeof(T) == typeof(LuaTable))
                return (T)(object)new LuaTable((NLua.LuaTable)value);
            if (typeof(T) == typeof(LuaFunction))
                return (T)(object)new LuaFunction((NLua.LuaFunction)value);
            if (value is T t)
                return t;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    public class LuaTable
    {
        internal readonly NLua.LuaTable table;
        internal LuaTable(NLua.LuaTable table) { this.table = table; }

        /// <summary>nil gives null, false or 0.</summary>
        public T Get<T>(string key) { return LuaEnv.To<T>(table[key]); }
    }

    public class LuaFunction
    {
        internal readonly NLua.LuaFunction function;
        internal LuaFunction(NLua.LuaFunction function) { this.function = function; }

        public object[] Call(params object[] args) { return function.Call(args); }
    }

    /// <summary>
    /// Lets a file through only with a valid signature: its first bytes (the key's length) are an
    /// RSA signature, PKCS#1 over SHA-1, of the rest, made with the private half of the public key
    /// given as a base64 CSP blob. A file that fails is refused with an error naming it.
    /// </summary>
    public class SignatureLoader
    {
        readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        readonly LuaEnv.CustomLoader userLoader;

        public SignatureLoader(string publicKey, LuaEnv.CustomLoader loader)
        {
            rsa.ImportCspBlob(Convert.FromBase64String(publicKey));
            userLoader = loader;
        }

        byte[] load(ref string filepath)
        {
            byte[] data = userLoader(ref filepath);
            if (data == null || data.Length == 0)
                return null;
            int size = rsa.KeySize / 8;
            byte[] content = data.Length < size ? null : data[size..];
            if (content == null || !rsa.VerifyData(content, data[..size], HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
                throw new InvalidProgramException(filepath + " has invalid signature!");
            return content;
        }

        public static implicit operator LuaEnv.CustomLoader(SignatureLoader signatureLoader)
        {
            return signatureLoader.load;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public class LuaCallCSharpAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
