/*
 * Lists the program's version, then one row for each loaded assembly whose name begins with
 * "qualelia", ignoring case; a single OK button closes it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Shows the program's name and version and those of the program's assemblies.
    /// </summary>
    public class About : XtraForm
    {
        public About()
        {
            Name = "About";
            Text = Application.ProductName;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(480, 360);
            EditorTable table = new EditorTable();
            table.AddRow(Application.ProductName, new Label { Text = Application.ProductVersion, AutoSize = true });
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Dynamic assemblies and those without a file location are skipped, because the
                // version below is read from the file on disk.
                if (assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location) || !assembly.GetName().Name.StartsWith("qualelia", StringComparison.OrdinalIgnoreCase))
                    continue;
                // The file version is shown when the file has one; otherwise the assembly version
                // is shown.
                table.AddRow(assembly.GetName().Name, new Label { Text = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion ?? assembly.GetName().Version.ToString(), AutoSize = true });
            }
            SimpleButton btnOk = table.AddButton(Properties.Resources.DialogForm_OK_Default, (s, e) => Close());
            // The one button is both accept and cancel, so Enter and Escape both close the form.
            AcceptButton = btnOk;
            CancelButton = btnOk;
            Controls.Add(table);
        }
    }
}
