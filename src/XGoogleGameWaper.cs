/*
 * Signs the player in through Google Play Games for Lua and uses the same 0/1/2 status codes as
 * the Game Center wrapper. The fourth callback value here is the player's ID token, not a hash.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using System;

[XLua.LuaCallCSharp]
public class XGoogleGameWaper
{
    private const int AUTH_SUCCESS = 0;
    private const int AUTH_ED = 1;
    private const int AUTH_FAILED = 2;

    /// <summary>
    /// 获取当前游戏中心玩家的信息，提供给lua调用
    /// </summary>
    /// <param name="on_callback"></param>
    public static void authenticateGoogle(Action<int, string, string, string> on_callback)
    {
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    // PlayGamesLocalUser name cannot be used on IOS platform
                    PlayGamesLocalUser player = (PlayGamesLocalUser)Social.localUser;

                    on_callback(AUTH_SUCCESS, Social.localUser.id, Social.localUser.userName, player.GetIdToken());
                }
                else
                {
                    XDebug.Log("google：Authentication failed.");
                    on_callback(AUTH_FAILED, string.Empty, string.Empty, string.Empty);
                }
            });
        }
        else
        {
            // Already authenticated: the callback runs at once with AUTH_ED.
            PlayGamesLocalUser player = (PlayGamesLocalUser)Social.localUser;
            on_callback(AUTH_ED, Social.localUser.id, Social.localUser.userName, player.GetIdToken());
        }
    }
}
