/*
 * Lets Lua drive the Unity Social API, here Game Center. Lua first calls authenticateGameCenter,
 * which sets gameCenterState and reports a status code, the user id and name, and an Md5 value
 * built from the id, a fixed text and the app identifier. Lua then calls doGameCenter with a type
 * string. Every branch except "friend" does nothing unless the local user is already
 * authenticated. Achievement and score lists come back as a hand-built JSON array, passed to the
 * Lua global function whose name is given in call.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using XLua;

[LuaCallCSharp]
public class XGameCenterWaper
{
    /// <summary>
    /// Set to the authentication result, or to true when the user was already signed in; nothing
    /// else in this class reads or resets it.
    /// </summary>
    public static bool gameCenterState = false; 

    /// <summary>
    /// First callback argument: 0 means authentication just succeeded, 1 means the user was already
    /// authenticated, 2 means it failed.
    /// </summary>
    private const int AUTH_SUCCESS = 0;
    private const int AUTH_ED = 1;
    private const int AUTH_FAILED = 2;

    static Action<bool> achievementAction;
    static Action<bool> leaderboardAction;
    static Action<bool> friendAction;

    public static void authenticateGameCenter(Action<int, string, string, string> on_callback)
    {
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                gameCenterState = success;
                if (success)
                {
                    // The fourth value is an Md5 of the user id, a fixed text and
                    // Application.identifier, so the same user gets a different value in each app.
                    on_callback(AUTH_SUCCESS, Social.localUser.id, Social.localUser.userName, Core.Resource.Utils.Md5(Social.localUser.id + "xxoo" + Application.identifier));
                }
                else
                {
                    XDebug.Log("GameCenter：Authentication failed.");
                    on_callback(AUTH_FAILED, string.Empty, string.Empty, string.Empty);
                }
            });
        }
        else
        {
            // Already signed in: the callback runs at once, inside this call, rather than after an
            // asynchronous sign-in.
            gameCenterState = true;
            on_callback(AUTH_ED, Social.localUser.id, Social.localUser.userName, Core.Resource.Utils.Md5(Social.localUser.id + "xxoo" + Application.identifier));
        }
    }

    /// <summary>
    /// 根据type处理GameCenter的成就、排行榜、积分、成就进度与好友请求，
    /// 成就和排行榜的数据以json字符串回传给名为call的lua函数
    /// </summary>
    public static void doGameCenter(string type, string id, int num = 0, string call = "")
    {
        // Any type other than these five is ignored.
        switch (type)
        {
            case "achievement":
                if(Social.localUser.authenticated)
                {
                    Debug.Log("显示GameCenter成就面板");
                    Social.LoadAchievements((achievements) =>
                    {
                        // A comma goes before every element except the first, so two achievements
                        // give "[{...},{...}]" and none gives "[]".
                        string str = "[";
                        AchievementObj achievementObj = null;
                        int i = 0;
                        foreach (IAchievement ac in achievements)
                        {
                            if (i != 0)
                            {
                                str += ",";
                            }
                            achievementObj = new AchievementObj();
                            // Concatenating with "" turns every field into a string, so JSON
                            // carries values such as "True" or "50" rather than booleans or
                            // numbers.
                            achievementObj.id = ""+ac.id;
                            achievementObj.lastReportedDate = ""+ac.lastReportedDate;
                            achievementObj.percentCompleted = ""+ac.percentCompleted;
                            achievementObj.completed = ""+ac.completed;
                            achievementObj.hidden = "" + ac.hidden;

                            str += JsonUtility.ToJson(achievementObj);
                            ++i;
                        }
                        str += "]";
                        Debug.Log("成就json：" + str);

                        // The Lua function is looked up by name only when the results arrive; if
                        // no global with that name exists, the JSON is dropped without error.
                        LuaFunction on_function = LuaEnvSingleton.Instance.Global.Get<LuaFunction>(call);
                        if (on_function != null)
                        {
                            on_function.Call(str);
                        }
                    });
                }
                break;
            case "leaderboard":
                if (Social.localUser.authenticated)
                {
                    Debug.Log("显示GameCenter排行榜面板");
                    Social.LoadScores(id, (scores) =>
                    {
                        string str = "[";
                        ScoreObj scoreObj = null;
                        int i = 0;
                        foreach (IScore score in scores)
                        {
                            if (i != 0)
                            {
                                str += ",";
                            }
                            scoreObj = new ScoreObj();
                            // Rank stays a number in the JSON, while value and date are converted
                            // to strings.
                            scoreObj.Rank = score.rank;
                            scoreObj.Value = "" + score.value;
                            scoreObj.Category = score.leaderboardID;
                            scoreObj.PlayerID = score.userID;
                            scoreObj.Date = "" + score.date;

                            str += JsonUtility.ToJson(scoreObj);
                            ++i;
                        }
                        str += "]";
                        Debug.Log("积分json：" + str);

                        LuaFunction on_function = LuaEnvSingleton.Instance.Global.Get<LuaFunction>(call);
                        if (on_function != null)
                        {
                            on_function.Call(str);
                        }

                    });
                }
                break;
            case "score":
                if (Social.localUser.authenticated)
                {
                    Debug.Log("上传GameCenter 积分： " + num +"  " + id);
                    // num is widened to the long score that ReportScore takes; the outcome is only
                    // logged and never sent back to Lua.
                    Social.ReportScore(num, id, (success) =>
                    {
                        Debug.Log("上传GameCenter 积分是否成功：" + success);
                    });
                }
                break;
            case "progress":
                if (Social.localUser.authenticated)
            {
                    Debug.Log("上传GameCenter 成就:" + num +"   " + id);
                    // num becomes the double progress value, so only whole-number progress can be
                    // reported; the outcome is only logged.
                    Social.ReportProgress(id, num, (success) =>
                    {
                        Debug.Log("上传GameCenter 成就是否成功：" + success);
                    });
                }
                break;
            case "friend":
                // No authentication check happens here, and the friends list is only written to
                // the log, not returned to Lua.
                Social.localUser.LoadFriends((success) =>
                {
                    Debug.Log("获取到好友：" + success);
                    if (success)
                    {
                        foreach (IUserProfile friend in Social.localUser.friends)
                        {
                            Debug.Log("* friend = " + friend);
                        }
                    }
                });

                break;
            default:
                break;
        }
    }
}
