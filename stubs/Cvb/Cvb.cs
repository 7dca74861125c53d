// Stand-in for the CVB SDK's managed wrapper (Cvb): its version, the discovery of GigE Vision
// devices (one camera on 127.0.0.1) and the node-map access of an image. Only the members the
// CVB grabber manager and its helpers call.
using System;
using System.Collections.Generic;

namespace Cvb
{
    public static class Utilities
    {
        public static bool GetCVBVersion(out string version, int maxLength)
        {
            version = "13.4.1";
            return true;
        }
    }

    /// <summary>List of discovered devices.</summary>
    public class ATLIST
    {
        internal readonly List<Dictionary<DeviceDiscovery.InfoCommand, string>> Entries = new List<Dictionary<DeviceDiscovery.InfoCommand, string>>();
    }

    public static class DeviceDiscovery
    {
        public enum InfoCommand { AccessToken, DeviceMac, DeviceIP, DeviceVendor, DeviceModel, DeviceUsername, InterfaceDisplayName, InterfaceDriverType }

        /// <summary>Finds the GigE Vision devices on all interfaces; 0 on success.</summary>
        public static int DiscoverDevices(out ATLIST list)
        {
            list = new ATLIST();
            list.Entries.Add(new Dictionary<InfoCommand, string>
            {
                { InfoCommand.DeviceMac, "00:01:0D:C0:00:03" },
                { InfoCommand.DeviceIP, "127.0.0.1" },
                { InfoCommand.DeviceVendor, "Stand-in" },
                { InfoCommand.DeviceModel, "GEV Test Pattern" },
                { InfoCommand.DeviceUsername, "TestCam3" },
                { InfoCommand.InterfaceDisplayName, "lo 127.0.0.1" },
                { InfoCommand.InterfaceDriverType, "Socket" },
                { InfoCommand.AccessToken, "{\"mac\":\"00:01:0D:C0:00:03\",\"ip\":\"127.0.0.1\"}" },
            });
            return 0;
        }

        public static int GetNumEntries(ATLIST list) { return list == null ? 0 : list.Entries.Count; }

        /// <summary>Reads one field of an entry; negative when the entry or field is missing.</summary>
        public static int GetATEntryInfo(ATLIST list, int index, InfoCommand cmd, ref string info)
        {
            if (list == null || index < 0 || index >= list.Entries.Count)
                return -1;
            string s;
            if (!list.Entries[index].TryGetValue(cmd, out s))
                return -2;
            info = s;
            return 0;
        }
    }

    public class SharedImg { internal SharedNodeMap NodeMap; }
    public class SharedNodeMap { internal readonly Dictionary<string, SharedNode> Nodes = new Dictionary<string, SharedNode>(); }
    public class SharedNode { }

    public static class GenApi
    {
        public static bool IsNodeMap(SharedNodeMap nm) { return nm != null; }

        public static int NMGetNode(SharedNodeMap nm, string name, ref SharedNode node)
        {
            if (nm == null || !nm.Nodes.TryGetValue(name, out node))
                return -1;
            return 0;
        }
    }

    namespace Driver
    {
        public static class INodeMapHandle
        {
            public static bool CanNodeMapHandle(SharedImg img) { return img != null && img.NodeMap != null; }

            public static int NMHGetNodeMap(SharedImg img, ref SharedNodeMap nm)
            {
                if (!CanNodeMapHandle(img))
                    return -1;
                nm = img.NodeMap;
                return 0;
            }
        }
    }
}
