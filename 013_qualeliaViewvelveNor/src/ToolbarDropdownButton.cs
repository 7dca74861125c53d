using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using qualelia.CaptureCAM;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Represents a single dropdown button on CamView's toolbar
    /// </summary>
    internal class ToolbarDropdownButton : IDynamicDropDownCommander, IDisposable
    {
        #region Private Members

        #region Dropdown fonts
                
        /// <summary>
        /// These fonts are shared by every dropdown and are never disposed, so an instance must not
        /// dispose them.
        /// </summary>
        internal static Font DropdownFontNormal = new Font("Tahoma", 8.25f);
        internal static Font DropdownFontSelected = new Font("Tahoma", 8.25f, FontStyle.Bold | FontStyle.Italic);

        #endregion

        /// <summary>
        /// This dropdown's parent button on the Toolbar
        /// </summary>
        private ToolStripDropDownButton parent;

        /// <summary>
        /// Two images for the respective states(selected or not selected) for an item in the dropdown.
        /// </summary>
        private Image imgSelected;
        private Image imgUnselected;

        /// <summary>
        /// Map of controls for the items in the dropdown indexed by the Tag of their respective DynamicDropDownItem objects
        /// </summary>
        private Dictionary<object, ToolStripMenuItem> toolstripItems = new Dictionary<object, ToolStripMenuItem>();

        /// <summary>
        /// Map of all the supplied DynamicDropDownItems indexed by their Tag for faster lookup
        /// </summary>
        private Dictionary<object, DynamicDropDownItem> dataItems = new Dictionary<object, DynamicDropDownItem>();

        #endregion

        /// <summary>
        /// Gets all DynamicDropDownItems stored in back-store for this dropdown
        /// </summary>
        public List<DynamicDropDownItem> AllItems
        {
            get
            {
                return dataItems.Values.ToList();
            }
        }

        /// <summary>
        /// Initialize the Dynamic toolstrip dropdown button's instance
        /// </summary>
        /// <param name="dropdownButton">The parent button control</param>
        /// <param name="selectedItemImage">Image to use for any selected item</param>
        /// <param name="unselectedItemImage">Image to use for any unselected item</param>
        public ToolbarDropdownButton(ToolStripDropDownButton dropdownButton, Image selectedItemImage, Image unselectedItemImage)
        {
            parent = dropdownButton;
            imgSelected = selectedItemImage;
            imgUnselected = unselectedItemImage;
        }

        /// <summary>
        /// Applies the list of supplied items to the dropdown; every null item, item without Tag or item with an
        /// already present Tag is rendered as a separator.
        /// </summary>
        /// <param name="items">An array of DynamicDropDownItem items</param>
        public void ApplyItems(DynamicDropDownItem[] items)
        {
            // Every apply starts from an empty dropdown: old controls are disposed and both maps
            // are emptied, so items are never merged with an earlier set.
            Clear();

            if ((items != null) && (items.Length > 0))
            {
                // The control array keeps the positions of the input, so the separators stand
                // exactly where the rejected entries were.
                ToolStripItem[] controlItems = new ToolStripItem[items.Length];

                for (int i = 0; i < items.Length; i++)
                {
                    var item = items[i];

                    // Because Exists checks dataItems as it fills, the first item with a given Tag
                    // wins and every later duplicate becomes a separator.
                    if ((item != null) && (item.Tag != null) && (!Exists(item.Tag)))
                    {
                        var _btn = new ToolStripMenuItem();

                        _btn.Tag = item.Tag;
                        _btn.Text = item.Caption;
                        _btn.Click += OnItemClicked;

                        controlItems[i] = _btn;

                        //add to the graphics list
                        toolstripItems.Add(item.Tag, _btn);

                        //store in data list
                        dataItems.Add(item.Tag, item);
                    }

                    else
                    {
                        //Separator
                        controlItems[i] = new ToolStripSeparator();
                    }
                }

                //Attach to the parent control
                parent.DropDownItems.AddRange(controlItems);

                //Commit visual changes
                RefreshVisuals();
            }
        }

        /// <summary>
        /// Checks if an object with the give reference is already present
        /// </summary>
        /// <param name="tag">The Tag reference to check</param>
        /// <returns>true if exists false otherwise</returns>
        public bool Exists(object tag)
        {
            DynamicDropDownItem _t = null;
            return Exists(tag, out _t);
        }

        /// <summary>
        /// Checks if an item with the give reference is already present and returns its reference
        /// </summary>
        /// <param name="tag">ref item's Tag</param>
        /// <param name="item">ref item's instance</param>
        /// <returns>true item with ref tag exists, false otherwise</returns>
        public bool Exists(object tag, out DynamicDropDownItem item)
        {
            if (tag == null)
            {
                item = null;
                return false;
            }

            return dataItems.TryGetValue(tag, out item);
        }

        /// <summary>
        /// refresh's the item's captions visually from its back-stoe data items
        /// </summary>
        public void RefreshVisuals()
        {
            // This relies on both maps always holding the same keys; a key found only in
            // toolstripItems would throw here.
            foreach (var kv in toolstripItems)
            {
                var item = dataItems[kv.Key];
                var btn = kv.Value;

                //Update caption if changed
                if (item.Caption != btn.Text)
                {
                    btn.Text = item.Caption;
                }

                //then render the font and image selected or not selected
                if (item.MarkAsSelected)
                {
                    btn.Font = DropdownFontSelected;
                    btn.Image = imgSelected;
                    // An item that is already selected is always enabled, even when CanBeSelected
                    // is false.
                    btn.Enabled = true;
                }
                else
                {
                    btn.Font = DropdownFontNormal;
                    btn.Image = imgUnselected;
                    btn.Enabled = item.CanBeSelected;
                }
            }
        }

        /// <summary>
        /// Removes the given item by reference completely from dropdown
        /// </summary>
        /// <param name="tag">Tag reference for an item</param>
        public void RemoveItem(object tag)
        {
            if ((tag != null) && (Exists(tag)))
            {
                var btn = toolstripItems[tag];

                //Remove from parent
                parent.DropDownItems.Remove(btn);

                //dispose reference
                DisposeItem(btn);

                toolstripItems.Remove(tag);
                dataItems.Remove(tag);
            }
        }

        /// <summary>
        /// Updates this item's data object with new copy of the item
        /// </summary>
        /// <param name="tag">Tag of item to update</param>
        /// <param name="refItem">new item to update with</param>
        public bool UpdateItem(object tag, DynamicDropDownItem refItem)
        {
            if ((tag == null) || (refItem == null))
            {
                return false;
            }

            //Fetch the existing item
            DynamicDropDownItem _it = null;

            //get the existing instance
            if (!dataItems.TryGetValue(tag, out _it))
            {
                return false;
            }

            //Copy the item fully and commit all the changes to the base items

            if (!_it.Equals(refItem))
            {
                _it.Update(refItem);
            
                return true;
            }

            return false;
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            Clear();
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// disposes a single reference control completely
        /// </summary>
        /// <param name="btn">item to dispose</param>
        private void DisposeItem(ToolStripMenuItem btn)
        {
            if (btn != null)
            {
                btn.Click -= OnItemClicked;
                btn.Dispose();
            }
        }

        /// <summary>
        /// clears all the items in this dropdown
        /// </summary>
        private void Clear()
        {
            // The controls are removed from the parent before they are disposed, so the dropdown
            // never holds a disposed item.
            parent.DropDownItems.Clear();

            foreach (var btn in toolstripItems)
            {
                DisposeItem(btn.Value);
            }

            toolstripItems.Clear();
            dataItems.Clear();
        }

        /// <summary>
        /// Raises a click event for each item
        /// </summary>
        /// <param name="sender">item clicked</param>
        /// <param name="e">ignored</param>
        private void OnItemClicked(object sender, EventArgs e)
        {
            // Only items created by ApplyItems carry this handler, so sender is always a
            // ToolStripMenuItem.
            var dropdownItem = ((ToolStripMenuItem)sender);
            var id = dropdownItem.Tag;

            if (id != null)
            {
                DynamicDropDownItem item = null;

                if (Exists(id, out item))
                {
                    item.RaiseItemClick();
                }
            }
        }
        #endregion
    }
}
