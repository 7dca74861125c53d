// Stand-in for the CVB SDK's managed wrapper (Cvb): its version, the discovery of GigE Vision
// devices (one camera on 127.0.0.1), the node-map access of an image and the settings files
// loaded into it. Only the members the CVB grabber manager, the CVB grabber and their helpers call.
using System;
using System.Collections.Generic;
using System.IO;

namespace Cvb
{
    public static partial class Utilities
    {
        public static bool GetCVBVersion(out string version, int maxLength)
        {
            version = "13.4.1";
            return true;
        }
    }

    public class SharedNodeMap { internal readonly Dictionary<string, SharedNode> Nodes = new Dictionary<string, SharedNode>(); }

    /// <summary>
    /// One GenICam feature of the device: an integer or an enumeration (a string out of a list),
    /// with its access mode. Known to native callbacks by its handle.
    /// </summary>
    public class SharedNode
    {
        static readonly Dictionary<long, SharedNode> byHandle = new Dictionary<long, SharedNode>();
        static long nextHandle = 1;

        internal readonly string Name;
        internal readonly GenApi.TNodeAccessMode AccessMode;
        internal readonly string[] Entries;     // null for an integer node
        internal readonly long Min, Max;
        internal readonly IntPtr Handle;
        long intValue;
        string stringValue;

        SharedNode(string name, GenApi.TNodeAccessMode accessMode, string[] entries, long min, long max)
        {
            Name = name; AccessMode = accessMode; Entries = entries; Min = min; Max = max;
            lock (byHandle)
            {
                Handle = new IntPtr(nextHandle++);
                byHandle.Add(Handle.ToInt64(), this);
            }
        }

        internal static SharedNode Integer(string name, GenApi.TNodeAccessMode accessMode, long value, long min, long max)
        {
            return new SharedNode(name, accessMode, null, min, max) { intValue = value };
        }

        internal static SharedNode Enumeration(string name, GenApi.TNodeAccessMode accessMode, string value, params string[] entries)
        {
            return new SharedNode(name, accessMode, entries, 0, 0) { stringValue = value };
        }

        internal static SharedNode FromHandle(long handle)
        {
            SharedNode node;
            lock (byHandle)
                return byHandle.TryGetValue(handle, out node) ? node : null;
        }

        internal bool IsInteger { get { return Entries == null; } }
        internal long IntValue { get { lock (this) return intValue; } }
        internal string StringValue { get { lock (this) return IsInteger ? intValue.ToString() : stringValue; } }

        /// <summary>Writes the value given as text (as a settings file holds it); 0 or an error.</summary>
        internal int Set(string value)
        {
            if (AccessMode != GenApi.TNodeAccessMode.NAM_RW && AccessMode != GenApi.TNodeAccessMode.NAM_WO)
                return Error.CVC_ERROR(Error.CVC_E_ACCESS);
            if (IsInteger)
            {
                long v;
                if (!long.TryParse(value, out v) || v < Min || v > Max)
                    return Error.CVC_ERROR(Error.CVC_E_PARAMETER);
                lock (this) intValue = v;
                return 0;
            }
            if (Array.IndexOf(Entries, value) < 0)
                return Error.CVC_ERROR(Error.CVC_E_PARAMETER);
            lock (this) stringValue = value;
            return 0;
        }
    }

    public static class GenApi
    {
        public enum TNodeInfo { NI_NAME_SYMBOLIC, NI_ACCESS_MODE }

        public enum TNodeAccessMode { NAM_NI, NAM_NA, NAM_WO, NAM_RO, NAM_RW }

        /// <summary>
        /// Called for each feature a settings file could not be applied to; returning true goes on
        /// with the next one, false ends the load.
        /// </summary>
        public delegate bool TFNodeProc(IntPtr node, int result, IntPtr pPrivate);

        public static bool IsNodeMap(SharedNodeMap nm) { return nm != null; }

        public static int NMGetNode(SharedNodeMap nm, string name, ref SharedNode node)
        {
            if (nm == null || !nm.Nodes.TryGetValue(name, out node))
                return -1;
            return 0;
        }

        public static int NGetAsInteger(SharedNode node, ref long value)
        {
            if (node == null)
                return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
            if (!node.IsInteger)
                return Error.CVC_ERROR(Error.CVC_E_NOTSUPPORTED);
            value = node.IntValue;
            return 0;
        }

        public static int NGetAsString(SharedNode node, ref string value)
        {
            if (node == null)
                return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
            value = node.StringValue;
            return 0;
        }

        public static int NSetAsInteger(SharedNode node, long value)
        {
            if (node == null)
                return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
            if (!node.IsInteger)
                return Error.CVC_ERROR(Error.CVC_E_NOTSUPPORTED);
            return node.Set(value.ToString());
        }

        public static int NSetAsString(SharedNode node, string value)
        {
            if (node == null)
                return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
            return node.Set(value);
        }

        public static int NInfoAsString(long node, TNodeInfo info, ref string value)
        {
            SharedNode n = SharedNode.FromHandle(node);
            if (n == null)
                return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
            if (info != TNodeInfo.NI_NAME_SYMBOLIC)
                return Error.CVC_ERROR(Error.CVC_E_NOTSUPPORTED);
            value = n.Name;
            return 0;
        }

        public static int NInfoAsInteger(long node, TNodeInfo info, ref long value)
        {
            SharedNode n = SharedNode.FromHandle(node);
            if (n == null)
                return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
            if (info != TNodeInfo.NI_ACCESS_MODE)
                return Error.CVC_ERROR(Error.CVC_E_NOTSUPPORTED);
            value = (long)n.AccessMode;
            return 0;
        }

        /// <summary>
        /// Applies a settings file (GenApi persistence text: a line "Feature&lt;tab&gt;Value" per
        /// feature, '#' starts a comment) to the node map. A feature that can't be written goes to
        /// the callback (a feature the device doesn't have, with a zero node).
        /// </summary>
        public static int NMLoadSet(SharedNodeMap nm, string fileName, TFNodeProc callback, IntPtr pPrivate)
        {
            if (nm == null)
                return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception)
            {
                return Error.CVC_ERROR(Error.CVC_E_FILEIO);
            }
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] parts = line.Split(new[] { '\t', ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                SharedNode node;
                int res;
                if (!nm.Nodes.TryGetValue(parts[0], out node))
                    res = Error.CVC_ERROR(Error.CVC_E_PARAMETER);
                else
                    res = node.Set(parts.Length > 1 ? parts[1].Trim() : string.Empty);
                if (res < 0 && (callback == null || !callback(node == null ? IntPtr.Zero : node.Handle, res, pPrivate)))
                    return res;
            }
            return 0;
        }
    }

    public static partial class Driver
    {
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
                foreach (TestCamera camera in TestCamera.All)
                {
                    list.Entries.Add(new Dictionary<InfoCommand, string>
                    {
                        { InfoCommand.DeviceMac, camera.MAC },
                        { InfoCommand.DeviceIP, camera.IP },
                        { InfoCommand.DeviceVendor, "Stand-in" },
                        { InfoCommand.DeviceModel, "GEV Test Pattern" },
                        { InfoCommand.DeviceUsername, "TestCam3" },
                        { InfoCommand.InterfaceDisplayName, "lo " + camera.IP },
                        { InfoCommand.InterfaceDriverType, "Socket" },
                        { InfoCommand.AccessToken, camera.AccessToken },
                    });
                }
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
