/*
 * Contract for SNMP tree nodes in a DevExpress virtual TreeList: each node has an OID, a type, an
 * id and children, and its image index depends on whether it is expanded. The node types are
 * combinable flags.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.SNMPTree
{
    interface ISNMPTreeNode : IDisposable, TreeList.IVirtualTreeListData
    {
        string Oid { get; set; }
        SNMPTreeNodeTypes Type { get; }
        Guid NodeId { get; }
        int GetImageIndex(bool expanded);
        List<TreeList.IVirtualTreeListData> Children { get; }
    }

    [Flags]
    public enum SNMPTreeNodeTypes 
    { 
        Folder = 1,
        Table = 2,
        Item = 16,
    }
}
