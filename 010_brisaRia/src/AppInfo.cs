/*
 * Returns the major.minor.build version of the assembly holding RtspServer, computed on first call
 * and cached in a static field.
 */
using System;
using brisaRia;

internal class AppInfo
{
    static string ccVersion;

    public static string GetVersion()
    {
        if (!string.IsNullOrEmpty(ccVersion))
            return ccVersion;

        var version = typeof(RtspServer).Assembly.GetName().Version;
        ccVersion = version.ToString(3);
        return ccVersion;
    }
}
