/*
 * Supplies a two-level tree of camera types to a DevExpress TreeList in virtual mode. The root
 * object yields one node per camera category, sorted by enum value, and each category node yields
 * the camera types added to it. AddType groups types by their Category and creates a category node
 * the first time that category appears. Every node refuses edits by cancelling
 * VirtualTreeSetCellValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.XtraTreeList;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Properties;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class CameraTypesTree : TreeList.IVirtualTreeListData
    {
        private class CameraCategoryTreeNode : EnumInfo<CameraCategory>, TreeList.IVirtualTreeListData, IComparable<CameraCategoryTreeNode>
        {
            public List<CamConfigType> CamTypes;

            public CameraCategoryTreeNode(CameraCategory value) : base(value)
            {
                CamTypes = new List<CamConfigType>();
                // Analog, Network, Virtual and GigE get their own resource captions; any other
                // category is shown as Miscellaneous.
                switch (value)
                {
                    case CameraCategory.Analog:
                        caption = Resources.CameraCategory_Analog;
                        break;
                    case CameraCategory.Network:
                        caption = Resources.CameraCategory_Network;
                        break;
                    case CameraCategory.Virtual:
                        caption = Resources.CameraCategory_Virtual;
                        break;
                    case CameraCategory.GigE:
                        caption = Resources.CameraCategory_GigE;
                        break;
                    default:
                        caption = Resources.CameraCategory_Miscellaneous;
                        break;
                }
            }

            public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
            {
                info.CellData = caption;
            }

            public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
            {
                info.Children = CamTypes;
            }

            public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
            {
                info.Cancel = true;
            }

            /// <summary>
            /// Orders categories by their underlying enum value. A null other returns -1, so this
            /// node sorts before it.
            /// </summary>
            public int CompareTo(CameraCategoryTreeNode other)
            {
                if (other == null)
                    return -1;
                return (int)Value - (int)other.Value;
            }

            /// <summary>
            /// Anything that is not a CameraCategoryTreeNode is compared as null.
            /// </summary>
            public int CompareTo(object other)
            {
                return CompareTo(other as CameraCategoryTreeNode);
            }
        }

        private Dictionary<CameraCategory, CameraCategoryTreeNode> categories;

        public CameraTypesTree()
        {
            categories = new Dictionary<CameraCategory, CameraCategoryTreeNode>();
        }

        public void AddType(CamConfigType type)
        {
            // A null type is silently ignored.
            if (type == null)
                return;

            CameraCategoryTreeNode foundCategory = null;
            if (!categories.TryGetValue(type.Category, out foundCategory))
            {
                foundCategory = new CameraCategoryTreeNode(type.Category);
                categories.Add(type.Category, foundCategory);
            }

            // Within a category, types keep the order in which they were added.
            foundCategory.CamTypes.Add(type);
        }

        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // The root has no cell of its own; only its children are shown.
            info.CellData = null;
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            // Builds a fresh list on each call, sorted with CompareTo above, because the
            // dictionary's enumeration order is not defined.
            var Categories = categories.Values.ToList();
            Categories.Sort();
            info.Children = Categories;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true;
        }
    }
}
