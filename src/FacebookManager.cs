using Core;
using Facebook.Unity;

public class FacebookManager : PersistentSingleton<FacebookManager>
{
    /// <summary>
    /// Starts the Facebook SDK once, and reports the app as activated each time it is called.
    /// </summary>
    public void initFB()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(FB.ActivateApp);
        }
    }
}
