/*
 * Tracks a drop-down button's entries in two dictionaries keyed by each item's Tag: one holds the
 * data items, the other the BarButtonItem that shows each of them. ApplyItems, RemoveItem and
 * Clear never edit those dictionaries themselves; they report Add or Remove to the callback set by
 * InitCallback. Entries enter and leave only through RegisterItem and UnregisterItem. UpdateItem
 * changes data in place, and RefreshVisuals then copies captions, fonts, images and enabled state
 * onto the buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using qualelia.CaptureCAM;

namespace qualelia.View.velveNor
{
    public class DevExpressRibbonDropDownButton : DevExpressRibbonItem<BarButtonItem>, IDynamicDropDownCommander, IDisposable
    {
        private Dictionary<object, BarButtonItem> visualItemCollection = new Dictionary<object, BarButtonItem>();
        private Dictionary<object, DynamicDropDownItem> itemCollection = new Dictionary<object, DynamicDropDownItem>();
        private int selectedItemImageIndex = -1;
        private int unselectedItemImageIndex = -1;

        private Action<DynamicDropDownItemAction, DynamicDropDownItem> itemActionHandler = null;

        public DevExpressRibbonDropDownButton(BarButtonItem bbi, string caption, ICamViewRibbonItem group, int selectedImageIndex, int unselectedImageIndex, int barItemId)
            : base(bbi, caption, group, barItemId)
        {
            selectedItemImageIndex = selectedImageIndex;
            unselectedItemImageIndex = unselectedImageIndex;
        }

        public void InitCallback(Action<DynamicDropDownItemAction, DynamicDropDownItem> cb)
        {
            // The handler is invoked without a null check, so it must be set before ApplyItems,
            // RemoveItem, Clear or Dispose reach a registered item.
            itemActionHandler = cb;
        }

        #region IDynamicDropDownCommander

        public void ApplyItems(DynamicDropDownItem[] items)
        {
            // Every current entry is reported as removed first. A new item is skipped if it is
            // null, lacks a Tag, or its Tag is already registered. A Tag repeated in the array is
            // therefore skipped only if the handler registered the earlier copy during its Add
            // call.
            Clear();
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    var item = items[i];
                    if (item != null && item.Tag != null && !Exists(item.Tag))
                    {
                        itemActionHandler(DynamicDropDownItemAction.Add, item);
                    }
                }
            }
        }

        public bool Exists(object tag)
        {
            DynamicDropDownItem ddItem;
            return Exists(tag, out ddItem);
        }

        public bool Exists(object tag, out DynamicDropDownItem item)
        {
            if (tag == null)
            {
                item = null;
                return false;
            }
            return itemCollection.TryGetValue(tag, out item);
        }

        public bool UpdateItem(object tag, DynamicDropDownItem refItem)
        {
            if (tag == null || refItem == null)
            {
                return false;
            }
            DynamicDropDownItem oldItem;
            if (!itemCollection.TryGetValue(tag, out oldItem))
            {
                return false;
            }

            // An equal item counts as no change and returns false. Otherwise the stored object is
            // updated in place, and its button shows the change only after RefreshVisuals.
            if (oldItem.Equals(refItem))
            {
                return false;
            }

            oldItem.Update(refItem);
            return true;
        }

        public void RemoveItem(object tag)
        {
            if (tag != null)
            {
                DynamicDropDownItem item;
                if (Exists(tag, out item))
                {
                    itemActionHandler(DynamicDropDownItemAction.Remove, item);
                }
            }
        }

        public void RefreshVisuals()
        {
            foreach (var kvp in visualItemCollection)
            {
                // This lookup finds the key because RegisterItem and UnregisterItem always add and
                // remove a Tag in both dictionaries together.
                var ddItem = itemCollection[kvp.Key];
                var bbi = kvp.Value;
                if (ddItem.Caption != bbi.Caption)
                {
                    bbi.Caption = ddItem.Caption;
                }
                SetVisualItem(bbi, ddItem.MarkAsSelected, ddItem.CanBeSelected);
            }
        }

        public List<DynamicDropDownItem> AllItems { get { return itemCollection.Values.ToList(); } }
        #endregion

        /// <summary>
        /// Registers the bbi item in combination with the DynamicItem.
        /// This allows to update the correct visual item when the DynamicItem.Tag was found.
        /// </summary>
        public void RegisterItem(DynamicDropDownItem item, BarButtonItem bbi)
        {
            if (item != null && item.Tag != null)
            {
                // Registering a Tag again replaces both its button and its item.
                visualItemCollection[item.Tag] = bbi;
                itemCollection[item.Tag] = item;
                SetVisualItem(bbi, item.MarkAsSelected, item.CanBeSelected);
            }
        }

        public void UnregisterItem(DynamicDropDownItem item)
        {
            if (item != null && item.Tag != null)
            {
                visualItemCollection.Remove(item.Tag);
                itemCollection.Remove(item.Tag);
            }
        }

        public bool GetVisualItem(DynamicDropDownItem item, out BarButtonItem bbi)
        {
            if (item == null || item.Tag == null)
            {
                bbi = null;
                return false;
            }
            return visualItemCollection.TryGetValue(item.Tag, out bbi);
        }

        private void SetVisualItem(BarButtonItem bbi, bool bSelected, bool bCanBeSelected)
        {
            if (bbi == null)
                return;

            bbi.ItemAppearance.SetFont(bSelected ? ToolbarDropdownButton.DropdownFontSelected : ToolbarDropdownButton.DropdownFontNormal);
            // A selected entry is always enabled; an unselected one is enabled only if it can be
            // selected.
            if (bSelected)
            {
                bbi.ImageIndex = selectedItemImageIndex;
                bbi.LargeImageIndex = selectedItemImageIndex;
                bbi.Enabled = true;
            }
            else
            {
                bbi.ImageIndex = unselectedItemImageIndex;
                bbi.LargeImageIndex = unselectedItemImageIndex;
                bbi.Enabled = bCanBeSelected;
            }
        }

        private void Clear()
        {
            // The keys are copied first because the Remove handler may unregister entries, and
            // changing a dictionary while enumerating it throws.
            foreach (var tag in visualItemCollection.Keys.ToList())
            {
                RemoveItem(tag);
            }
        }

        public override void Dispose()
        {
            // Clear runs before the handler is dropped, because it reports each removal through
            // that handler.
            Clear();
            itemActionHandler = null;
            base.Dispose();
        }
    }
}
