using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.SNMPTree
{
    /// <summary>
    /// Class basically representing a node in a SNMP tree for passive visualization
    /// </summary>
    class SNMPTreeNode : ISNMPTreeNode, IDisposable, TreeList.IVirtualTreeListData
    {
        public string Name { get; }
        public string RelOid { get; }
        public string Oid { get; set; }
        public SNMPTreeNodeTypes Type { get; }
        public List<TreeList.IVirtualTreeListData> Children { get; }
        
        //test to avoid new guid for every request of NodeId
        private Guid nodeId = Guid.Empty;

        public SNMPTreeNode(string relOid, string name, SNMPTreeNodeTypes type)
        {
            RelOid = relOid;
            Name = name;
            Type = type;
            // Type is a flag set, so every container type (a folder, or a table of columns) gets a child list.
            // Other nodes have null Children and show no children.
            if ((type & (SNMPTreeNodeTypes.Folder | SNMPTreeNodeTypes.Table)) != 0)
                Children = new List<TreeList.IVirtualTreeListData>();
        }
        
        public Guid NodeId
        {
            get
            {
                //do not initialize new GUID before we actually are asked for it
                if (nodeId == Guid.Empty)
                    nodeId = Guid.NewGuid();

                return nodeId;
            }
        }

        #region ImageList indices

        private static readonly int ImageFolder = 0;
        private static readonly int ImageFolderOpen = 1;
        private static readonly int ImageItem = 2;
        private static readonly int ImageTable = 3;

        #endregion

        
        /// <summary>
        /// Realizes ISNMPTreeNode interface
        /// </summary>
        /// <param name="expanded">Expansion state of node</param>
        public int GetImageIndex(bool expanded)
        {
            // Matches exact values only, so a value that combines flags falls through to -1, which
            // means no image.
            switch (Type)
            {
                case SNMPTreeNodeTypes.Folder:
                    return expanded ? ImageFolderOpen : ImageFolder;
                case SNMPTreeNodeTypes.Item:
                    return ImageItem;
                case SNMPTreeNodeTypes.Table:
                    return ImageTable;
                default:
                    return -1;
            }
        }
        
        public void Dispose()
        {
            if (Children != null)
            {
                foreach (var child in Children)
                {
                    var snmpChild = child as ISNMPTreeNode;
                    // Disposes the whole subtree, depth first, before the list is cleared.
                    snmpChild?.Dispose();
                }
                Children.Clear();
            }
        }

        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // Example: RelOid "3" with Name "sys" shows as "3. sys"; with no name, only "3" is
            // shown.
            info.CellData = string.IsNullOrEmpty(Name) ? RelOid : $"{RelOid}. {Name}";
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = Children;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true;
        }

    }
}
