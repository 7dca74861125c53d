/*
 * Extends the wizard with validators registered per page, all of which must pass for DoValidation
 * to succeed. It also adds methods that finish or cancel the wizard from code and set the
 * DialogResult of a hosting modal form. Validators run in the order they were added and stop at
 * the first failure.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.XtraWizard;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.General
{
    /// <summary>
    /// Derived wizardcontrol from DevExpress WizardControl
    /// 
    /// Contains validation functionality
    /// </summary>
    public class WizardControlEx : WizardControl
    {
        public qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraConfigViewModel DataContext { get; set; }

        /// <summary>
        /// Validators per page in the order added; a validator appears at most once for a page.
        /// </summary>
        private Dictionary<WizardPage, List<IWizardValidator>> _validators = new Dictionary<WizardPage, List<IWizardValidator>>();

        public WizardControlEx()
            : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void AddValidator(WizardPage page, IWizardValidator validator)
        {
            if (validator == null || page == null)
                return;

            List<IWizardValidator> validators = null;

            if (!_validators.TryGetValue(page, out validators))
            {
                validators = new List<IWizardValidator>() { validator };
                _validators.Add(page, validators);
            }
            else
            {
                if (!validators.Contains(validator))
                    validators.Add(validator);
            }
        }

        /// <summary>
        /// Returns true for pages with no validators and for pages that are not WizardPage.
        /// Otherwise the first failing validator stops the rest from running.
        /// </summary>
        public bool DoValidation(BaseWizardPage basePage)
        {
            WizardPage page = basePage as WizardPage;
            if (page == null)
                return true;

            if (_validators == null)
                return true;

            List<IWizardValidator> validators = null;
            if (!_validators.TryGetValue(page, out validators))
                return true;

            foreach (var validator in validators)
            {
                if (!validator.ValidateOnNext())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The page's non-public RaisePageCommit is invoked through reflection so the current page
        /// commits before the finish event; if the method is not found, the commit is skipped. The
        /// form closes only when RaiseFinishClick returns true.
        /// </summary>
        public void FinishWizard()
        {
            if (SelectedPage != null)
            {
                MethodInfo mi = typeof(BaseWizardPage).GetMethod("RaisePageCommit", BindingFlags.Instance | BindingFlags.NonPublic);
                if (mi != null)
                    mi.Invoke(SelectedPage, null);
            }
            if (RaiseFinishClick())
            {
                CloseForm();
            }
        }

        /// <summary>
        /// Rollback and the Cancel result happen only when RaiseCancelClick returns true.
        /// </summary>
        public void CancelWizard()
        {
            if (RaiseCancelClick())
            {
                ProcessRollbackAll();
                CloseForm(DialogResult.Cancel);
            }
        } 

        public void CloseForm()
        {
            // The page stack is emptied before closing with OK.
            PagesStack.Clear();
            CloseForm(DialogResult.OK);
        }

        private void CloseForm(DialogResult dlgResult)
        {
            // DialogResult is set only on a modal form, where assigning it closes the form; a
            // non-modal host is left open.
            Form form = FindForm();
            if (form != null && form.Modal)
                form.DialogResult = dlgResult;
        }
    }
}
