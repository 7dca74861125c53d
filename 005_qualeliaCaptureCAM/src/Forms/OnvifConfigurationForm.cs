/*
 * Hosts one body control at a time in a filling panel and swaps it when an Init method is called.
 * The body can be the profile grid, the creation wizard, the deletion control, the encoder list or
 * the encoder editor. The form attaches itself to the view model before building the first body
 * and detaches when it closes. It hands out a lock through IFormInvoker, and disposing runs under
 * that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Dialog of an ONVIF camera's profiles and encoders. The view model switches it between the
    /// profile list, the new-profile wizard, the profile deletion and the encoder management.
    /// </summary>
    public class OnvifConfigurationForm : XtraForm, IFormInvoker
    {
        private readonly object invokeLock = new object();
        private readonly OnvifConfigViewModel configVm;
        private Panel panelBody;
        private Control bodyControl;

        public OnvifConfigurationForm(OnvifConfigViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced OnvifConfigViewModel passed");
            configVm = vm;
            Name = "OnvifConfigurationForm";
            // The caption is the camera name when the view model has a source configuration;
            // otherwise it is the form name.
            Text = configVm.SourceConfig != null ? configVm.SourceConfig.CamConfigVm.CameraName : Name;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(720, 520);
            panelBody = new Panel { Dock = DockStyle.Fill };
            Controls.Add(panelBody);
            // The view is attached here and detached in OnFormClosed, so the view model refers to
            // this form only while it is open.
            configVm.AttachView(this);
            if (configVm.IsForEncoderManagement)
                SetBody(new OnvifEncoderManagementControl(configVm));
            else
                InitProfileManagement();
        }

        public object InvokeLock { get { return invokeLock; } }

        public Control FormObject { get { return this; } }

        public string FormName { get { return Name; } }

        private void SetBody(Control control)
        {
            // The new body is docked and added before the old one is removed, so the panel is
            // never left empty. The old body is disposed because nothing else in this form keeps
            // it.
            Control previous = bodyControl;
            bodyControl = control;
            control.Dock = DockStyle.Fill;
            panelBody.Controls.Add(control);
            if (previous != null)
            {
                panelBody.Controls.Remove(previous);
                previous.Dispose();
            }
        }

        /// <summary>The list of the camera's profiles, with creating and deleting.</summary>
        public void InitProfileManagement()
        {
            EditorTable table = new EditorTable();
            DataGridView gridProfiles = table.AddGrid(null, configVm.OnvifProfiles);
            gridProfiles.Height = 360;
            gridProfiles.ReadOnly = true;
            gridProfiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Keeps HasSelectedItems in step with the grid's selection; that property drives the
            // delete button's Enabled binding below.
            gridProfiles.SelectionChanged += (s, e) => configVm.HasSelectedItems = gridProfiles.SelectedRows.Count > 0;
            table.AddButton("CreateProfile", (s, e) => configVm.CreateProfile());
            SimpleButton btnDelete = table.AddButton("DeleteProfiles", (s, e) =>
            {
                // Rows whose bound item is not an OnvifProfileWrapper are dropped, so
                // DeleteProfiles gets only profiles, possibly an empty list.
                List<OnvifProfileWrapper> selected = gridProfiles.SelectedRows.Cast<DataGridViewRow>()
                    .Select(row => row.DataBoundItem as OnvifProfileWrapper).Where(profile => profile != null).ToList();
                configVm.DeleteProfiles(selected);
            });
            // DataSourceUpdateMode.Never makes the binding one-way: the button follows the view
            // model and never writes back.
            btnDelete.DataBindings.Add("Enabled", configVm, OnvifConfigViewModel.HasSelectedItemsPropName, false, DataSourceUpdateMode.Never);
            SetBody(table);
        }

        public void InitNewProfileWizard()
        {
            SetBody(new CreateOnvifProfileWizard(configVm));
        }

        public void InitDeleteProfiles()
        {
            SetBody(new DeleteProfilesControl(configVm));
        }

        public void InitEncoderManagement()
        {
            SetBody(new OnvifEncoderManagementControl(configVm));
        }

        /// <summary>The settings of the selected encoder, applied to the camera by the view model.</summary>
        public void InitEditEncoder()
        {
            // Each setting gets its editor as View before it is bound, and each editor pushes
            // every change to its setting at once. Apply stays disabled while CanUpdateEncoding is
            // false, and Back returns to the encoder list.
            EditorTable table = new EditorTable();
            table.AddText("Name", configVm, OnvifConfigViewModel.SelectedNamePropName);
            table.AddChoice("Encoding", configVm, OnvifConfigViewModel.SelectedEncodingPropName, configVm.Encodings);
            AddChoiceSetting(table, "Resolution", configVm.ResolutionSetting);
            AddChoiceSetting(table, "Profile", configVm.ProfilesSetting);
            AddSpinSetting(table, "Quality", configVm.QualitySetting);
            AddSpinSetting(table, "FrameRate", configVm.FrameRateSetting);
            AddSpinSetting(table, "Interval", configVm.IntervalSetting);
            AddSpinSetting(table, "BitRate", configVm.BitRateSetting);
            AddSpinSetting(table, "GOP", configVm.GOPSetting);
            SimpleButton btnApply = table.AddButton("Apply", (s, e) => configVm.ApplyEncoderConfiguration());
            btnApply.DataBindings.Add("Enabled", configVm, OnvifConfigViewModel.CanUpdateEncodingPropName, false, DataSourceUpdateMode.Never);
            table.AddButton("Back", (s, e) => configVm.ShowEncoderManagement());
            SetBody(table);
        }

        private static void AddChoiceSetting<T>(EditorTable table, string caption, EncoderChoiceSetting<T> setting)
        {
            LookUpEditEx edit = table.AddRow(caption, new LookUpEditEx());
            setting.View = edit;
            // With formatting enabled, the binding converts between the editor's value and the
            // setting's type T.
            edit.DataBindings.Add("EditValue", setting, EncoderChoiceSetting<T>.CurrValuePropName, true, DataSourceUpdateMode.OnPropertyChanged);
        }

        private static void AddSpinSetting(EditorTable table, string caption, EncoderMinMaxSetting setting)
        {
            SpinEdit edit = table.AddRow(caption, new SpinEdit());
            setting.View = edit;
            // The spin editor's Value is bound the same way, updating the setting on every change.
            edit.DataBindings.Add("Value", setting, EncoderMinMaxSetting.CurrValuePropName, true, DataSourceUpdateMode.OnPropertyChanged);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Detaching on close, before disposal, stops the view model from calling into the form
            // after it is gone.
            configVm.DetachView();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing under InvokeLock, the lock this form hands out through IFormInvoker, keeps
            // code that holds that lock from seeing the form half disposed.
            lock (invokeLock)
                base.Dispose(disposing);
        }
    }
}
