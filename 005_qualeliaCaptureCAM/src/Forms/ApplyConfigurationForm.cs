using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Shown while a server configuration is applied: the step being done, the tree of messages
    /// the apply adds and its feedback. The apply task reports to it and closes it from its own
    /// thread; its members may therefore be called from any thread. It closes itself once the
    /// apply ended without an error.
    /// </summary>
    public class ApplyConfigurationForm : XtraForm, IFormInvoker, ICCVisualManagementMonitor
    {
        private readonly object invokeLock = new object();
        private readonly ServerConfigViewmodel configVm;
        private bool errorReported;
        private LabelControl lblProgress;
        private ApplyConfigurationTree treeMessages;

        /// <summary>The fault of the apply task, thrown again by the caller after the form closed.</summary>
        public Exception ApplyException { get; set; }

        public ApplyConfigurationForm(ServerConfigViewmodel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced ServerConfigViewmodel passed");
            configVm = vm;
            Name = "ApplyConfigurationForm";
            Text = Properties.Resources.ApplyConfigWindow_ProgressCaption;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(560, 420);
            EditorTable table = new EditorTable();
            lblProgress = table.AddRow(null, new LabelControl { Text = Properties.Resources.ApplyConfigWindow_ProgressDescription });
            treeMessages = table.AddRow(null, new ApplyConfigurationTree { Height = 260 });
            treeMessages.DataContext = vm.ApplyMessageTree;
            table.AddInfo(null, vm, ServerConfigViewmodel.ApplyFeedbackPropName);
            SimpleButton btnOk = table.AddButton(Properties.Resources.DialogForm_OK_Default, (s, e) => CloseForm(DialogResult.OK));
            AcceptButton = btnOk;
            Controls.Add(table);
            vm.PropertyChanged += OnApplyingChanged;
        }

        /// <summary>The apply ended (IsApplying false): without an error the form closes with OK, an error stays shown
        /// (the end of the apply clears the feedback, so an error reported before it is remembered).</summary>
        private void OnApplyingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            errorReported |= e.PropertyName == ServerConfigViewmodel.ApplyFeedbackIsErrorPropName && configVm.ApplyFeedbackIsError;
            if (e.PropertyName == ServerConfigViewmodel.IsApplyingPropName && !configVm.IsApplying && !configVm.ApplyFeedbackIsError && !errorReported)
                CloseForm(DialogResult.OK);
        }

        public object InvokeLock { get { return invokeLock; } }

        public Control FormObject { get { return this; } }

        public string FormName { get { return Name; } }

        public void SetProgressDescription(string description)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SetProgressDescription), description);
                return;
            }
            lblProgress.Text = description;
        }

        /// <summary>Asks whether to apply although nothing changed.</summary>
        public bool ContinueWithNoPendingChanges()
        {
            if (InvokeRequired)
                return (bool)Invoke(new Func<bool>(ContinueWithNoPendingChanges));
            return DialogForm.ShowYesNo(this, Properties.Resources.CameraConfiguration_Apply_NoChanges).HasFlag(ExtendedDialogResult.Yes);
        }

        #region ICCVisualManagementMonitor

        /// <summary>Messages of the server's apply go to the message tree; the last one is the step shown.</summary>
        public void AddMessages(ValidationMessage[] messages)
        {
            if (messages == null || messages.Length == 0)
                return;
            configVm.ApplyMessageToTree(messages);
            ValidationMessage last = messages[messages.Length - 1];
            if (last != null)
                SetProgressDescription(last.Message);
        }

        public void CameraFinished(string id, bool isError)
        {
            configVm.ApplyMessageTree.OnNodeValidationFinished(id, isError);
        }

        public void ApplyInit(int amount)
        {
        }

        #endregion

        public void CloseForm(DialogResult result)
        {
            lock (invokeLock)
            {
                if (IsDisposed || Disposing)
                    return;
                if (InvokeRequired)
                {
                    BeginInvoke(new Action<DialogResult>(CloseForm), result);
                    return;
                }
            }
            DialogResult = result;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            lock (invokeLock)
            {
                if (disposing)
                {
                    configVm.PropertyChanged -= OnApplyingChanged;
                    treeMessages.DataContext = null;
                }
                base.Dispose(disposing);
            }
        }
    }
}
