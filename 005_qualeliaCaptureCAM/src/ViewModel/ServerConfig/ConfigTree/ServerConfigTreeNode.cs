/*
 * Models one node of the server configuration tree for a DevExpress TreeList in virtual mode. The
 * node type decides its localized caption, icon index and font. For the three root types it also
 * decides a fixed set of child nodes, whose click handlers are bound to the ServerConfigViewmodel.
 * Callers set child visibility with ShowAll, HideAll and the per-type methods, and
 * VirtualTreeGetChildNodes applies those flags only below ServiceRoot. Child lists can also be
 * replaced or edited directly. Dispose clears the view model and the handler and disposes the
 * children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraTreeList;
using static DevExpress.XtraTreeList.TreeList;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree
{
    public class ServerConfigTreeNode : IConfigTreeNode, IDisposable, IVirtualTreeListData
    {
        /// <summary>
        /// May be null. Every use in this class checks for null first: child creation, image lookup
        /// and loading state.
        /// </summary>
        private ServerConfigViewmodel vm;
        /// <summary>
        /// Invoked by OnClicked. It is null for nodes built without a handler or without a view
        /// model.
        /// </summary>
        private EventHandler onClickHandler;

        public ConfigTreeNodeTypes NodeType { get; private set; }
        public string NodeText { get; private set; }
        /// <summary>
        /// A type counts as root when any of its lowest four bits is set. For example, a value of 4
        /// is root, while 16 or 32 is not.
        /// </summary>
        public bool IsRootNode => ((long)NodeType & 15L) != 0;
        /// <summary>
        /// The fonts are static, so all nodes share the same Font instances, and Dispose leaves
        /// them alone.
        /// </summary>
        public static Font DefaultFont => defaultFontChild;
        public static Font DefaultFontBold => defaultFontBold;
        public static Font DefaultFontError => defaultFontError;
        public static Font DefaultFontSubChild => defaultFontSubChild;
        public static Font DefaultFontUnmappedAdUser => defaultFontUnmappedAdUser;
        public static Color DisabledColor => qualelia.CaptureCAM.Utility.FormSkinManager.DefaultColors.DisabledDark;

        /// <summary>
        /// Guid.Empty marks the id as not yet assigned; the NodeId getter replaces it on first
        /// read.
        /// </summary>
        private Guid nodeId = System.Guid.Empty;

        
        #region Fonts
        private static Font defaultFontChild = new Font("Tahoma", 10);
        private static Font defaultFontBold = new Font("Tahoma", 10, FontStyle.Bold);
        private static Font defaultFontError = new Font("Tahoma", 9, FontStyle.Bold | FontStyle.Italic);
        private static Font defaultFontSubChild = new Font("Tahoma", 8.25f, FontStyle.Italic);
        private static Font defaultFontUnmappedAdUser = new Font("Tahoma", 9f, FontStyle.Italic);
        #endregion

        /// <summary>
        /// Null for leaf types. Entries may be any IVirtualTreeListData, but the visibility methods
        /// act only on ServerConfigTreeNode entries.
        /// </summary>
        private List<IVirtualTreeListData> childNodes;

        /// <summary>
        /// Builds a hidden node without a view model, click handler or children, so childNodes
        /// stays null even for root types.
        /// </summary>
        public ServerConfigTreeNode(ConfigTreeNodeTypes type)
        {
            NodeType = type;
            NodeText = GetNodeText();
            ShowNode = false;
        }

        /// <summary>
        /// Chains to the full constructor with no click handler and the node visible.
        /// </summary>
        public ServerConfigTreeNode(ServerConfigViewmodel viewModel, ConfigTreeNodeTypes type):
            this(viewModel, type, null)
        {
        }

        public ServerConfigTreeNode(ServerConfigViewmodel viewModel, ConfigTreeNodeTypes type, EventHandler clickHandler):
            this(viewModel, type, clickHandler, true)
        {
        }

        /// <summary>
        /// NodeType is set before GetNodeText and CreateChildNodes because both switch on it. vm is
        /// set first as well, because each child receives vm and binds its click handler to it.
        /// </summary>
        public ServerConfigTreeNode(ServerConfigViewmodel viewModel, ConfigTreeNodeTypes type, EventHandler clickHandler, bool showNode)
        {
            vm = viewModel;
            NodeType = type;
            NodeText = GetNodeText();
            CreateChildNodes();
            onClickHandler = clickHandler;
            ShowNode = showNode;
        }

        /// <summary>
        /// Captions come from localized resources, and a type missing from the switch gets an empty
        /// caption.
        /// </summary>
        private string GetNodeText()
        {
            switch (NodeType)
            {
                case ConfigTreeNodeTypes.ServiceRoot: return Properties.Resources.ConfigTree_NodeText_Service;
                case ConfigTreeNodeTypes.CameraConfigRoot: return Properties.Resources.ConfigTree_NodeText_Config;
                case ConfigTreeNodeTypes.ServiceStatus: return Properties.Resources.ConfigTree_NodeText_ServiceStatus;
                case ConfigTreeNodeTypes.ServiceLicense: return Properties.Resources.ConfigTree_NodeText_ServiceLicense;
                case ConfigTreeNodeTypes.ServiceCamInfo: return Properties.Resources.ConfigTree_NodeText_ServiceCamOverview;
                case ConfigTreeNodeTypes.UserMgmtLocalUsers: return Properties.Resources.UserManagement_NodeText_LocalUsers;
                case ConfigTreeNodeTypes.UserMgmtLocalUserGroups: return Properties.Resources.UserManagement_NodeText_LocalUserGroups;
                case ConfigTreeNodeTypes.UserMgmtDomainUsers: return Properties.Resources.UserManagement_NodeText_DomainUsers;
                case ConfigTreeNodeTypes.UserMgmtDomainUserGroups: return Properties.Resources.UserManagement_NodeText_DomainUserGroups;
                case ConfigTreeNodeTypes.PDAConfig: return Properties.Resources.ConfigTree_NodeText_PDAComm;
                case ConfigTreeNodeTypes.SNMPServer: return Properties.Resources.ConfigTree_NodeText_SNMPServer;
                case ConfigTreeNodeTypes.SACRoot: return Properties.Resources.ConfigTree_NodeText_ServerAccess;
                case ConfigTreeNodeTypes.SACLivePriorities: return Properties.Resources.ConfigTree_NodeText_LiveViewPriorities;
                case ConfigTreeNodeTypes.SACReservedLicenses: return Properties.Resources.ConfigTree_NodeText_PDALicenseReservation;
                case ConfigTreeNodeTypes.TimeSync: return Properties.Resources.ConfigTree_NodeText_TimeSync;
                case ConfigTreeNodeTypes.GeneralCameraSettings: return Properties.Resources.ConfigTree_NodeText_GlobalCameraSettings;
                case ConfigTreeNodeTypes.GeneralServerSettings: return Properties.Resources.ConfigTree_NodeText_GeneralServerSettings;
                case ConfigTreeNodeTypes.RtspServerConfig: return Properties.Resources.ConfigTree_NodeText_RTSPServer;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Only ServiceRoot, SACRoot and CameraConfigRoot get built-in children; every other type
        /// is created as a leaf.
        /// </summary>
        private void CreateChildNodes()
        {
            switch (NodeType)
            {
                case ConfigTreeNodeTypes.ServiceRoot: CreateServiceChildNodes(); break;
                case ConfigTreeNodeTypes.SACRoot: CreateServerAccessChildNodes(); break;
                case ConfigTreeNodeTypes.CameraConfigRoot: CreateCameraConfigChildNodes(); break;
                default: childNodes = null; break;
            }
        }

        /// <summary>
        /// Creates seven children, all starting hidden (showNode false). Their handlers are bound
        /// only when a view model exists.
        /// </summary>
        private void CreateServiceChildNodes()
        {
            childNodes = new List<IVirtualTreeListData>
                {
                    new ServerConfigTreeNode( vm, ConfigTreeNodeTypes.ServiceStatus, vm == null ? null : new EventHandler(vm.OnServerStateSelectionClicked), false),
                    new ServerConfigTreeNode( vm, ConfigTreeNodeTypes.ServiceLicense, vm == null ? null : new EventHandler(vm.OnLicenseSelectionClicked), false),
                    new ServerConfigTreeNode( vm, ConfigTreeNodeTypes.GeneralServerSettings, vm == null ? null : new EventHandler(vm.OnGeneralSettingsClicked), false),
                    new ServerConfigTreeNode( vm, ConfigTreeNodeTypes.SNMPServer, vm == null ? null : new EventHandler(vm.OnSNMPServerClicked), false),
                    new ServerConfigTreeNode( vm, ConfigTreeNodeTypes.RtspServerConfig, vm == null ? null : new EventHandler(vm.OnRtspServerClicked), false),
                    new ServerConfigTreeNode( vm, ConfigTreeNodeTypes.PDAConfig, vm == null ? null : new EventHandler(vm.OnPDACommClicked), false),
                    new ServerConfigTreeNode( vm, ConfigTreeNodeTypes.TimeSync, vm == null ? null : new EventHandler(vm.OnTimeSyncClicked), false)
                };
        }

        /// <summary>
        /// A single hidden child for live-view priorities.
        /// </summary>
        private void CreateServerAccessChildNodes()
        {
            childNodes = new List<IVirtualTreeListData>
                {
                    new ServerConfigTreeNode(vm, ConfigTreeNodeTypes.SACLivePriorities, vm == null ? null : new EventHandler(vm.OnLivePrioritiesClicked), false)
                };
        }

        /// <summary>
        /// A single hidden child for the global camera settings.
        /// </summary>
        private void CreateCameraConfigChildNodes()
        {
            childNodes = new List<IVirtualTreeListData>
                {
                    new ServerConfigTreeNode(vm, ConfigTreeNodeTypes.GeneralCameraSettings, vm == null ? null : new EventHandler(vm.OnGlobalCameraClicked), false)
                };
        }

        /// <summary>
        /// The second argument has no effect when showing, because it is only read while hiding.
        /// </summary>
        public void ShowAll()
        {
            SetChildVisibility(true, true);
        }

        public void HideAll()
        {
            HideAll(false);
        }
        /// <summary>
        /// Passing true hides every child except the first. For a ServiceRoot node, that keeps the
        /// ServiceStatus entry visible.
        /// </summary>
        public void HideAll(bool bLeaveFirstNodeVisible)
        {
            SetChildVisibility(false, bLeaveFirstNodeVisible);
        }

        private void SetChildVisibility(bool bIsVisible, bool bLeaveFirstNodeVisible)
        {
            if (childNodes == null)
                return;
            for (int i = 0; i < childNodes.Count; i++)
            {
                ServerConfigTreeNode node = childNodes[i] as ServerConfigTreeNode;
                if (node == null)
                    continue;
                // This branch is taken only when hiding with the leave-first flag set and the loop
                // is at index 0. The non-short-circuit & gives the same result as && here.
                if(!bIsVisible & bLeaveFirstNodeVisible && i == 0)
                    node.ShowNode = true;
                else
                    node.ShowNode = bIsVisible;
            }
        }

        /// <summary>
        /// Also makes this node visible, so the shown child is not left under a hidden parent.
        /// HideChildNode does not hide the parent.
        /// </summary>
        public void ShowChildNode(ConfigTreeNodeTypes nodeType)
        {
            ShowNode = true;
            SetChildeNodeVisibility(nodeType, true);
        }

        public void HideChildNode(ConfigTreeNodeTypes nodeType)
        {
            SetChildeNodeVisibility(nodeType, false);
        }

        /// <summary>
        /// Only the first child of the given type is changed, because the loop breaks there.
        /// </summary>
        private void SetChildeNodeVisibility(ConfigTreeNodeTypes nodeType, bool bIsVisible)
        {
            if (childNodes == null)
                return;
            for (int i = 0; i < childNodes.Count; i++)
            {
                ServerConfigTreeNode node = childNodes[i] as ServerConfigTreeNode;
                if (node == null)
                    continue;
                if (node.NodeType == nodeType)
                {
                    node.ShowNode = bIsVisible;
                    break;
                }
            }
        }

        /// <summary>
        /// ToList copies the nodes, so later changes to the passed sequence do not reach this node.
        /// Null turns the node into a leaf.
        /// </summary>
        public void SetChildNodes(IEnumerable<IVirtualTreeListData> nodes)
        {
            if (nodes == null)
            {
                childNodes = null;
            }
            else
            {
                childNodes = nodes.ToList();
            }
        }

        /// <summary>
        /// Adding creates the list on demand and does not check for duplicates. Removing takes out
        /// only the first occurrence and does nothing when there are no children.
        /// </summary>
        public void UpdateChildNode(IVirtualTreeListData child, bool bAdd)
        {
            if (child == null)
                return;
            if (bAdd)
            {
                if (childNodes == null)
                {
                    childNodes = new List<IVirtualTreeListData>() { child };
                }
                else
                    childNodes.Add(child);
            }
            else
            {
                if (childNodes != null)
                    childNodes.Remove(child);
            }
        }

        public void AddNode(IVirtualTreeListData node)
        {
            if (node == null)
                return;
            if (childNodes == null)
                childNodes = new List<IVirtualTreeListData>();
            childNodes.Add(node);
        }

        public void RemoveNode(IVirtualTreeListData node)
        {
            if (node == null || childNodes == null)
                return;
            childNodes.Remove(node);
        }

        /// <summary>
        /// Requires a non-empty list, a beforeNode that is already a child, and a beforeNode that
        /// is not itself being moved. Each node is first removed from its current place, and the
        /// index is read after those removals. Example: with children [A, B, C], moving [C] before
        /// B gives [A, B], then inserts at index 1, giving [A, C, B]. Nodes that were not children
        /// are simply inserted.
        /// </summary>
        public bool InsertNodesBefore(List<IVirtualTreeListData> nodes, IVirtualTreeListData beforeNode)
        {
            if (nodes == null || nodes.Count <= 0 || beforeNode == null || childNodes == null || ! childNodes.Contains(beforeNode) || nodes.Contains(beforeNode))
                return false;
            foreach (var node in nodes)
            {
                childNodes.Remove(node);
            }
            childNodes.InsertRange(childNodes.IndexOf(beforeNode), nodes);
            return true;
        }

        /// <summary>
        /// Empties the list but keeps it non-null, unlike SetChildNodes(null).
        /// </summary>
        public void Clear()
        {
            if(childNodes != null)
                childNodes.Clear();
        }

        #region IVirtualTreeListData Members
        // code specific to virtual data binding

        /// <summary>
        /// Retrieves a cell value for a specified node
        /// </summary>
        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // Every column of the node shows the same NodeText.
            info.CellData = this.NodeText;
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            if (NodeType == ConfigTreeNodeTypes.ServiceRoot)
            {
                // Only ServiceRoot filters by ShowNode. The cast requires every child of a
                // ServiceRoot to be a ServerConfigTreeNode.
                info.Children = childNodes.Where(child => ((ServerConfigTreeNode) child).ShowNode).ToList();
            }
            else
            {
                // Other nodes hand over all children regardless of ShowNode, or null for a leaf.
                info.Children = childNodes;
            }
        }
        /// <summary>
        /// Sets a cell value for a specified node
        /// </summary>
        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true; // cell editing is not allowed
        }
        #endregion

        #region public functions for App use
        /// <summary>
        /// Created on first read and the same on every later read of this node.
        /// </summary>
        public Guid NodeId
        {
            get
            {
                if (nodeId == System.Guid.Empty)
                    nodeId = System.Guid.NewGuid();
                return nodeId;
            }
        }

        /// <summary>
        /// Root types get the bold font; all others get the regular child font.
        /// </summary>
        public Font GetNodeFont()
        {
            if (IsRootNode)
                return defaultFontBold;
            else
                return defaultFontChild;
        }

        /// <summary>
        /// For most types with a view model, the built-in index is only a default that the view
        /// model overrides with any non-negative index. ServiceStatus, ServiceLicense and
        /// ServiceCamInfo always return their fixed index. User-management types and unknown types
        /// return -1.
        /// </summary>
        public int GetImageIndex()
        {
            switch (NodeType)
            {
                case ConfigTreeNodeTypes.ServiceRoot:
                    {
                        int nImageIndex = 19;
                        if (vm != null)
                        {
                            int baseImage = vm.GetBaseTreeNodeImage(NodeType);
                            if (baseImage > -1)
                                nImageIndex = baseImage;
                        }
                        return nImageIndex;
                    }
                case ConfigTreeNodeTypes.CameraConfigRoot:
                case ConfigTreeNodeTypes.SACRoot:
                case ConfigTreeNodeTypes.GeneralServerSettings:
                case ConfigTreeNodeTypes.GeneralCameraSettings:
                    {
                        int nImageIndex = 23;
                        if (vm != null)
                        {
                            int baseImage = vm.GetBaseTreeNodeImage(NodeType);
                            if (baseImage > -1)
                                nImageIndex = baseImage;
                        }
                        return nImageIndex;
                    }
                case ConfigTreeNodeTypes.ServiceStatus: return 24;
                case ConfigTreeNodeTypes.ServiceLicense: return 25;
                case ConfigTreeNodeTypes.ServiceCamInfo: return 22;
                case ConfigTreeNodeTypes.PDAConfig:
                    {
                        int nImageIndex = 29;
                        if (vm != null)
                        {
                            var baseImage = vm.GetBaseTreeNodeImage(NodeType);
                            if (baseImage > -1)
                                nImageIndex = baseImage;
                        }
                        return nImageIndex;
                    }
                case ConfigTreeNodeTypes.SNMPServer:
                    {
                        int nImageIndex = 36;
                        if (vm != null)
                        {
                            var baseImage = vm.GetBaseTreeNodeImage(NodeType);
                            if (baseImage > -1)
                                nImageIndex = baseImage;
                        }
                        return nImageIndex;
                    }
                case ConfigTreeNodeTypes.RtspServerConfig:
                    {
                        int nImageIndex = 43;
                        if (vm != null)
                        {
                            var baseImage = vm.GetBaseTreeNodeImage(NodeType);
                            if (baseImage > -1)
                                nImageIndex = baseImage;
                        }
                        return nImageIndex;
                    }
                case ConfigTreeNodeTypes.SACLivePriorities:
                    {
                        int nImageIndex = 38;
                        if (vm != null)
                        {
                            var baseImage = vm.GetBaseTreeNodeImage(NodeType);
                            if (baseImage > -1)
                                nImageIndex = baseImage;
                        }
                        return nImageIndex;
                    }
                case ConfigTreeNodeTypes.TimeSync:
                    {
                        int nImageIndex = 40;
                        if (vm != null)
                        {
                            var baseImage = vm.GetBaseTreeNodeImage(NodeType);
                            if (baseImage > -1)
                                nImageIndex = baseImage;
                        }
                        return nImageIndex;
                    }
                case ConfigTreeNodeTypes.UserMgmtDomainUsers:
                case ConfigTreeNodeTypes.UserMgmtDomainUserGroups:
                case ConfigTreeNodeTypes.UserMgmtLocalUsers:
                case ConfigTreeNodeTypes.UserMgmtLocalUserGroups:
                default: return -1;
            }
        }

        /// <summary>
        /// Only ServiceRoot and CameraConfigRoot can report loading. ServiceRoot does so while
        /// services load, while initializing or while restarting. Every other case, including a
        /// missing view model, returns false.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                switch (NodeType)
                {
                    case ConfigTreeNodeTypes.ServiceRoot:
                        if (vm != null)
                            return vm.IsLoadingServices || vm.IsInitializing || vm.IsRestarting;
                        break;
                    case ConfigTreeNodeTypes.CameraConfigRoot:
                        if (vm != null)
                            return vm.IsLoadingConfig;
                        break;
                }
                return false;
            }
        }

        public void OnClicked()
        {
            // Does nothing when no handler was given. Otherwise this node is passed as the sender.
            if (onClickHandler != null)
                onClickHandler(this, EventArgs.Empty);
        }
        #endregion

        public Color GetForeGround()
        {
            return Color.Black;
        }

        public string Tooltip => null;

        /// <summary>
        /// Read by VirtualTreeGetChildNodes only for children of a ServiceRoot node.
        /// </summary>
        public bool ShowNode { get; set; }

        #region IDisposable Members

        /// <summary>
        /// Children that implement IConfigTreeNode are disposed through IDisposable, so such a
        /// child must also implement IDisposable. The list is then emptied but not set to null.
        /// </summary>
        public void Dispose()
        {
            vm = null;
            onClickHandler = null;

            if(childNodes != null)
            {
                foreach (var virtualTreeListData in childNodes)
                {
                    IConfigTreeNode child = virtualTreeListData as IConfigTreeNode;
                    if(child != null)
                        ((IDisposable)child).Dispose();
                }
                childNodes.Clear();
            }
        }

        #endregion
    }
}
