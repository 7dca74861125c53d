/*
 * Asks for a preset name and whether it is the home position. CheckName runs from the dialog
 * buttons, refuses an empty name, and asks before reusing an existing one. It records that reuse
 * in OverwritePreset for the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Asks the name of a PTZ preset (new, or the new name of one) and whether it is the home
    /// position; a name already in use is only taken once the user agrees to overwrite it.
    /// </summary>
    public class CreatePresetForm : XtraForm
    {
        private readonly List<string> existingNames;
        private TextEdit txtName;
        private CheckEdit chkHome;

        /// <summary>
        /// The name is trimmed, so "  p1 " is checked and returned as "p1".
        /// </summary>
        public string PresetName { get { return txtName.Text.Trim(); } }

        public bool UseAsHomePosition { get { return chkHome.Checked; } }

        public bool OverwritePreset { get; private set; }

        /// <summary>
        /// The new-preset case: the name box starts empty.
        /// </summary>
        public CreatePresetForm(List<string> existingNames, bool canConfigHomePosition)
            : this(existingNames, canConfigHomePosition, null)
        {
        }

        public CreatePresetForm(List<string> existingNames, bool canConfigHomePosition, string presetName)
        {
            this.existingNames = existingNames ?? new List<string>();
            Name = "CreatePresetForm";
            Text = Name;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(400, 160);
            EditorTable table = new EditorTable();
            txtName = table.AddRow("PresetName", new TextEdit { EditValue = presetName ?? string.Empty });
            chkHome = table.AddRow(Properties.Resources.PTZConfig_SaveToHome, new CheckEdit());
            // When the camera cannot set its home position, the box cannot be ticked and
            // UseAsHomePosition stays false.
            chkHome.Enabled = canConfigHomePosition;
            table.AddDialogButtons(this, CheckName);
            Controls.Add(table);
        }

        private bool CheckName()
        {
            if (string.IsNullOrEmpty(PresetName))
            {
                DialogForm.ShowMessage(this, Properties.Resources.PTZConfig_CreatePreset_Empty, true);
                return false;
            }
            // List.Contains compares exactly and with case, so "P1" does not match "p1";
            // OverwritePreset stays true even when the user then answers No.
            OverwritePreset = existingNames.Contains(PresetName);
            if (OverwritePreset)
                return DialogForm.ShowYesNo(this, string.Format(Properties.Resources.PTZConfig_CreatePreset_Duplicate, PresetName)) .HasFlag(ExtendedDialogResult.Yes);
            return true;
        }
    }
}
