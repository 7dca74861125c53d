using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace qualelia.CaptureCAM.Utility
{
    public static class DnsUtils
    {
        /// <summary>
        /// True when host names this machine: its name, a loopback address or an address of one of
        /// its network interfaces. A name that does not resolve is not local.
        /// </summary>
        public static bool IsLocalHost(string host)
        {
            if (string.IsNullOrEmpty(host))
                return false;
            if (host == "." || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return true;
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(host);
                var localAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .ToList();
                return addresses.Any(a => IPAddress.IsLoopback(a) || localAddresses.Contains(a));
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "DnsUtils IsLocalHost {0}", host);
                return false;
            }
        }
    }
}
