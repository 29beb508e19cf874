/*
 * Starts the test game, then uses Lua to check that the wrapped static class maps to its CLR type
 * and that calling it as a constructor raises a descriptive error.
 */
using Xunit;

public class WrapTests
{
    [Fact]
    public void LuaSeesTweenSettingsExtensionsThroughItsGeneratedWrap()
    {
        TestGame.Start();

        Assert.Equal(typeof(DG.Tweening.TweenSettingsExtensions), TestGame.Lua("return CS.DG.Tweening.TweenSettingsExtensions.UnderlyingSystemType"));
        Assert.Matches("^false .*: DG.Tweening.TweenSettingsExtensions does not have a constructor!$",
            (string)TestGame.Lua("local ok, err = pcall(function() return CS.DG.Tweening.TweenSettingsExtensions() end) return tostring(ok) .. ' ' .. err"));
    }
}
