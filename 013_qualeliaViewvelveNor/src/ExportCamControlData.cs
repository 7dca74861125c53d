// The rows of the multiple-camera export dialog (qualelia.View.velveNor): one row per camera with
// its export check box and its export feedback, the row collection that starts the export of every
// chosen camera through its player, and the grid editors of the check box and feedback columns.
// Written from their caller MultiExportForm.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using qualelia.CaptureCAM.Utility;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// One camera of the export dialog.
    /// </summary>
    internal class ExportCamControlData : BaseBindingObject
    {
        private bool isSelectedForExport = true;

        public ExportCamControlData(CamControl cam)
        {
            Cam = cam;
            FeedbackControl = new ExportFeedbackControl(false);
            FeedbackControl.PropertyChanged += (s, e) => RaisePropertyChanged("FeedbackControl");
        }

        public CamControl Cam { get; private set; }

        public string ServerName { get { return Cam.Server; } }

        public string CameraName { get { return Cam.GetCameraName(); } }

        public ExportFeedbackControl FeedbackControl { get; private set; }

        public bool IsSelectedForExport
        {
            get { return isSelectedForExport; }
            set
            {
                if (isSelectedForExport != value)
                {
                    isSelectedForExport = value;
                    RaisePropertyChanged("IsSelectedForExport");
                }
            }
        }

        /// <summary>
        /// The file name extension of the camera's export (".mp4", or ".avi" for a legacy server).
        /// </summary>
        public string FileExtension
        {
            get { return Cam.IsQualeliaServer ? ".mp4" : ".avi"; }
        }

        public override void Dispose()
        {
            FeedbackControl.Dispose();
        }
    }

    /// <summary>
    /// The cameras of the export dialog: how many are chosen, whether an export runs, and the export
    /// of the chosen ones (one after the other is not needed: each player exports on its own).
    /// </summary>
    internal class ExportCamControlDataCollection : BaseBindingObject
    {
        private readonly MultiExportForm form;
        private bool isExporting;

        public ExportCamControlDataCollection(MultiExportForm form, CamControl[] cams, ref int rowHeight)
        {
            this.form = form;
            ExportData = new BindingList<ExportCamControlData>();
            foreach (CamControl cam in cams.Where(c => c != null))
            {
                var data = new ExportCamControlData(cam);
                data.PropertyChanged += OnDataChanged;
                ExportData.Add(data);
            }
            rowHeight = Math.Max(rowHeight, 40);
        }

        public BindingList<ExportCamControlData> ExportData { get; private set; }

        public int Count { get { return ExportData.Count; } }

        public int SelectedAmount { get { return ExportData.Count(d => d.IsSelectedForExport); } }

        public bool HasCamsToExport { get { return SelectedAmount > 0 && !IsExporting; } }

        public string[] FileExtensions
        {
            get { return ExportData.Select(d => d.FileExtension).Distinct().ToArray(); }
        }

        /// <summary>
        /// Shown on the dialog's cancel button: Cancel while exporting, else Close.
        /// </summary>
        [TypeConverter(typeof(ExportingToTextConverter))]
        public bool IsExporting
        {
            get { return isExporting; }
            private set
            {
                if (isExporting != value)
                {
                    isExporting = value;
                    RaisePropertyChanged("IsExporting");
                    RaisePropertyChanged("HasCamsToExport");
                }
            }
        }

        private void OnDataChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelectedForExport")
            {
                RaisePropertyChanged("SelectedAmount");
                RaisePropertyChanged("HasCamsToExport");
            }
            else if (e.PropertyName == "FeedbackControl")
            {
                IsExporting = ExportData.Any(d => d.FeedbackControl.ExportState == ExportFeedbackControl.ExportStates.Exporting);
                form.Invalidate(true);
            }
        }

        /// <summary>
        /// Each chosen camera to its own folder (directory\camera name) as fileName.
        /// </summary>
        public void StartExport(string directory, string fileName, DateTime begin, DateTime end)
        {
            foreach (ExportCamControlData data in ExportData.Where(d => d.IsSelectedForExport))
            {
                string camDirectory = Path.Combine(directory, MakeValidFileName(data.CameraName));
                Directory.CreateDirectory(camDirectory);
                StartExport(data, camDirectory, Path.Combine(camDirectory, fileName + data.FileExtension), begin, end);
            }
        }

        /// <summary>
        /// All chosen cameras into one folder, each named by the file format.
        /// </summary>
        public void StartExport(string directory, ExportFileFormat format, DateTime begin, DateTime end)
        {
            foreach (ExportCamControlData data in ExportData.Where(d => d.IsSelectedForExport))
                StartExport(data, directory, Path.Combine(directory, MakeValidFileName(format.GetValue(data.Cam)) + data.FileExtension), begin, end);
        }

        private void StartExport(ExportCamControlData data, string directory, string path, DateTime begin, DateTime end)
        {
            bool started = false;
            data.FeedbackControl.StartExport(data.Cam.CamPlayer, directory, path, begin, end, false, ref started);
            if (started)
                IsExporting = true;
        }

        private static string MakeValidFileName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string((name ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Stops reporting the running exports; true while one runs (the dialog then stays open).
        /// </summary>
        public bool CancelExport(Form owner)
        {
            if (!IsExporting)
                return false;
            foreach (ExportCamControlData data in ExportData)
                data.FeedbackControl.Cancel();
            return true;
        }

        public override void Dispose()
        {
            foreach (ExportCamControlData data in ExportData)
            {
                data.PropertyChanged -= OnDataChanged;
                data.Dispose();
            }
        }

        private class ExportingToTextConverter : BooleanConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string) && value is bool)
                    return (bool)value ? Resources.Cancel : Resources.Close;
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }

    /// <summary>
    /// The feedback column: the row's feedback control drawn into its cell.
    /// </summary>
    internal class ExportFeedbackControlRepository : RepositoryItem
    {
        public override BaseEditPainter CreatePainter()
        {
            return new FeedbackPainter();
        }

        private class FeedbackPainter : BaseEditPainter
        {
            public override void Draw(ControlGraphicsInfoArgs info)
            {
                ExportFeedbackControl control = info.ViewInfo == null ? null : info.ViewInfo.EditValue as ExportFeedbackControl;
                Rectangle bounds = info.Bounds;
                if (control == null || bounds.Width <= 0 || bounds.Height <= 0)
                    return;
                control.Size = bounds.Size;
                using (Bitmap bmp = new Bitmap(bounds.Width, bounds.Height))
                {
                    control.DrawToBitmap(bmp, new Rectangle(Point.Empty, bounds.Size));
                    info.Graphics.DrawImage(bmp, bounds.Location);
                }
            }
        }
    }

    /// <summary>
    /// The check box column choosing the cameras to export.
    /// </summary>
    internal class DoExportRepository : RepositoryItemCheckEdit
    {
    }
}
