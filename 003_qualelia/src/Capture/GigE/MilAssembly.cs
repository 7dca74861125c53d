using System;
using System.IO;
using System.Runtime.CompilerServices;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// Where the MIL runtime is: its assembly loads and the runtime reports itself installed.
    /// </summary>
    public static class MilAssembly
    {
        /// <summary>True when MIL is installed; path is the folder its assembly loads from.</summary>
        public static bool IsMILInstalled(out string path)
        {
            path = null;
            try
            {
                return Locate(out path);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("MIL probe failed: {0}", e.Message);
                return false;
            }
        }

        // Kept apart so that a missing MIL assembly fails here, inside the caller's try.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool Locate(out string path)
        {
            path = null;
            if (!MIL.MilRuntime.IsInstalled)
                return false;
            path = Path.GetDirectoryName(typeof(MIL.MilRuntime).Assembly.Location);
            return true;
        }
    }
}
