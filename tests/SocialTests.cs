/*
 * Checks the Google Play and Game Center sign-in wrappers, and the score and achievement
 * reporting, through Lua. Sign-in results reach a Lua callback as a code, an id, a name and a
 * token, joined with '|' for comparison. The player's details come from static PlayGamesPlatform
 * fields, which each test sets before starting. Query results come back as JSON, passed to the Lua
 * function named in the call.
 */
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class SocialTests
{
    static void StartWithPlayer(string id)
    {
        // A null id makes sign-in fail, which shows up below as code 2 with empty fields.
        PlayGamesPlatform.PlayerId = id;
        PlayGamesPlatform.PlayerName = "Ann";
        PlayGamesPlatform.PlayerIdToken = "id-token";
        TestGame.Start();
    }

    static string SignIn(string wrapper)
    {
        // The result is returned right after the call, so the wrapper must run the callback before
        // it returns; otherwise r would be nil.
        return (string)TestGame.Lua("local r\nCS." + wrapper + "(function(code, id, name, token) r = code .. '|' .. id .. '|' .. name .. '|' .. token end)\nreturn r");
    }

    [Fact]
    public void GoogleSignInFailsSucceedsThenAnswersSignedIn()
    {
        StartWithPlayer(null);
        // The asserted codes are 2 for a failure, 0 for a first success and 1 for a call made when
        // already signed in.
        Assert.Equal("2|||", SignIn("XGoogleGameWaper.authenticateGoogle"));

        PlayGamesPlatform.PlayerId = "p1";
        Assert.Equal("0|p1|Ann|id-token", SignIn("XGoogleGameWaper.authenticateGoogle"));
        Assert.Equal("1|p1|Ann|id-token", SignIn("XGoogleGameWaper.authenticateGoogle"));
    }

    [Fact]
    public void GameCenterSignInAnswersAndKeepsItsState()
    {
        StartWithPlayer(null);
        Assert.Equal("2|||", SignIn("XGameCenterWaper.authenticateGameCenter"));
        Assert.False(XGameCenterWaper.gameCenterState);

        PlayGamesPlatform.PlayerId = "p1";
        // Game Center's token is not PlayerIdToken. It is Utils.Md5 of the player id, a fixed text
        // and the app identifier.
        Assert.Equal("0|p1|Ann|" + Core.Resource.Utils.Md5("p1xxoo" + Application.identifier), SignIn("XGameCenterWaper.authenticateGameCenter"));
        Assert.True(XGameCenterWaper.gameCenterState);
        Assert.Equal("1|p1|Ann|" + Core.Resource.Utils.Md5("p1xxoo" + Application.identifier), SignIn("XGameCenterWaper.authenticateGameCenter"));
    }

    [Fact]
    public void ReportedScoresAndProgressComeBackAsJsonToTheNamedLuaFunction()
    {
        StartWithPlayer("p1");
        // The first achievement query runs before the Google sign-in, and the assert below shows
        // it leaves onAchievements uncalled. A second query after the reports fills it.
        TestGame.Lua(@"function onBoard(json) board = json end
            function onAchievements(json) achievements = json end
            CS.XGameCenterWaper.doGameCenter('achievement', '', 0, 'onAchievements')
            CS.XGoogleGameWaper.authenticateGoogle(function() end)
            CS.XGameCenterWaper.doGameCenter('score', 'weekly', 500, '')
            CS.XGameCenterWaper.doGameCenter('progress', 'first-win', 50, '')
            CS.XGameCenterWaper.doGameCenter('leaderboard', 'weekly', 0, 'onBoard')");
        Assert.Null(TestGame.Lua("return achievements"));
        TestGame.Lua("CS.XGameCenterWaper.doGameCenter('achievement', '', 0, 'onAchievements')");

        // The leaderboard holds one entry with rank 1, the reported value as a string, the
        // category and the player id.
        Assert.Matches("^\\[\\{\"Rank\":1,\"Value\":\"500\",\"Category\":\"weekly\",\"PlayerID\":\"p1\",\"Date\":\".+\"\\}\\]$", (string)TestGame.Lua("return board"));
        Assert.Contains("\"id\":\"first-win\",\"lastReportedDate\":", (string)TestGame.Lua("return achievements"));
        Assert.Contains("\"percentCompleted\":\"50\",\"completed\":\"False\"", (string)TestGame.Lua("return achievements"));
    }
}
