/*
 * Drives the Helpshift wrapper from Lua after a test game start, then checks both the shared SDK
 * instance's recorded fields and what the Lua listener functions collected. The first test names
 * global Lua functions as listeners, logs in, asks for the unread count and opens an FAQ and then
 * a conversation. The second test starts with the game002 config and checks only the install key.
 */
using Helpshift;
using Xunit;

public class HelpshiftTests
{
    [Fact]
    public void LuaListenersHearTheSdkAndTheSdkGetsWhatLuaAsks()
    {
        HelpshiftSdk sdk = HelpshiftSdk.getInstance();
        // The SDK is a shared instance, so a support screen left open by an earlier test is closed
        // before this one starts.
        sdk.CloseSupportScreen();
        // Set before the start so the later reqeustUnread call reports this count, which becomes
        // 'unread 3' in the heard list.
        sdk.unreadCount = 3;
        TestGame.Start();
        // Listeners are passed as names of Lua globals; 'notifications' and 'inApp' name functions
        // this script never defines.
        TestGame.Lua(@"heard = {}
            function unread(count) table.insert(heard, 'unread ' .. count) end
            function began(message) table.insert(heard, 'began') end
            function ended(message) table.insert(heard, 'ended') end
            local hs = CS.XHelpshiftWaper
            hs.addListenerAboutHelpShift('unread', 'notifications', 'inApp', 'began', 'ended')
            hs.loginHelpShift('u1', 'Ann')
            hs.reqeustUnread()
            hs.showSingleFAQ('faq-7', 'yes')");
        Assert.Equal(("FAQ faq-7", "yes"), (sdk.shown, sdk.shownConfig["enableContactUs"]));
        TestGame.Lua("CS.XHelpshiftWaper.showConversation()");
        // Closing the screen after the conversation is shown lets the 'ended' listener run,
        // completing the list checked at the end.
        sdk.CloseSupportScreen();

        Assert.Equal(("u1", "Ann"), (sdk.user.identifier, sdk.user.name));
        // The key ends in GAME001 because the default config uses gameID game001, unlike the
        // second test.
        Assert.Equal(("HELPSHIFT_API_KEY_GAME001", "hid", "_sm_dont_HelpShiftManager"), (sdk.apiKey, sdk.appId, sdk.installConfig["unityGameObject"]));
        Assert.Equal("Conversation", sdk.shown);
        Assert.Equal("unread 3 began ended", TestGame.Lua("return table.concat(heard, ' ')"));
    }

    [Fact]
    public void Game002InstallsWithItsOwnKey()
    {
        TestGame.Start(TestGame.Config(gameID: "game002"));

        Assert.Equal("HELPSHIFT_API_KEY_GAME002", HelpshiftSdk.getInstance().apiKey);
    }
}
