using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraTreeList;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// The payload of a drag started in a tree: the dragged records, the channel id of a dragged
    /// camera, the drag image offset from the cursor and the source tree.
    /// </summary>
    public class DraggedTreeNode : IDisposable
    {
        List<IDraggableObject> draggedObjects;

        public DraggedTreeNode(List<IDraggableObject> draggedObjects, Point imageOffset, TreeList sourceTree)
        {
            this.draggedObjects = draggedObjects ?? new List<IDraggableObject>();
            this.ImageOffset = imageOffset;
            this.SourceTree = sourceTree;
        }

        public DraggedTreeNode(string channelId, List<IDraggableObject> draggedObjects, Point imageOffset, TreeList sourceTree)
            : this(draggedObjects, imageOffset, sourceTree)
        {
            this.ChannelId = channelId;
        }

        public string ChannelId { get; private set; }
        public Point ImageOffset { get; private set; }
        public TreeList SourceTree { get; private set; }

        public IList<IDraggableObject> DraggedObjects
        {
            get { return draggedObjects; }
        }

        /// <summary>
        /// The dragged records of type T. False when there is none, or, with allOfType, when not
        /// every dragged record is a T.
        /// </summary>
        public bool GetStatesOfType<T>(bool allOfType, out List<T> states)
        {
            states = null;
            if (draggedObjects == null)
                return false;
            List<T> found = draggedObjects.OfType<T>().ToList();
            if (found.Count == 0 || (allOfType && found.Count != draggedObjects.Count))
                return false;
            states = found;
            return true;
        }

        public void Dispose()
        {
            draggedObjects = null;
            SourceTree = null;
        }
    }
}
