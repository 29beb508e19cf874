#if UNITY_IPHONE || UNITY_ANDROID
using System.Collections.Generic;
using UnityEngine;
 using Core;
 using XLua;

public class HelpShiftManager: PersistentSingleton<HelpShiftManager>
{
    private Helpshift.HelpshiftSdk _support;
    private string _lua_didReceiveUnreadMessagesCount;
    private string _lua_didReceiveNotificationCount;
    private string _lua_didReceiveInAppNotificationCount;
    private string _lua_helpshiftSessionBegan;
    private string _lua_helpshiftSessionEnded;

    public void initHelpShift()
    {
        this._support = Helpshift.HelpshiftSdk.getInstance();

        Dictionary<string, object> config = new Dictionary<string, object>();

        #if UNITY_IPHONE
        // Setting unityGameObject is mandatory for iOS
        config.Add("unityGameObject", "_sm_dont_HelpShiftManager");

        config.Add("enableInAppNotification", "yes");
        #endif

        // Choose the orientation in which your app would like to show reviews using alert
        config.Add("screenOrientation", 0);


        if (AppConst.gameID == "game001"){
            // SDK install
            this._support.install("HELPSHIFT_API_KEY_GAME001", "helpdesk-domain.example", AppConst.helpID , config);
        }else if(AppConst.gameID == "game002"){
            this._support.install("HELPSHIFT_API_KEY_GAME002", "helpdesk-domain.example", AppConst.helpID , config);
        }
        


        // Registering delegate methods of Helpshift events
        this._support.registerDelegates();
    }

    public void quitHelpShift()
    {
        this._support.onApplicationQuit();
    }

    public void loginHelpShift(string id,string name)
    {
        Helpshift.HelpshiftUser user = new Helpshift.HelpshiftUser.Builder(id, null)
            .setName(name)
            .build();
        this._support.login(user);
    }

    public void addListenerAboutHelpShift(string didReceiveUnreadMessagesCount
                                         ,string didReceiveNotificationCount
                                         ,string didReceiveInAppNotificationCount
                                         ,string helpshiftSessionBegan
                                         ,string helpshiftSessionEnded)
    {
        this._lua_didReceiveUnreadMessagesCount = didReceiveUnreadMessagesCount;
        this._lua_didReceiveNotificationCount = didReceiveNotificationCount;
        this._lua_didReceiveInAppNotificationCount = didReceiveInAppNotificationCount;
        this._lua_helpshiftSessionBegan = helpshiftSessionBegan;
        this._lua_helpshiftSessionEnded = helpshiftSessionEnded;        
    }


    public void reqeustUnread()
    {
        this._support.requestUnreadMessagesCount(true);
    }
    
    public void showFAQsClick()
    {
        XDebug.Log("Show FAQs clicked !!");
        Dictionary<string, object> config = new Dictionary<string, object>();
        XDebug.Log("调用helpshift FAQ");
        this._support.showFAQs(config);
    }

    public void showSingleFAQ(string id,string contactState)
    {
        Dictionary<string, object> config = new Dictionary<string, object>();
        config.Add("enableContactUs",contactState);
        this._support.showSingleFAQ(id,config);
    }

    public void showConversationClick()
    {
        XDebug.Log("Show conversation clicked !!");
        Dictionary<string, object> config = new Dictionary<string, object>();
        this._support.showConversation(config);
    }

    public void updateMetaData(string nothing)
    {
        Debug.Log("h-s: Update metadata ************************************************************");
    }

    public void helpshiftSessionBegan(string message)
    {
        Debug.Log("h-s: Session Began ************************************************************");
        if (this._lua_helpshiftSessionBegan != null)
        {
            LuaFunction func = LuaEnvSingleton.Instance.Global.Get<LuaFunction>(this._lua_helpshiftSessionBegan);
            if (func != null)
            {
                func.Call(new object[] { message });
            }
        }
    }

    public void helpshiftSessionEnded(string message)
    {
        Debug.Log("h-s: Session ended ************************************************************");
        if (this._lua_helpshiftSessionEnded != null)
        {
            LuaFunction func = LuaEnvSingleton.Instance.Global.Get<LuaFunction>(this._lua_helpshiftSessionEnded);
            if (func != null)
            {
                func.Call(new object[] { message });
            }
        }
    }

    public void alertToRateAppAction(string result)
    {
        Debug.Log("h-s: User action on alert :" + result);
    }

    public void didReceiveNotificationCount(string count)
    {
        Debug.Log("h-s: Notification async count : " + count);
        if (this._lua_didReceiveNotificationCount != null)
        {
            LuaFunction func = LuaEnvSingleton.Instance.Global.Get<LuaFunction>(this._lua_didReceiveNotificationCount);
            if (func!=null)
            {
                func.Call(new object[] { count });
            }
        }
    }

    public void didReceiveInAppNotificationCount(string count)
    {
        Debug.Log("h-s: In-app Notification count : " + count);
        if (this._lua_didReceiveInAppNotificationCount != null)
        {
            LuaFunction func = LuaEnvSingleton.Instance.Global.Get<LuaFunction>(this._lua_didReceiveInAppNotificationCount);
            if (func!=null)
            {
                func.Call(new object[] { count });
            }
        }
    }

    public void conversationEnded()
    {
        Debug.Log("h-s: Helpshift conversation ended.");
    }

    public void didReceiveUnreadMessagesCount(string count)
    {
        Debug.Log("h-s: Helpshift Unread message count : " + count);
        if (this._lua_didReceiveUnreadMessagesCount != null)
        {
            LuaFunction func = LuaEnvSingleton.Instance.Global.Get<LuaFunction>(this._lua_didReceiveUnreadMessagesCount);
            if (func!=null)
            {
                func.Call(new object[] { count });
            }
        }
    }

    

    public void didCheckIfConversationActive(string active)
    {
        Debug.Log("h-s: Helpshift conversation active status : " + active);
    }

    public void newConversationStarted(string message)
    {
        Debug.Log("h-s: Helpshift conversation started.");
    }

    public void userRepliedToConversation(string newMessage)
    {
        Debug.Log("h-s: Helpshift user replied to conversation.");
    }

    public void userCompletedCustomerSatisfactionSurvey(string json)
    {
        var args = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(json);
        Debug.Log("h-s: Customer satisfaction information : " + args);
    }

    //Called when user is not authenticated
    public void authenticationFailed(string serializedJSONUserData)
    {
        var user = Helpshift.HelpshiftJSONUtility.getHelpshiftUser(serializedJSONUserData);
        var failureReason = Helpshift.HelpshiftJSONUtility.getAuthFailureReason(serializedJSONUserData);
        Debug.Log("h-s: Authentication failed : " + user.identifier + " " + user.authToken + " , Reason : " + failureReason);
    }
}

public class HSCampaignsDelegate: Helpshift.IHelpshiftCampaignsDelegate{
    public void didReceiveUnreadMessagesCount(int count){
        Debug.Log("返回未读数量："+count);
        Debug.Log("h-s: Campaigns : didReceiveUnreadMessagesCount : " + count);
    }
}

public class HSInboxPushNotificationDelegate : Helpshift.IHelpshiftInboxPushNotificationDelegate
{
    public void OnInboxMessagePushNotificationClicked(string messageIdentifier)
    {
        Debug.Log("OnInboxMessagePushNotificationClicked : " + messageIdentifier);
    }
}

#endif
