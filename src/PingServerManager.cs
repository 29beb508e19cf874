using Core;

/// <summary>
/// CsMain.Update polls it while a ping is running. Nothing in the C# side starts one.
/// </summary>
public class PingServerManager : PersistentSingleton<PingServerManager>
{
    public bool isPinging = false;

    public void progress()
    {
    }
}
