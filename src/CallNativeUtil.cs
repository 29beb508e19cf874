using Core;

/// <summary>
/// Calls into the app's native side.
/// </summary>
public class CallNativeUtil : PersistentSingleton<CallNativeUtil>
{
    /// <summary>The app's build number.</summary>
    public string getBundleVersionCore()
    {
        return NativeApp.getBundleVersion();
    }
}
