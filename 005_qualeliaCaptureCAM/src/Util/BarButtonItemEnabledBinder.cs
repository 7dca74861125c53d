/*
 * Binds a ribbon bar button's Enabled state, its Down state (exposed as Checked) and its image
 * indexes to data-bound properties. A RibbonPageGroupBinder registers itself through SetParent and
 * pushes its own enabled state through SyncWithGroup. The button is then enabled only while both
 * the group and the last bound value allow it. Checked reports changes made through its setter and
 * through the button's DownChanged event. ServiceAccessDenied switches between the two images
 * passed to the three-argument constructor.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using qualelia.CaptureCAM.Utility.Controls;

namespace qualelia.CaptureCAM.Util
{
    // Obfusticaton excludes this type because else the type implements INotifyPropertyChanged incorrectly
    [System.Reflection.Obfuscation]
    internal sealed class BarButtonItemEnabledBinder : BaseBinder
    {
        #region DataMembers

        /// <summary>
        /// Stays null until a group binder calls SetParent; while it is null, the Enabled setter
        /// does not check any group state.
        /// </summary>
        RibbonPageGroupBinder groupBinder;
        BarButtonItem bbi;

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribing to DownChanged lets a two-way Checked binding see presses made by the user,
        /// not only values set through the property.
        /// </summary>
        public BarButtonItemEnabledBinder(BarButtonItem button)
        {
            if (button == null)
                throw new System.Exception("Unreferenced BarButtonItem received in BarButtonItemEnabledBinder ctor");
            this.bbi = button;
            bbi.DownChanged += bbi_DownChanged;
        }

        #endregion

        public void SetParent(RibbonPageGroupBinder parent)
        {
            this.groupBinder = parent;
        }

        #region Binder for Enabled property

        /// <summary>
        /// The last value the binding asked for, stored even when it is not applied, so that
        /// SyncWithGroup can restore it once the group is enabled again.
        /// </summary>
        private bool bBindedValue;

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public bool Enabled
        {
            get { return bbi.Enabled; }
            set
            {
                bBindedValue = value;

                // Example: the group is disabled and the binding sets true. bBindedValue becomes
                // true but the button stays disabled; a later SyncWithGroup(true) enables it.
                if (bbi.Enabled ^ value) //raise event only if property is changed
                {
                    if (value && groupBinder != null && !groupBinder.LastEnabled)
                        return;

                    this.bbi.Enabled = value;
                }
            }
        }

        public void SyncWithGroup(bool groupEnabled)
        {
            // A disabled group disables the button whatever was bound; an enabled group restores
            // the stored bound value.
            bbi.Enabled = groupEnabled && bBindedValue;
        }
        #endregion

        #region Binder for Checked property

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.TwoWay)]
        public bool Checked
        {
            get { return bbi.Down; }
            set
            {
                if (bbi.Down ^ value)
                {
                    bbi.Down = value;
                    RaisePropertyChanged("Checked");
                }
            }
        }

        /// <summary>
        /// Raised when the button's Down state changes, for example on a user click, so a two-way
        /// binding can read the new Checked value.
        /// </summary>
        void bbi_DownChanged(object sender, ItemClickEventArgs e)
        {
            RaisePropertyChanged("Checked");
        }

        #endregion

        #region Binder for bApplicationSettingsAccessDenied property

        #region DataMembers

        private bool accessDenied;

        #endregion

        #region Properties

        public bool ServiceAccessDenied
        {
            get { return accessDenied; }
            set
            {
                // The image indexes are rewritten only on an actual change of the flag, and both
                // the small and the large image index are set.
                if (accessDenied != value)
                {
                    accessDenied = value;
                    //imageIndexes access denied is 0, access granted is 1
                    int imInd = value  ?
                        this.imageIndexes[INDEX_ACCESS_DENIED] :
                        this.imageIndexes[INDEX_ACCESS_GRANTED];
                    this.bbi.ImageIndex = this.bbi.LargeImageIndex = imInd;
                }
            }
        }

        #endregion

        #region Constructor
        private const int INDEX_ACCESS_DENIED = 0;
        private const int INDEX_ACCESS_GRANTED = 1;
        /// <summary>
        /// Slot 0 holds the access-denied image and slot 1 the access-granted image. Without the
        /// three-argument constructor both slots stay 0.
        /// </summary>
        private int[] imageIndexes = new int[2];

        /// <summary>
        /// The button starts with the access-granted image, which matches accessDenied starting as
        /// false.
        /// </summary>
        public BarButtonItemEnabledBinder(BarButtonItem button, int img_accessDenied, int img_accessGranted)
            : this(button)
        {
            imageIndexes[0] = img_accessDenied;
            imageIndexes[1] = img_accessGranted;
            this.bbi.ImageIndex = this.bbi.LargeImageIndex = img_accessGranted;
        }

        #endregion

        #endregion

        #region IDisposable

        /// <summary>
        /// Removing the handler drops the button's delegate reference to this binder before the
        /// references are cleared.
        /// </summary>
        public override void Dispose()
        {
            if (bbi != null)
            {
                bbi.DownChanged -= bbi_DownChanged;
                bbi = null;
            }
            groupBinder = null;
            base.Dispose();
        }
        #endregion
    }
}
