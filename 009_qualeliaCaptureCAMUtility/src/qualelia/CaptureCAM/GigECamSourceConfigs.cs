using System;
using System.Reflection;
using System.Runtime.Serialization;
using qualelia.Capture.GigE;

namespace qualelia.CaptureCAM
{
    /// <summary>The source settings of a GigE Vision camera grabbed with CVB.</summary>
    [DataContract]
    public class CCvbGigECamSourceConfig : CGigECamSourceConfig
    {
        public CCvbGigECamSourceConfig()
        {
            ActiveGigESDK = GigESDK.CVB;
        }

        /// <summary>True when CVB's managed wrapper loads on this machine.</summary>
        public static bool IsCVBInstalled()
        {
            return GigESdkAssembly.Loads("Cvb");
        }
    }

    /// <summary>The source settings of a GigE Vision camera grabbed with eBUS.</summary>
    [DataContract]
    public class CebusGigECamSourceConfig : CGigECamSourceConfig
    {
        public CebusGigECamSourceConfig()
        {
            ActiveGigESDK = GigESDK.eBUS;
        }

        /// <summary>True when eBUS's managed wrapper loads on this machine.</summary>
        public static bool IsEBUSInstalled()
        {
            return GigESdkAssembly.Loads("PvDotNet");
        }
    }

    /// <summary>The source settings of an eBUS camera received as multicast slave.</summary>
    [DataContract]
    public class CebusSlaveSourceConfig : CebusGigECamSourceConfig
    {
        public CebusSlaveSourceConfig()
        {
            IsSlave = true;
        }
    }

    static class GigESdkAssembly
    {
        /// <summary>True when the assembly of that name can be loaded.</summary>
        internal static bool Loads(string assemblyName)
        {
            try
            {
                return Assembly.Load(assemblyName) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
