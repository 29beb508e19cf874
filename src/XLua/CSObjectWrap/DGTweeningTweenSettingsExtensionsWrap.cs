/*
 * Exposes the static class DG.Tweening.TweenSettingsExtensions to Lua, with no instance members, a
 * class table holding only UnderlyingSystemType, and a constructor hook that raises a Lua error.
 */
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
namespace XLua.CSObjectWrap
{
    public class DGTweeningTweenSettingsExtensionsWrap
    {
        private static XLua.LuaDLL.lua_CSFunction cachedFunction;
        
        public DGTweeningTweenSettingsExtensionsWrap()
        {
        }
        
        public static void __Register(System.IntPtr L)
        {
	    	ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// All member counts are zero because nothing is exposed on instances.
			Utils.BeginObjectRegister(typeof(DG.Tweening.TweenSettingsExtensions), L, translator, 0, 0, 0, 0, -1);
			
			
			Utils.EndObjectRegister(typeof(DG.Tweening.TweenSettingsExtensions), L, translator, null, null,
			    null, null, null);
			
			// The field count of 1 matches the single UnderlyingSystemType entry registered next.
			Utils.BeginClassRegister(typeof(DG.Tweening.TweenSettingsExtensions), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, -4, "UnderlyingSystemType", typeof(DG.Tweening.TweenSettingsExtensions));
			Utils.EndClassRegister(typeof(DG.Tweening.TweenSettingsExtensions), L, translator);
        }
		
		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CreateInstance(System.IntPtr L)
        {
			// luaL_error raises the error itself, so the returned value only satisfies the
			// callback signature.
			return LuaAPI.luaL_error(L, "DG.Tweening.TweenSettingsExtensions does not have a constructor!");
        }
	}
}
