/*
 * Node kinds and the node contract for the server configuration tree, a DevExpress TreeList in
 * virtual mode. Kinds are long bit flags grouped by range: roots in bits 0–2, service items in
 * 8–15, user management in 16–19 and SAC in 24–25.
 */
using System;
using System.Drawing;
using DevExpress.XtraTreeList;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree
{
    [Flags]
    public enum ConfigTreeNodeTypes : long
    {
        ServiceRoot = 1 << 0,
        CameraConfigRoot = 1 << 1,
        SACRoot = 1 << 2,
        ServiceStatus = 1 << 8,
        ServiceLicense = 1 << 9,
        ServiceCamInfo = 1 << 10,
        PDAConfig = 1 << 11,
        SNMPServer = 1 << 12,
        TimeSync = 1 << 13,
        GeneralServerSettings = 1 << 14,
        RtspServerConfig = 1 << 15,
        UserMgmtLocalUsers = 1 << 16,
        UserMgmtDomainUsers = 1 << 17,
        UserMgmtLocalUserGroups = 1 << 18,
        UserMgmtDomainUserGroups = 1 << 19,
        SACLivePriorities = 1 << 24,
        SACReservedLicenses = 1 << 25,
        /// <summary>
        /// The long cast is required, because an int 1 &lt;&lt; 32 masks the shift count to 0 and
        /// yields 1, which would collide with ServiceRoot.
        /// </summary>
        GeneralCameraSettings = (long)1 << 32,
    }

    public interface IConfigTreeNode : IDisposable, TreeList.IVirtualTreeListData
    {
        Guid NodeId { get; }
        Font GetNodeFont();
        Color GetForeGround();
        int GetImageIndex();
        void OnClicked();
        string Tooltip { get; }
        bool IsLoading { get; }
        bool ShowNode { get; }
    }
}
