using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using qualelia.CaptureCAM.ServiceReference;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Browses the drives, folders and files of a recording server (implemented by CCServer).
    /// </summary>
    public interface IServerBrowser
    {
        /// <summary>
        /// The server's capabilities (GetCaps), indexed by ServerCapability; null before they are read.
        /// </summary>
        bool[] Capabilities { get; }
        bool IsServerBrowserSupported { get; }
        void LoadRootsAsync(LoadRootsCallback callback);
        List<ServerBrowseItem> LoadSubFolders(string path);
        bool DirectoryExists(string path);
        Task<ServerStorageInfo> GetDiskFreeSpaceAsync(string location);
        Task<VideoStorageInfo> GetVideoDiskInfoAsync(string location);
        void GetFilesInFolderAsync(string path, string filter, LoadFilesCallback callback);
        Stream DownloadFile(string path);
    }

    public enum ServerBrowseItemType { Drive, Directory, File }

    /// <summary>
    /// A drive, folder or file on the server: the text shown and the full path.
    /// </summary>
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

    /// <summary>
    /// The answer of LoadRootsAsync: the drives, or Succeeded false when they could not be read.
    /// </summary>
    public class ServerRoots
    {
        public bool Succeeded { get; set; }
        public List<ServerBrowseItem> Roots { get; set; }
    }

    public delegate void LoadRootsCallback(ServerRoots result);

    /// <summary>
    /// files is null when the folder could not be read.
    /// </summary>
    public delegate void LoadFilesCallback(string filter, List<ServerFileInfo> files);
}
