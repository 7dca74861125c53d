/*
 * Models one selectable camera type with its type value, display text, category and an optional
 * minimum server version given as major and minor numbers. The first constructors store the
 * minimum, and the copy constructor compares a given server version against it to set
 * CamTypeSupportedByServer. Each instance also acts as a leaf row of a DevExpress virtual TreeList
 * that shows the description and rejects edits. A shared Unknown instance stands for
 * CameraType.NONE.
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using qualelia.CaptureCAM.Utility;
using System;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [System.Reflection.Obfuscation]
    public class CamConfigType : BaseBindingObject, IComparable<CameraType>, TreeList.IVirtualTreeListData
    {
        /// <summary>
        /// Null means the type has no minimum server version; otherwise it holds exactly two
        /// numbers, major then minor.
        /// </summary>
        private int[] minServerVersion;
        public static CamConfigType Unknown { get { return _unknownType; } }

        public CameraType Type { get; private set; }

        private string _camTypeDescription = string.Empty;
        public string CamTypeDescription
        {
            get { return _camTypeDescription; }
            set
            {
                if (_camTypeDescription != value)
                {
                    _camTypeDescription = value;
                    RaisePropertyChanged("CamTypeDescription");
                }
            }
        }

        public CameraCategory Category { get; private set; }
        public bool CamTypeSupportedByServer { get; private set; }

        public CamConfigType(CameraType type, string description, CameraCategory cat) : this(type, description, cat, 0, 0) { }
        public CamConfigType(CameraType type, string description, CameraCategory cat, int major, int minor = 0)
        {
            Type = type;
            CamTypeDescription = description;
            Category = cat;
            // No server version is checked here, so every type except NONE starts out as
            // supported.
            CamTypeSupportedByServer = Type != CameraType.NONE;
            // A minimum is kept only when major is above zero, so the three-argument constructor,
            // which passes 0 and 0, leaves it null.
            if (major > 0 && minor >= 0)
            {
                minServerVersion = new int[] { major, minor };
            }
            else
            {
                minServerVersion = null;
            }
        }
        public CamConfigType(CamConfigType sourceType, int serverVersionMajor, int serverVersionMinor)
        {
            // With a null source every property keeps its default, leaving the description empty
            // and CamTypeSupportedByServer false.
            if (sourceType == null) return;
            Type = sourceType.Type;
            Category = sourceType.Category;
            CamTypeDescription = sourceType.CamTypeDescription;
            // The copy holds the same array instance as the source.
            minServerVersion = sourceType.minServerVersion;
            if (minServerVersion == null)
            {
                CamTypeSupportedByServer = true;
            }
            else if (serverVersionMajor > 0 && serverVersionMinor >= 0)
            {
                // With a minimum of 2.5, server 3.0 and server 2.5 give true, but server 2.4 gives
                // false.
                CamTypeSupportedByServer = (serverVersionMajor > minServerVersion[0] ||
                    (serverVersionMajor == minServerVersion[0] && serverVersionMinor >= minServerVersion[1]));
            }
            else
            {
                // A server version with major zero or a negative minor counts as unsupported
                // whenever a minimum exists.
                CamTypeSupportedByServer = false;
            }
        }

        /// <summary>
        /// Gives 0 for a matching type and -1 for any other, so it reports equality only and not an
        /// order.
        /// </summary>
        public int CompareTo(CameraType other)
        {
            if (Type == other)
                return 0;
            else
                return -1;
        }

        public override string ToString()
        {
            return CamTypeDescription;
        }

        /// <summary>
        /// Returns 0 when the type has no minimum server version.
        /// </summary>
        public int SupportedMajor
        {
            get
            {
                if (minServerVersion == null || minServerVersion.Length == 0)
                    return 0;
                return minServerVersion[0];
            }
        }
        public int SupportedMinor
        {
            get
            {
                if (minServerVersion == null || minServerVersion.Length <= 1)
                    return 0;
                return minServerVersion[1];
            }
        }

        /// <summary>
        /// Null children make every node a leaf.
        /// </summary>
        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = null;
        }

        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            info.CellData = CamTypeDescription;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            // Cancelling makes the description read-only from the tree.
            info.Cancel = true;
        }

        private static CamConfigType _unknownType = new CamConfigType(CameraType.NONE, Properties.Resources.CameraType_Unknown, CameraCategory.Miscellaneous);
    }

}
