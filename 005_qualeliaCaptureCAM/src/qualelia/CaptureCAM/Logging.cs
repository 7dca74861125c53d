using System;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Inside qualelia.CaptureCAM.* the name Logging would otherwise find the namespace
    /// qualelia.Logging before the class qualelia.CaptureCAM.Utility.Logging the Manager's files
    /// call; this class hands their calls on to it.
    /// </summary>
    internal static class Logging
    {
        public static void HandleSilent(Exception ex, string format, params object[] args)
        {
            Utility.Logging.HandleSilent(ex, format, args);
        }

        public static string FormatMessage(string format, params object[] args)
        {
            return Utility.Logging.FormatMessage(format, args);
        }
    }
}
