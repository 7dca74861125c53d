// Common controls of the client's dialogs (qualelia.CaptureCAM.Utility, .Controls): the date/time picker
// of the export dialogs, the export folder chooser remembered in the profile, and the converters the
// export dialog's bindings use. Plainest working form.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Date/time picker of the export dialogs.
    /// </summary>
    public class RippleDateTimePicker : DateTimePicker
    {
    }

    /// <summary>
    /// Text box with the export folder and a button opening the folder browser. The chosen folder is
    /// written to the profile entry "saveDir" (read back by the dialogs as start folder); the
    /// extensions say which files the folder is listed for (Files).
    /// </summary>
    public class FolderBrowserControl : BaseBindingControl
    {
        private readonly Form owner;
        private readonly Profiler profiler;
        private readonly string description;
        private readonly string[] extensions;
        private readonly TextBox txtPath = new TextBox();
        private readonly Button btnBrowse = new Button() { Text = "...", Width = 30 };
        private string selectedPath = string.Empty;

        public FolderBrowserControl(Form owner, Profiler profiler, string description, string initialPath, string[] extensions)
        {
            this.owner = owner;
            this.profiler = profiler;
            this.description = description;
            this.extensions = extensions ?? new string[0];

            Height = txtPath.PreferredHeight + 4;
            btnBrowse.Dock = DockStyle.Right;
            txtPath.Dock = DockStyle.Fill;
            Controls.Add(txtPath);
            Controls.Add(btnBrowse);
            btnBrowse.Click += OnBrowse;
            txtPath.Leave += (s, e) => SelectedPath = txtPath.Text;

            SelectedPath = initialPath ?? string.Empty;
        }

        public string SelectedPath
        {
            get { return selectedPath; }
            set
            {
                value = value ?? string.Empty;
                if (txtPath.Text != value)
                    txtPath.Text = value;
                if (selectedPath != value)
                {
                    selectedPath = value;
                    if (profiler != null && Directory.Exists(value))
                        profiler.WriteProfileString("", "saveDir", value);
                    RaisePropertyChanged("SelectedPath");
                    RaisePropertyChanged("HasValidPath");
                }
            }
        }

        /// <summary>
        /// True while the selected folder exists.
        /// </summary>
        public bool HasValidPath
        {
            get { return Directory.Exists(selectedPath); }
        }

        /// <summary>
        /// The files of the selected folder with one of the extensions.
        /// </summary>
        public string[] Files
        {
            get
            {
                if (!Directory.Exists(selectedPath))
                    return new string[0];
                return Directory.GetFiles(selectedPath)
                    .Where(f => extensions.Length == 0 || extensions.Any(x => !string.IsNullOrEmpty(x) && f.EndsWith(x, StringComparison.OrdinalIgnoreCase)))
                    .Select(Path.GetFileName).ToArray();
            }
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog() { Description = description, SelectedPath = selectedPath })
            {
                if (dlg.ShowDialog(owner) == DialogResult.OK)
                    SelectedPath = dlg.SelectedPath;
            }
        }
    }
}

namespace qualelia.CaptureCAM.Utility.Controls
{
    /// <summary>
    /// Binds a string to a visibility: visible when not empty.
    /// </summary>
    public class StringToVisibilityConverter : StringConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(bool) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(bool))
                return !string.IsNullOrEmpty(value as string);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
