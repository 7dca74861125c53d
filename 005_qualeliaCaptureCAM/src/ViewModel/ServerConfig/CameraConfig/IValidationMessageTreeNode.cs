/*
 * Keeps validation messages as a tree for a DevExpress virtual TreeList. ValidationMessageTreeData
 * is the top row and shows the host name. Each ValidationMessageTreeNode is one message line below
 * it. AddValidationMessages takes a batch under treeLock and hangs each message under the most
 * recently added node that matches it by subtree ids and a lower level; a message with no match
 * becomes a new top-level node. ApplyMessagesAdded is then raised so the view can refresh. A
 * VM_PROGRESS message subscribes its node to ProgressThread, and each tick is reported through
 * NodeProgressChanged on the owning data object until OnNodeValidationFinished finds that node by
 * token and stops it.
 */
using DevExpress.XtraTreeList;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    /// <summary>
    /// The top of the message tree and also its visible top row, which shows the host name in bold
    /// black text with no image.
    /// </summary>
    public class ValidationMessageTreeData : IConfigTreeNode, IDisposable, TreeList.IVirtualTreeListData
    {
        /// <summary>
        /// Raised after nodes are added or the tree is cleared. For a batch add, it is raised once
        /// after treeLock is released.
        /// </summary>
        public event EventHandler ApplyMessagesAdded;

        /// <summary>
        /// The sender is this data object and the argument is the node whose image index just
        /// changed.
        /// </summary>
        public event EventHandler<IConfigTreeNode> NodeProgressChanged;

        /// <summary>
        /// Root lines use bold, warnings and errors use italic, and error or warning roots use bold
        /// italic.
        /// </summary>
        public static Font NormalFont = new System.Drawing.Font("Tahoma", 8.25F);
        public static Font ErrorFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic);
        public static Font RootFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
        public static Font ErrorRootFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);

        public static Color NormalForeground = Color.Black;
        public static Color ErrorForeground = Color.Red;
        public static Color WarningForeground = Color.Orange;

        private String hostName = String.Empty;
        /// <summary>
        /// Top-level nodes only. This live list is what the tree list receives as the root's
        /// children.
        /// </summary>
        private List<ValidationMessageTreeNode> _children = new List<ValidationMessageTreeNode>();
        /// <summary>
        /// Every node created from a ValidationMessage, roots and children alike, in the order
        /// added. Nodes made from plain strings by AddRoot or AddChild are not in it, so they can
        /// never be picked as a message's parent or found by token.
        /// </summary>
        private List<ValidationMessageTreeNode> _fullList = new List<ValidationMessageTreeNode>();
        /// <summary>
        /// Guards _children and _fullList during Clear, batch adds and the token lookup.
        /// </summary>
        private Object treeLock = new Object();
        private List<ValidationMessage> noParentBuffer = new List<ValidationMessage>();

        public ValidationMessageTreeData(String host)
        {
            hostName = host;
        }

        /// <summary>
        /// Clears the Message Tree
        /// </summary>
        public void Clear()
        {
            // If the lock cannot be taken, the method returns with nothing cleared and no event
            // raised.
            using (Locker lck = Locker.AcquireLock(treeLock))
            {
                if (!lck.LockAcquired)
                    return;
                for (Int32 i = 0; i < _children.Count; i++)
                {
                    // Disposing a top-level node also disposes its whole subtree and stops any
                    // running progress monitor in it.
                    _children[i].Dispose();
                }

                _children.Clear();
                _fullList.Clear();
                noParentBuffer.Clear();
            }

            // Raised outside the lock. A handler exception is logged and swallowed here, whereas
            // RaiseApplyMessagesAdded lets it propagate.
            try
            {
                EventHandler handler = this.ApplyMessagesAdded;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ValidationMessageTreeData Clear");
            }
        }

        /// <summary>
        /// Adds a root node to the tree
        /// </summary>
        /// <param name="message">The message</param>
        public ValidationMessageTreeNode AddRoot(String message, Boolean isError)
        {
            // Built from plain text: bold root font, red text when isError, and no entry in
            // _fullList.
            ValidationMessageTreeNode vmTree = new ValidationMessageTreeNode(message, isError, this);
            _children.Add(vmTree);
            RaiseApplyMessagesAdded();
            return vmTree;
        }

        public void AddValidationMessages(ValidationMessage[] messages)
        {
            // A null array is ignored and raises no event. An empty array still raises one event.
            if (messages == null)
                return;
            using (Locker lck = Locker.AcquireLock(treeLock))
            {
                if (!lck.LockAcquired)
                    return;
                // Messages are handled in array order, so a parent is found only if it arrived
                // earlier in this batch or in an earlier batch.
                for (int i = 0; i < messages.Length; i++)
                {
                    AddValidationMessage(messages[i]);
                }
            }
            RaiseApplyMessagesAdded();
        }

        /// <summary>
        /// Runs with treeLock already held by AddValidationMessages.
        /// </summary>
        private void AddValidationMessage(ValidationMessage vMessage)
        {
            if (vMessage == null)
                return;
            //we need to find out if the parent already has been added. I assume this works on a Last-In-First-Out base.
            int i = _fullList.Count - 1;
            ValidationMessageTreeNode parent = null;

            for (; i >= 0 && parent == null; i--)
            {
                if (_fullList[i].IsParent(vMessage))
                {
                    parent = _fullList[i];
                    break;
                }
            }
            ValidationMessageTreeNode current = null;
            if (parent == null)
            {
                // No match, so the message becomes a new top-level node with isRoot true, which
                // gives it the root font.
                current = new ValidationMessageTreeNode(vMessage, true, this);
                _children.Add(current);
                _fullList.Add(current);
                return;
            }
            // A matched message becomes a non-root child of the matched node and is also recorded
            // in _fullList, so it can in turn be a parent.
            current = parent.AddChild(vMessage);
            _fullList.Add(current);
        }

        public void RaiseApplyMessagesAdded()
        {
            EventHandler handler = ApplyMessagesAdded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by nodes on each progress tick and when their progress stops.
        /// </summary>
        public void RaiseNodeProgressChanged(IConfigTreeNode treenodeData)
        {
            EventHandler<IConfigTreeNode> handler = NodeProgressChanged;
            if (handler != null)
                handler(this, treenodeData);
        }

        /// <summary>
        /// Adds a child node to the parent
        /// </summary>
        /// <param name="parent">The validationMessage on which the node needs to be attached</param>
        /// <param name="message">The message</param>
        /// <param name="isError">Is it an error</param>
        public ValidationMessageTreeNode AddChild(ValidationMessageTreeNode parent, String message, Boolean isError)
        {
            // A null parent or a null or empty message returns null and raises no event.
            if (parent == null || String.IsNullOrEmpty(message))
                return null;
            ValidationMessageTreeNode child = parent.AddChild(message, isError);
            RaiseApplyMessagesAdded();
            return child;
        }

        /// <summary>
        /// Method to stop the visual feedback of the progress when ConfigurationComponent has finished Applying the configuration to a device
        /// </summary>
        public void OnNodeValidationFinished(string token, bool isError)
        {
            // Nodes without a token are skipped. If no node has the token, nothing changes. If the
            // lock cannot be taken, the call returns at once.
            using (Locker lck = Locker.AcquireLock(treeLock))
            {
                if (!lck.LockAcquired)
                    return;
                // All message nodes, roots and children alike, are searched. The first node with
                // that token is stopped and the rest are left alone.
                if (_fullList != null)
                {
                    for (Int32 i = 0; i < _fullList.Count; i++)
                    {
                        String nodeToken = _fullList[i].NodeToken;
                        if (!String.IsNullOrEmpty(nodeToken))
                        {
                            if (nodeToken == token)
                            {
                                // The stop sets the node's final image index and raises
                                // NodeProgressChanged while treeLock is still held.
                                _fullList[i].StopProgressMonitor(isError);
                                return;
                            }
                        }
                    }
                }
            }
        }

        #region IConfigTreeNode

        private Guid nodeId = Guid.Empty;

        /// <summary>
        /// Created on first read and kept for the object's lifetime, so the tree sees a stable id.
        /// </summary>
        public Guid NodeId
        {
            get
            {
                if (nodeId == Guid.Empty)
                {
                    nodeId = Guid.NewGuid();
                }
                return nodeId;
            }
        }

        public Font GetNodeFont()
        {
            return RootFont;
        }

        public Color GetForeGround()
        {
            return NormalForeground;
        }

        public Int32 GetImageIndex()
        {
            return -1;
        }

        public void OnClicked()
        {
            ;
        }

        public string Tooltip
        {
            get { return null; }
        }

        public Boolean IsLoading
        {
            get { return false; }
        }

        public void Dispose()
        {
            // Disposing empties the tree and, through Clear, raises ApplyMessagesAdded one more
            // time.
            this.Clear();
        }

        #endregion IConfigTreeNode

        #region VirtualTreeImplementation

        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            info.CellData = hostName;
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = _children;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            // Cell edits are always refused, so the tree is read-only.
            info.Cancel = true;
        }

        public Boolean ShowNode
        {
            get { return true; }
        }

        #endregion VirtualTreeImplementation
    }

    /// <summary>
    /// One message line. It is built either from a ValidationMessage, which supplies type, subtree
    /// ids and possibly a progress token, or from plain text with an error flag.
    /// </summary>
    public class ValidationMessageTreeNode : IConfigTreeNode, IDisposable, TreeList.IVirtualTreeListData, IComparable<ValidationMessageTreeNode>, IProgress
    {
        private Color foreGround = Color.Empty;
        private String nodeText = String.Empty;
        private List<ValidationMessageTreeNode> _children = new List<ValidationMessageTreeNode>();
        private Font nodeFont;
        public ValidationMessage Message { get { return vMessage; } }
        private ValidationMessage vMessage;

        public String NodeToken { get; private set; }
        /// <summary>
        /// 1 while subscribed to ProgressThread, 0 otherwise. It is swapped with Interlocked so a
        /// node subscribes only once.
        /// </summary>
        private int iIsApplying = 0;
        /// <summary>
        /// The image shown for the node: -1 until a progress tick arrives, then the tick index,
        /// then 9 or 8 once stopped.
        /// </summary>
        private int iApplyingIndex = -1;

        private ValidationMessageTreeData datacontext;
        public ValidationMessageTreeNode(String message, Boolean isError, ValidationMessageTreeData data)
        {
            // A data object is required because every progress change is raised through it.
            if (data == null)
                throw new Exception("Unreferenced ValidationMessageTreeData object passed.");
            datacontext = data;
            // RootFont is the default. The ValidationMessage constructor and the plain-text
            // AddChild both replace it.
            nodeFont = ValidationMessageTreeData.RootFont;
            foreGround = isError ? ValidationMessageTreeData.ErrorForeground : ValidationMessageTreeData.NormalForeground;
            nodeText = message;
        }

        /// <summary>
        /// Text comes from the message, and the color starts red for VM_ERROR. SetMessageProperties
        /// then sets font and color again by message type.
        /// </summary>
        public ValidationMessageTreeNode(ValidationMessage message, Boolean isRoot, ValidationMessageTreeData data)
            : this(message.Message, (ValidationMessageType)message.MessageType == ValidationMessageType.VM_ERROR, data)
        {
            vMessage = message;
            SetMessageProperties(message, isRoot);
        }

        public Boolean IsParent(ValidationMessage message)
        {
            if (vMessage == null || message == null)
                return false;
            // A node can parent a message only when both share ParentSubTreeId and SubTreeId and
            // the node's level is strictly lower.
            return vMessage.ParentSubTreeId == message.ParentSubTreeId && vMessage.SubTreeId == message.SubTreeId && vMessage.Level < message.Level;
        }

        public ValidationMessageTreeNode AddChild(ValidationMessage message)
        {
            ValidationMessageTreeNode newChild = new ValidationMessageTreeNode(message, false, datacontext);
            _children.Add(newChild);
            return newChild;
        }

        private void SetMessageProperties(ValidationMessage message, Boolean isRoot)
        {
            ValidationMessageType msTyp = (ValidationMessageType)message.MessageType;
            Font formatting = isRoot ? ValidationMessageTreeData.RootFont : ValidationMessageTreeData.NormalFont;
            Color color = ValidationMessageTreeData.NormalForeground;
            Enum.TryParse<ValidationMessageType>(message.MessageType.ToString(), out msTyp);

            // Warnings and errors share the italic fonts and differ only in color, orange versus
            // red. Any other type stays black in the normal or root font.
            if(msTyp == ValidationMessageType.VM_WARNING)
            {
                formatting = isRoot ? ValidationMessageTreeData.ErrorRootFont : ValidationMessageTreeData.ErrorFont;
                color = ValidationMessageTreeData.WarningForeground;
            }

            else if(msTyp == ValidationMessageType.VM_ERROR)
            {
                formatting = isRoot ? ValidationMessageTreeData.ErrorRootFont : ValidationMessageTreeData.ErrorFont;
                color = ValidationMessageTreeData.ErrorForeground;
            }

            this.nodeFont = formatting;
            this.foreGround = color;
            // Only progress messages get a token and a monitor, so only they can be stopped by
            // OnNodeValidationFinished.
            if (msTyp == ValidationMessageType.VM_PROGRESS)
            {
                this.NodeToken = message.Token;
                this.StartProgressMonitor();
            }
        }

        public ValidationMessageTreeNode AddChild(String message, Boolean isError)
        {
            ValidationMessageTreeNode newChild = new ValidationMessageTreeNode(message, isError, datacontext);
            // Plain-text children use italic for errors and the normal font otherwise, replacing
            // the constructor's RootFont.
            newChild.nodeFont = isError ? ValidationMessageTreeData.ErrorFont : ValidationMessageTreeData.NormalFont;
            _children.Add(newChild);
            return newChild;
        }

        #region IConfigTreeNode

        private Guid nodeId = Guid.Empty;

        public Guid NodeId
        {
            get
            {
                if (nodeId == Guid.Empty)
                {
                    nodeId = Guid.NewGuid();
                }
                return nodeId;
            }
        }

        public Font GetNodeFont()
        {
            return nodeFont ?? ValidationMessageTreeData.RootFont;
        }

        public Color GetForeGround()
        {
            if (!foreGround.IsEmpty)
                return foreGround;
            return ValidationMessageTreeData.NormalForeground;
        }

        public Int32 GetImageIndex()
        {
            return this.iApplyingIndex;
        }

        public string Tooltip
        {
            get { return null; }
        }

        public void OnClicked()
        {
            ;
        }

        public void Dispose()
        {
            // Stopping with error true sets image index 9 and raises NodeProgressChanged even if
            // no progress was running. Children are then disposed recursively.
            StopProgressMonitor(true);
            foreach (ValidationMessageTreeNode vmt in _children)
            {
                vmt.Dispose();
            }
            _children.Clear();
        }

        public Boolean IsLoading
        {
            get { return false; }
        }

        #endregion IConfigTreeNode

        #region VirtualTreeImplementation

        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            info.CellData = nodeText;
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = _children;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true;
        }

        public Boolean ShowNode
        {
            get { return true; }
        }

        #endregion VirtualTreeImplementation

        #region IComparable<ValidationMessageTreeNode>

        public Int32 CompareTo(ValidationMessageTreeNode other)
        {
            // Nodes with a message sort before nodes without one. Nodes that both have a message
            // are ordered by SubTreeId.
            if (other == null || other.vMessage == null)
                return -1;
            if (this.vMessage == null)
                return 1;
            return this.vMessage.SubTreeId.CompareTo(other.vMessage.SubTreeId);
        }

        #endregion IComparable<ValidationMessageTreeNode>

        #region IProgress

        void IProgress.ProgressChanged(int currIndex)
        {
            // Ticks are applied only while the monitor is active, and each tick raises
            // NodeProgressChanged through the owning data object.
            if (iIsApplying == 1)
            {
                iApplyingIndex = currIndex;
                datacontext.RaiseNodeProgressChanged(this);
            }
        }

        public int ImageIndexOffset
        {
            get { return 0; }
        }

        #endregion IProgress

        #region Progress Methods

        private void StartProgressMonitor()
        {
            // Exchange returns the old value, so only the call that switches 0 to 1 subscribes.
            // Repeated starts add no second subscription.
            if (Interlocked.Exchange(ref iIsApplying, 1) == 0)
            {
                ProgressThread.GetInstance().Subscribe(this);
            }
        }

        public void StopProgressMonitor(Boolean error)
        {
            // Always unsubscribes and sets the final index, 9 on error and 8 otherwise, whether or
            // not the monitor was running.
            Interlocked.Exchange(ref iIsApplying, 0);
            ProgressThread.GetInstance().UnSubscribe(this);
            iApplyingIndex = error ? 9 : 8;
            datacontext.RaiseNodeProgressChanged(this);
        }

        #endregion Progress Methods
    }
}
