/*
 * Returns the device's ID as SystemInfo.deviceUniqueIdentifier reports it.
 */
using UnityEngine;

public class UtilsWaper
{
    public static string getDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
