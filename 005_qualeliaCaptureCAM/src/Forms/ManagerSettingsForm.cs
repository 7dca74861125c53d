/*
 * Edits the start-up layout file kept by the LiveConfig singleton. The box starts with the current
 * value, and its button opens a file picker. The dialog's check stores the text and saves the
 * Manager configuration.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.ViewModel.LiveView;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Settings of the Manager itself: the layout file loaded at start-up. OK saves them in the
    /// Manager's configuration.
    /// </summary>
    public class ManagerSettingsForm : XtraForm
    {
        private ButtonEdit txtLayoutFile;

        public ManagerSettingsForm()
        {
            Name = "ManagerSettingsForm";
            Text = Properties.Resources.ManagerSettings_DefaultLayoutFile;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(520, 140);
            EditorTable table = new EditorTable();
            txtLayoutFile = table.AddRow(Properties.Resources.ManagerSettings_DefaultLayoutFile, new ButtonEdit());
            txtLayoutFile.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton());
            txtLayoutFile.EditValue = LiveConfig.Instance.StartUpLayoutFile;
            // Any button of the edit opens the file picker, because the handler does not check
            // which one was pressed.
            txtLayoutFile.ButtonClick += TxtLayoutFile_ButtonClick;
            table.AddDialogButtons(this, () =>
            {
                // The text is stored as typed, without checking that the file exists, and the
                // check always returns true.
                LiveConfig.Instance.StartUpLayoutFile = txtLayoutFile.Text;
                LiveConfig.Instance.SaveManagerConfiguration();
                return true;
            });
            Controls.Add(table);
        }

        private void TxtLayoutFile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // The filter's description and pattern are both "*." plus
                // LiveConfig.LayoutExtension, so the picker lists only layout files.
                dlg.Filter = "*." + LiveConfig.LayoutExtension + "|*." + LiveConfig.LayoutExtension;
                // The picker starts at the file already set; a cancelled picker leaves the box
                // unchanged.
                dlg.FileName = txtLayoutFile.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtLayoutFile.EditValue = dlg.FileName;
            }
        }
    }
}
