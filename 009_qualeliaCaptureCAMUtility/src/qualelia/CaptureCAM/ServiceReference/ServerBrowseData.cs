/*
 * Plain data contracts with no logic: each class only holds values, and DataContractSerializer
 * sends across the service boundary just the properties marked [DataMember], so a property added
 * without that attribute stays on one side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM.ServiceReference
{
    [DataContract]
    public class ServerDriveInfo
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string VolumeLabel { get; set; }
        [DataMember] public string Root { get; set; }
        [DataMember] public bool IsReady { get; set; }
    }

    [DataContract]
    public class ServerFileInfo
    {
        [DataMember] public string FileName { get; set; }
        /// <summary>
        /// A long, so file sizes above 2 GiB fit.
        /// </summary>
        [DataMember] public long Size { get; set; }
    }

    [DataContract]
    public class ServerStorageInfo
    {
        /// <summary>
        /// Three separate byte counts, each sent as its own long.
        /// </summary>
        [DataMember] public long FreeBytesAvailable { get; set; }
        [DataMember] public long TotalBytesAvailable { get; set; }
        [DataMember] public long TotalFreeBytes { get; set; }
    }

    [DataContract]
    public class VideoStorageInfo
    {
        [DataMember] public long VideoStorageBytes { get; set; }
    }
}
