// Stand-in for the CVB SDK's managed wrapper (Cvb): its version, the discovery of GigE Vision
// devices (one camera on 127.0.0.1, on the interface "lo"), the node-map access of an image and the
// settings files loaded into it. Only the members the CVB grabber manager, the CVB grabber, their
// helpers and the Manager's GigE camera settings call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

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

    /// <summary>
    /// A reference to a device's node map (its features). Dispose releases the reference: it is no
    /// node map any more and its handle is zero.
    /// </summary>
    public class SharedNodeMap : IDisposable
    {
        static long nextHandle = 0;

        internal readonly Dictionary<string, SharedNode> Nodes;
        IntPtr handle;

        internal SharedNodeMap() : this(new Dictionary<string, SharedNode>()) { }

        SharedNodeMap(Dictionary<string, SharedNode> nodes)
        {
            Nodes = nodes;
            handle = new IntPtr(Interlocked.Increment(ref nextHandle));
        }

        /// <summary>Another reference to the same features.</summary>
        internal SharedNodeMap AddRef() { return new SharedNodeMap(Nodes); }

        public IntPtr Handle { get { return handle; } }

        internal bool Released { get { return handle == IntPtr.Zero; } }

        public void Dispose() { handle = IntPtr.Zero; }
    }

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

        public static bool IsNodeMap(SharedNodeMap nm) { return nm != null && !nm.Released; }

        public static int NMGetNode(SharedNodeMap nm, string name, ref SharedNode node)
        {
            if (!IsNodeMap(nm) || !nm.Nodes.TryGetValue(name, out node))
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
            if (!IsNodeMap(nm))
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
        /// <summary>
        /// List of discovered devices: per entry its information and the features set on its
        /// transport-layer levels ("level/feature" to value).
        /// </summary>
        public class ATLIST
        {
            internal readonly List<Dictionary<DeviceDiscovery.InfoCommand, string>> Entries = new List<Dictionary<DeviceDiscovery.InfoCommand, string>>();
            internal readonly List<Dictionary<string, string>> Features = new List<Dictionary<string, string>>();
        }

        public static class DeviceDiscovery
        {
            public enum InfoCommand { AccessToken, DeviceId, DeviceMac, DeviceIP, DeviceVendor, DeviceModel, DeviceUsername, TLInterface, InterfaceName, InterfaceDisplayName, InterfaceDriverType }

            /// <summary>CompactDiscovery lists only what opens a device (token, id, interface).</summary>
            [System.Flags]
            public enum Flags { Normal = 0, CompactDiscovery = 1 }

            static readonly string[] levels = { "TLSystem", "TLInterface", "TLDevice" };

            /// <summary>Finds the GigE Vision devices on all interfaces; 0 on success.</summary>
            public static int DiscoverDevices(out ATLIST list)
            {
                return Discover(Flags.Normal, out list);
            }

            /// <summary>Finds the GigE Vision devices on all interfaces; 0 on success.</summary>
            public static int Discover(Flags flags, out ATLIST list)
            {
                list = List(null, flags);
                return 0;
            }

            /// <summary>
            /// Finds the devices on the interface named by seed (an InterfaceName of an earlier
            /// list); timeout in milliseconds, 0 the default (the devices here answer at once).
            /// </summary>
            public static int Discover(string seed, Flags flags, int timeout, out ATLIST list)
            {
                list = null;
                if (string.IsNullOrEmpty(seed) || timeout < 0)
                    return Error.CVC_ERROR(Error.CVC_E_PARAMETER);
                list = List(seed, flags);
                return 0;
            }

            static ATLIST List(string interfaceName, Flags flags)
            {
                ATLIST list = new ATLIST();
                foreach (TestCamera camera in TestCamera.All)
                {
                    if (interfaceName != null && interfaceName != camera.Interface)
                        continue;
                    Dictionary<InfoCommand, string> entry = new Dictionary<InfoCommand, string>
                    {
                        { InfoCommand.AccessToken, camera.AccessToken },
                        { InfoCommand.DeviceId, camera.MAC },
                        { InfoCommand.TLInterface, "GEV" },
                        { InfoCommand.InterfaceName, camera.Interface },
                        { InfoCommand.InterfaceDriverType, "Socket" },
                    };
                    if ((flags & Flags.CompactDiscovery) == 0)
                    {
                        entry.Add(InfoCommand.DeviceMac, camera.MAC);
                        entry.Add(InfoCommand.DeviceIP, camera.IP);
                        entry.Add(InfoCommand.DeviceVendor, "Stand-in");
                        entry.Add(InfoCommand.DeviceModel, "GEV Test Pattern");
                        entry.Add(InfoCommand.DeviceUsername, "TestCam3");
                        entry.Add(InfoCommand.InterfaceDisplayName, camera.Interface + " " + camera.IP);
                    }
                    list.Entries.Add(entry);
                    list.Features.Add(new Dictionary<string, string>());
                }
                return list;
            }

            public static int GetNumEntries(ATLIST list) { return list == null ? 0 : list.Entries.Count; }

            public static int GetNumATEntries(ATLIST list, out int count)
            {
                count = 0;
                if (list == null)
                    return Error.CVC_ERROR(Error.CVC_E_INVALIDPOINTER);
                count = list.Entries.Count;
                return 0;
            }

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

            /// <summary>Sets a feature of a transport-layer level (TLSystem, TLInterface, TLDevice) of an entry.</summary>
            public static int SetATFeature(ATLIST list, int index, string level, string feature, string value)
            {
                if (list == null || index < 0 || index >= list.Entries.Count)
                    return Error.CVC_ERROR(Error.CVC_E_PARAMETER);
                if (Array.IndexOf(levels, level) < 0 || string.IsNullOrEmpty(feature))
                    return Error.CVC_ERROR(Error.CVC_E_NOTSUPPORTED);
                list.Features[index][level + "/" + feature] = value;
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
                nm = img.NodeMap.AddRef();
                return 0;
            }
        }
    }
}
