/*
 * Starts Adjust with AppConst.adToken, in sandbox when isDebug is true, else in production.
 */
using Core;
using com.adjust.sdk;

public class AdjustManager : PersistentSingleton<AdjustManager>
{
    public void initThirdSdk(bool isDebug)
    {
        Adjust.start(new AdjustConfig(AppConst.adToken, isDebug ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production));
    }
}
