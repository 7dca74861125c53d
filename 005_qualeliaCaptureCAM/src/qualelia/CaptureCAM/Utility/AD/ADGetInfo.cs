using System;
using System.DirectoryServices.ActiveDirectory;

namespace qualelia.CaptureCAM.Utility.AD
{
    /// <summary>
    /// Whether this computer is joined to a domain.
    /// </summary>
    public static class ADGetInfo
    {
        /// <summary>
        /// False when the join state can't be read; else joined and the domain's name.
        /// </summary>
        public static bool GetJoinInfo(ref bool joined, ref string domain)
        {
            try
            {
                domain = Domain.GetComputerDomain().Name;
                joined = true;
                return true;
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                joined = false;
                domain = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("ADGetInfo: join state not read: {0}", ex.Message);
                joined = false;
                domain = string.Empty;
                return false;
            }
        }
    }
}
