/*
 * Gives Lua static entry points to the HelpShiftManager held by PersistentSingleton. Each method
 * forwards its arguments unchanged and returns nothing, so all state and behaviour belong to that
 * manager.
 */
using UnityEngine;
using XLua;
using Core;
using DG.Tweening;

[LuaCallCSharp]
public class XHelpshiftWaper
{
	public static void addListenerAboutHelpShift(string didReceiveUnreadMessagesCount,string didReceiveNotificationCount,string didReceiveInAppNotificationCount,string helpshiftSessionBegan,string helpshiftSessionEnded)
	{
		// The five strings are passed on in the same order they are received.
		PersistentSingleton<HelpShiftManager>.Instance.addListenerAboutHelpShift(didReceiveUnreadMessagesCount,didReceiveNotificationCount,didReceiveInAppNotificationCount,helpshiftSessionBegan,helpshiftSessionEnded);
	}
	
	public static void reqeustUnread()
	{
		PersistentSingleton<HelpShiftManager>.Instance.reqeustUnread();
	}
	
	public static void showFAQs()
	{
		PersistentSingleton<HelpShiftManager>.Instance.showFAQsClick();
	}
	
	public static void showSingleFAQ(string id, string contactState)
	{
		PersistentSingleton<HelpShiftManager>.Instance.showSingleFAQ(id, contactState);
	}
	
	public static void showConversation()
	{
		PersistentSingleton<HelpShiftManager>.Instance.showConversationClick();
	}
	
	public static void loginHelpShift(string id, string name)
	{
		// The id and name are forwarded unchanged, with no checks here.
		PersistentSingleton<HelpShiftManager>.Instance.loginHelpShift(id, name);
	}
}
