/*
 * Presents the live configuration's servers and cameras as a selectable channel list by wrapping a
 * read-only, single-column DevExpress TreeList bound to LiveConfig.Instance. The selected channel
 * is read from the focused node's data record, and the tree's focus and double-click events are
 * re-raised as the interface's events.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using qualelia.Client.View;

namespace qualelia.CaptureCAM.ViewModel.LiveView.Channel
{
    /// <summary>
    /// The channel tree the CamView asks its host for (CreateChannelTree): the servers of the live
    /// configuration with their cameras, as in the server overview. A camera node's channel is the
    /// camera's channel id; servers and error entries have none.
    /// </summary>
    class CamViewChannelTree : IChannelTree
    {
        private readonly TreeList tree = new TreeList();

        public CamViewChannelTree()
        {
            tree.Columns.Add(new TreeListColumn() { VisibleIndex = 0, Name = "colChannelTree" });
            tree.OptionsBehavior.Editable = false;
            tree.OptionsView.ShowColumns = false;
            tree.DataSource = LiveConfig.Instance;
            tree.FocusedNodeChanged += (s, e) =>
            {
                var handler = AfterSelectionChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            };
            tree.DoubleClick += (s, e) =>
            {
                var handler = DoubleClick;
                // Only a real camera yields an id, so double-clicking a server or error entry
                // raises nothing.
                string id = SelectedChannel;
                if (handler != null && id != null) handler(this, id);
            };
        }

        public Control Control { get { return tree; } }

        public ChannelTreeFilter Filter { get; set; }

        public bool MultiSelect { get; set; }

        public bool AllowDrag { get; set; }

        public string SelectedChannel
        {
            get
            {
                // No focused node, a non-camera record or an error camera all give null.
                var cam = tree.FocusedNode == null ? null : tree.GetDataRecordByNode(tree.FocusedNode) as CCCamera;
                return cam == null || cam.IsErrorCam ? null : cam.ChannelId;
            }
            set
            {
                // Matching ignores case and skips error cameras, so "cam1" focuses a camera whose
                // ChannelId is "CAM1".
                tree.FocusedNode = tree.FindNode(node =>
                {
                    var cam = tree.GetDataRecordByNode(node) as CCCamera;
                    return cam != null && !cam.IsErrorCam && string.Equals(cam.ChannelId, value, StringComparison.OrdinalIgnoreCase);
                });
            }
        }

        public event EventHandler AfterSelectionChanged;

        public event ChannelTreeDoubleClickHandler DoubleClick;
    }
}
