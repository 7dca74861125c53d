using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using qualelia.CaptureCAM.ServiceReference;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// State of the recording server's Windows service as the client sees it; several names are kept
    /// for one state, as the callers use them.
    /// </summary>
    public enum CCServiceStatus
    {
        Invalid = -1,
        StatusNotAvailable = 0,
        NotFound,
        AccessDenied,
        Loading,
        Stopped,
        StartPending,
        StopPending,
        Running,
        SERVICE_STATUS_UNKNOWN = StatusNotAvailable,
        SERVICE_STATUS_HARDSTOP = Stopped,
        SERVICE_STATUS_ONLINE = Running,
        Starting = StartPending,
        Stopping = StopPending,
    }

    public enum ServerBrowseItemType
    {
        Drive,
        Directory,
    }

    /// <summary>A drive or folder of the server as the server browser shows it: caption and full path.</summary>
    public class ServerBrowseItem
    {
        public ServerBrowseItem(ServerBrowseItemType type, string name, string path)
        {
            ItemType = type;
            Name = name;
            Path = path;
        }

        public ServerBrowseItemType ItemType { get; private set; }
        public string Name { get; private set; }
        public string Path { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The drives of the server, or that they could not be loaded.</summary>
    public class ServerRoots
    {
        public bool Succeeded { get; set; }
        public List<ServerBrowseItem> Roots { get; set; }
    }

    public delegate void LoadRootsCallback(ServerRoots roots);

    /// <summary>The files of a folder that match <paramref name="filter"/>; null when they could not be loaded.</summary>
    public delegate void LoadFilesCallback(string filter, List<ServerFileInfo> files);
}
