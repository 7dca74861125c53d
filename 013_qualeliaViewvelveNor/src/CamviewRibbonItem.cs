/*
 * Builds a ribbon check group through a ribbon provider, then reads and writes the checked state
 * of its entries by index. CamviewRibbonItem holds the data for one entry. CamviewRibbonItemGroup
 * collects entries through AddItem, hands them to the provider as one CamviewRibbonCheckGroup in
 * CreateInRibbon, and keeps the single item it gets back. Handler attach and detach, and
 * checked-state reads and writes, all go through that kept item. AddItem calls must therefore come
 * before CreateInRibbon. KeyframesInfoItemGroup fills and creates its three-entry group inside its
 * own constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using qualelia.Logging;
using qualelia.CaptureCAM;
using qualelia.View.velveNor;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Camview implementation of ICamviewRibbonItem, to be used and interacted with by the RibbonProvider implementation
    /// Not thread safe
    /// </summary>
    internal class CamviewRibbonItem : ICamViewCheckGroupItem
    {
        public int Index { get; private set; }
        public string Caption { get; private set; }
        public int ImageIndex { get; private set; }
        public bool IsLarge { get; private set; }
        public bool AddSeparatorBefore { get; private set; }
        public bool IsStatic { get { return false; } }
        public bool IsRepeat { get { return false; } }

        public int? EditWidth { get; set; }

        /// <summary>
        /// Every entry reports the same id whatever its Index; the group's own id travels
        /// separately, through itemId.
        /// </summary>
        public int BarItemId { get { return 1000; } }

        /// <summary>
        /// Only Caption and Index are set, so ImageIndex stays 0 and IsLarge and AddSeparatorBefore
        /// stay false.
        /// </summary>
        public CamviewRibbonItem(string caption, int index)
        { 
            Caption = caption;
            Index = index;
        }
    }

    internal abstract class CamviewRibbonItemGroup
    {
        List<CamviewRibbonItem> items = new List<CamviewRibbonItem>();
        private ICamViewRibbonProvider provider;
        private ICamViewRibbonItem parentGroup;
        private ICamViewRibbonItem groupItem;
        private int itemId;
        private string groupCaption;
        private bool showSeparator;
        private bool allowMultipleSelection;
        private bool allowNoSelection;

        protected CamviewRibbonItemGroup(ICamViewRibbonProvider ribbonProvider, ICamViewRibbonItem parent,
            int barItemId, string caption, bool addSeparator, bool allowMultiSelect, bool allowNoSelect)
        {
            // Provider and parent are required up front; caption may be null.
            if (ribbonProvider == null) throw new Exception("CamviewRibbonItemGroup ctor Unreferenced ICamViewRibbonProvider passed.");
            if (parent == null) throw new Exception("CamviewRibbonItemGroup ctor Unreferenced ICamViewRibbonItem passed.");

            provider = ribbonProvider;
            parentGroup = parent;
            itemId = barItemId;
            groupCaption = caption;
            showSeparator = addSeparator;
            allowMultipleSelection = allowMultiSelect;
            allowNoSelection = allowNoSelect;
        }

        public void AttachHandler(CamviewRibbonCheckGroupItemCheckChanged handler)
        {
            // Before CreateInRibbon assigns groupItem this silently does nothing, so a handler
            // attached too early is never registered.
            if (groupItem == null || handler == null) return;
            groupItem.AddCheckgroupItemChangedHandler(handler);
        }

        public void DetachHandler(CamviewRibbonCheckGroupItemCheckChanged handler)
        {
            if (groupItem == null || handler == null) return;
            groupItem.RemoveCheckgroupItemChangedHandler(handler);
        }

        protected void AddItem(int index, string caption)
        {  
            items.Add(new CamviewRibbonItem(caption, index));
        }

        protected void CreateInRibbon()
        {
            // The entries are copied with ToArray, so items added after this call never reach the
            // ribbon.
            var toCreate = new CamviewRibbonCheckGroup(itemId, groupCaption, showSeparator, items.ToArray(), allowMultipleSelection, allowNoSelection);
            var created = provider.CreateButtons(new ICamViewRibbonButtonProps[] { toCreate }, parentGroup);
            // The provider must return exactly one non-null item; otherwise this throws and
            // groupItem stays null.
            if (created == null || created.Length != 1 || created[0] == null)
                throw new Exception(string.Format("Invalid Items created for group {0} by ribbonProvider", parentGroup.Caption));
            groupItem = created[0];
        }

        protected void SetCheckedState(int index, bool isChecked)
        {
            try
            {
                if (groupItem == null) throw new Exception("No groupitem");
                // The selection flags are passed on so the ribbon item can apply the group's
                // selection rules.
                groupItem.SetCheckItemCheckedState(index, isChecked, allowMultipleSelection, allowNoSelection);
            }
            catch (Exception ex)
            {
                // Failures, including a group that was never created, are only logged, so the
                // caller cannot tell the write failed.
                qualeliaLogger.Log(ex, "CamviewRibbonItemGroup SetCheckedState");
            }
        }

        protected bool? GetCheckedState(int index)
        {
            try
            {
                if (groupItem == null) throw new Exception("No groupitem");
                // Null is returned both for a failure, which is logged, and for whatever null the
                // ribbon item itself reports.
                return groupItem.GetCheckItemCkeckedState(index);
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "CamviewRibbonItemGroup GetCheckedState");
                return null;
            }
        }


    }

    internal class KeyframesInfoItemGroup : CamviewRibbonItemGroup
    {
        private string[] captions;

        public KeyframesInfoItemGroup(ICamViewRibbonProvider ribbonProvider, ICamViewRibbonItem parent,
            int barItemId, string caption, bool addSeparator)
            : base(ribbonProvider, parent, barItemId, caption, addSeparator, false, false)
        {
            InitRibbon();
        }

        private void InitRibbon()
        {
            // Entry i uses (KeyframesItems)i, so the first three enum values must be 0, 1 and 2
            // for SetValue and GetValue to hit the right entries.
            int itemCount = 3;

            InitCaptions(itemCount);

            for (int i = 0; i < itemCount; i++)
                AddItem(i, captions[i]);

            CreateInRibbon();
        }

        private void InitCaptions(int end)
        {
            captions = new string[end];

            for (int i = 0; i < end; i++)
            {
                var item = (KeyframesItems)i;
                captions[i] = GetCaption(item);
            }
        }

        private string GetCaption(KeyframesItems item)
        {
            switch (item)
            {
                case KeyframesItems.All:
                    return velveNor.Properties.Resources.All;

                case KeyframesItems.None:
                    return velveNor.Properties.Resources.None;

                case KeyframesItems.Except:
                    return velveNor.Properties.Resources.NonSelected;

                // A value without a case gets an empty caption rather than an error.
                default:
                    return string.Empty;
            }
        }

        public void SetValue(KeyframesItems item, bool isChecked)
        {
            // The enum value is used directly as the entry index assigned in InitRibbon.
            SetCheckedState((int)item, isChecked);
        }

        public bool? GetValue(KeyframesItems item)
        {
            return GetCheckedState((int)item);
        }
    }
}
