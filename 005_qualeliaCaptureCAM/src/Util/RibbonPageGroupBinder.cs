/*
 * Ties the Enabled and Visible properties of a ribbon page group to data binding and passes the
 * group's enabled state on to the button binders registered with Add. Bound children take the
 * group's state through SyncWithGroup and read LastEnabled before enabling themselves. Buttons
 * registered with AddUnbound get no group state. While any exist, a disabled value leaves the
 * group control itself enabled, so those buttons remain usable.
 */
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using qualelia.CaptureCAM.Utility.Controls;

namespace qualelia.CaptureCAM.Util
{
    [System.Reflection.Obfuscation]
    internal sealed class RibbonPageGroupBinder : BaseBinder
    {
        #region DataMembers

        RibbonPageGroup rpg;
        List<BarButtonItemEnabledBinder> children = new List<BarButtonItemEnabledBinder>();
        /// <summary>
        /// Buttons that must stay usable while the group is logically disabled. Their presence
        /// keeps the group control enabled.
        /// </summary>
        List<BarButtonItemEnabledBinder> unboundChildren = new List<BarButtonItemEnabledBinder>();
        /// <summary>
        /// The last requested state. It can be false while rpg.Enabled is true, and the bound
        /// children read it through LastEnabled.
        /// </summary>
        bool bLastEnabled;

        #endregion

        public bool LastEnabled
        {
            get { return bLastEnabled; }
        }

        #region Constructor

        public RibbonPageGroupBinder(RibbonPageGroup group)
        {
            if (group == null)
                throw new System.Exception("Unreferenced RibbonPageGroup received in RibbonPageGroupBinder ctor");

            this.rpg = group;
            this.bLastEnabled = rpg.Enabled;
        }

        #endregion

        #region Binder for Enabled property

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public bool Enabled
        {
            get { return rpg.Enabled; }
            set
            {
                // The update also runs when only the actual control state differs from the
                // requested value.
                if (this.bLastEnabled != value || rpg.Enabled != value)
                {
                    // Example: two bound children, one unbound child, and value false. rpg stays
                    // enabled, bLastEnabled becomes false, and both bound buttons are disabled
                    // through SyncWithGroup.
                    if (!value && unboundChildren.Count > 0)
                    {
                        if (!rpg.Enabled)
                            rpg.Enabled = true;
                    }
                    else    
                        rpg.Enabled = value;
                    bLastEnabled = value;
                    
                    // Only children added through Add are synchronised; unbound buttons keep
                    // whatever state they have.
                    foreach (BarButtonItemEnabledBinder item in children)
                        item.SyncWithGroup(value);
                }
            }
        }

        #endregion

        #region Binder for Visible proeprty

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public bool Visible
        {
            get { return rpg.Visible; }
            set
            {
                if (value ^ rpg.Visible)//rise event only if value is changed
                    rpg.Visible = value;
                
            }
        }

        #endregion

        #region Add

        /// <summary>
        /// Null entries are skipped. An item passed twice is stored twice and synchronised twice.
        /// </summary>
        public void Add(params BarButtonItemEnabledBinder[] items)
        {
            if (items == null)
                return;

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    this.children.Add(items[i]);
                    items[i].SetParent(this);
                }
            }
        }

        /// <summary>
        /// No parent is set here, so these buttons' Enabled setters are not held back by the
        /// group's LastEnabled.
        /// </summary>
        public void AddUnbound(params BarButtonItemEnabledBinder[] items)
        {
            if (items == null)
                return;

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                    unboundChildren.Add(items[i]);
            }
        }


        #endregion

        #region IDisposable

        /// <summary>
        /// Clears the lists without disposing the child binders.
        /// </summary>
        public override void Dispose()
        {
            rpg = null;
            if (children != null)
                children.Clear();
            if (unboundChildren != null)
                unboundChildren.Clear();
            base.Dispose();
        }
      
        #endregion
    }
}
