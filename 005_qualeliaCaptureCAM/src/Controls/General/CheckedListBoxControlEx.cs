/*
 * Checked list box whose check marks follow one bound object, CheckedItem. Assigning it unchecks
 * all items and then checks the indices that object returns from GetCheckedIndices. The
 * bForceSetChecked flag lets these programmatic changes pass through OnSetItemCheckState.
 * Otherwise that method cancels any change while ReadOnly is set or when the item's AllowEdit is
 * false, and it writes every accepted change back to the item's IsChecked.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design;
using DevExpress.Utils;

namespace qualelia.CaptureCAM.Controls.General
{
    [global::System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]        
    #region CheckedListboxControlEx
    /// <summary>
    /// This class is Derived from CheckedListBoxControl.
    /// It has an additional depencedy property called CheckedItem.
    /// </summary>
    public class CheckedListBoxControlEx : CheckedListBoxControl
    {
        /// <summary>
        /// True only inside the CheckedItem setter's try blocks; the finally clauses reset it even
        /// when a check change throws.
        /// </summary>
        bool bForceSetChecked = false;

        #region Public functions
        public object CheckedItem
        {
            get
            {
                return _checkedItem;
            }
            set
            {
                // A value that is not an ICheckedListboxItem is treated as null.
                ICheckedListboxItem newValueItem = value as ICheckedListboxItem;
                if (HasItemChanged(newValueItem))
                {
                    _checkedItem = newValueItem;
                    bForceSetChecked = true;
                    try { UnCheckAll(); }
                    finally { bForceSetChecked = false; }
                    if (_checkedItem != null)
                    {
                        // Indices outside 0 to ItemCount-1 are skipped, so {0, 5} on a three-item
                        // list checks only item 0.
                        int[] checkedIndices = _checkedItem.GetCheckedIndices();
                        if (checkedIndices != null)
                        {
                            bForceSetChecked = true;
                            try
                            {
                                for (int i = 0; i < checkedIndices.Length; i++)
                                {
                                    int idx = checkedIndices[i];
                                    if (idx >= 0 && idx < ItemCount)
                                        this.SetItemChecked(idx, true);
                                }
                            }
                            finally { bForceSetChecked = false; }
                        }
                    }
                }
            }
        }
        #endregion

        #region private functions
        private bool HasItemChanged(ICheckedListboxItem value)
        {
            if (_checkedItem == null && value == null)
                return false; //  previous and new value are null, so nothing changed

            if (_checkedItem == null || value == null)
                return true;

            // Uses Equals, so assigning an equal object keeps the current check marks instead of
            // resetting them.
            return !_checkedItem.Equals(value);
        }
        #endregion

        #region private Variables
        private ICheckedListboxItem _checkedItem;
        #endregion


        public bool ReadOnly
        {
            get;
            set;
        }

        #region Helper Setter and Getter overrided Functions
        protected override void OnSetItemCheckState(ItemCheckingEventArgs e)
        {
            if(ReadOnly && !bForceSetChecked)
            {
                e.Cancel = true;
                return;
            }
            // Items that are not ICheckedListboxItem face only the ReadOnly check and go straight
            // to the base.
            var item = GetItem(e.Index) as ICheckedListboxItem;
            if(item != null && !item.AllowEdit && !bForceSetChecked)
            {
                e.Cancel = true;
                return;
            }
            if (item != null)
            {
                // Both Unchecked and Indeterminate map to IsChecked false.
                if (e.NewValue == CheckState.Checked)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            base.OnSetItemCheckState(e);
        }
        #endregion

    }
    #endregion
}
