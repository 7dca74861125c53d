/*
 * Modal dialog that lets the user pick either the previous layout or one specific layout from a
 * map of layout ids to names. The constructor binds the map to the combo box as LayoutData items.
 * When the map is null or empty, it forces the previous option and disables the other choices. On
 * OK, btnOK_Click captures the selected item and SetSelectedInfo writes LayoutId. LayoutId stays
 * Guid.Empty for the previous option or a cancelled dialog.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace qualelia.View.velveNor.Dialogs
{
    public partial class SwitchLayoutForm : qualelia.CaptureCAM.Utility.BaseQualeliaDxForm
    {
        /// <summary>
        /// Result read through LayoutId. Guid.Empty means no specific layout was chosen.
        /// </summary>
        Guid lId = Guid.Empty;
        List<LayoutData> layouts;
        LayoutData selectedLayout;
        public SwitchLayoutForm(Dictionary<Guid, string> layoutsToSwitch, string devicename, string buttonname, Guid? currentLayoutId = null)
        {
            InitializeComponent();
            lblCaption.Text = string.Format(Properties.Resources.ConfigureLayoutSwitchFormHeaderFormat, devicename ?? string.Empty, buttonname ?? string.Empty);
            if (layoutsToSwitch == null || layoutsToSwitch.Count <= 0)
            {
                rbPrevious.Checked = true;
                rbSpecific.Enabled = false;
                cbLayouts.Enabled = false;
            }
            else
            {
                layouts = new List<LayoutData>();
                foreach (var kvp in layoutsToSwitch)
                {
                    layouts.Add(new LayoutData(kvp.Key, kvp.Value));
                }
                cbLayouts.DataSource = layouts;
                cbLayouts.ValueMember = "Id";
                cbLayouts.DisplayMember = "Name";
                // Preselects the combo item whose Id matches currentLayoutId.
                if (currentLayoutId.HasValue)
                    cbLayouts.SelectedValue = currentLayoutId.Value;
            }
        }

        public Guid LayoutId
        {
            get
            {
                return lId;
            }
        }

        /// <summary>
        /// Resets to Guid.Empty first, so choosing the previous option clears an id stored by an
        /// earlier specific choice.
        /// </summary>
        private void SetSelectedInfo()
        {
            lId = Guid.Empty;
            if (rbSpecific.Checked && selectedLayout != null)
            {
                lId = selectedLayout.Id;
            }
        }

        /// <summary>
        /// With the specific option checked and nothing selected, an error icon is shown and the
        /// dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (rbSpecific.Checked)
            {
                selectedLayout = cbLayouts.SelectedItem as LayoutData;
                if(selectedLayout == null)
                {
                    errprovider.SetError(cbLayouts, Properties.Resources.SwitchLayoutFormNoSelection);
                    return;
                }
            }
            SetSelectedInfo();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Keeps the combo box usable only while the specific option is chosen.
        /// </summary>
        private void rbPrevious_CheckedChanged(object sender, EventArgs e)
        {
            cbLayouts.Enabled = !rbPrevious.Checked;
        }

        private void SwitchLayoutForm_Resize(object sender, EventArgs e)
        {
            errprovider.SetIconAlignment(cbLayouts, ErrorIconAlignment.BottomLeft);
        }

        /// <summary>
        /// Id and Name are looked up by name through ValueMember and DisplayMember, so renaming
        /// either property breaks the combo binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        class LayoutData
        {
            public Guid Id
            {
                get;
                private set;
            }
            public string Name
            {
                get;
                private set;
            }
            public LayoutData(Guid id, string name)
            {
                this.Id = id;
                this.Name = name;
            }
        }
    }
}
