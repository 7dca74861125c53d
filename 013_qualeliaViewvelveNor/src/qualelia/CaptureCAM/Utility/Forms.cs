// The client's common dialogs (qualelia.CaptureCAM.Utility, .Forms): the base of its DevExpress forms, the
// form header, message/yes-no/exception dialogs with "do not show anymore", and the message box whose
// choice can be remembered in the registry. Used by 005 and 013; in their plainest working form.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Base of the client's dialogs: a DevExpress form that opens centred on its parent and tells
    /// its data bindings when one of its properties (or one of a child control's) changed.
    /// </summary>
    [TypeDescriptionProvider(typeof(PropertyChangedEventsProvider))]
    public class BaseQualeliaDxForm : DevExpress.XtraEditors.XtraForm, INotifyPropertyChanged, IFormInvoker
    {
        /// <summary>
        /// Handed out through InvokeLock so callers can serialise work on this form against one
        /// shared object; nothing in this class locks on it itself.
        /// </summary>
        readonly object invokeLock = new object();

        /// <summary>
        /// Raised by RaisePropertyChanged(string) for bindings on the form's own properties; a
        /// child control's change goes through that control's own event instead.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Dialogs derived from this open centred on the owner passed to ShowDialog and get no
        /// taskbar button of their own.
        /// </summary>
        public BaseQualeliaDxForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so named forms also open centred and stay
        /// off the taskbar; the name given here is what FormName returns.
        /// </summary>
        public BaseQualeliaDxForm(string name) : this()
        {
            Name = name;
        }

        public object InvokeLock { get { return invokeLock; } }

        /// <summary>
        /// FormObject and FormName expose the form as a plain Control and by its Name, for callers
        /// that reach it through IFormInvoker.
        /// </summary>
        public Control FormObject { get { return this; } }

        public string FormName { get { return Name; } }

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed on another thread
        /// between the null check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Forwards to the control, so the change is reported by the control's PropertyChanged with
        /// the control as sender; a null control is ignored.
        /// </summary>
        protected void RaisePropertyChanged(BaseBindingControl control, string propertyName)
        {
            if (control != null)
                control.RaisePropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// A user control whose properties can be bound: it reports their changes.
    /// </summary>
    [TypeDescriptionProvider(typeof(PropertyChangedEventsProvider))]
    public class BaseBindingControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, unlike the form's, so a form holding the control can report a change on its
        /// behalf, as BaseQualeliaDxForm.RaisePropertyChanged(control, name) does.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Header strip at the top of a dialog showing its caption.
    /// </summary>
    public class FormHeaderControl : UserControl
    {
        /// <summary>
        /// Fills the strip, with the caption vertically centred at the left in a bold copy of the
        /// default font.
        /// </summary>
        private readonly Label caption = new Label() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };

        public FormHeaderControl()
        {
            Dock = DockStyle.Top;
            Height = 40;
            BackColor = SystemColors.Window;
            Controls.Add(caption);
        }

        /// <summary>
        /// Reads and writes the label's text, so setting the header's Text shows the caption; the
        /// user control's own Text stays untouched.
        /// </summary>
        public override string Text
        {
            get { return caption.Text; }
            set { caption.Text = value; }
        }
    }
}

namespace qualelia.CaptureCAM.Utility.Forms
{
    /// <summary>
    /// A result combines an answer bit with DoNotShowAnymore: Yes with the box ticked is 1 | 4 = 5,
    /// so callers test bits with HasFlag rather than comparing equal.
    /// </summary>
    [Flags]
    public enum ExtendedDialogResult
    {
        None = 0,
        Yes = 1,
        No = 2,
        /// <summary>
        /// YesNo holds both answer bits (3); YesPressed is another name for Yes (1).
        /// </summary>
        YesNo = Yes | No,
        DoNotShowAnymore = 4,
        YesPressed = Yes,
    }

    /// <summary>
    /// Message, yes/no and exception dialogs. RefCount counts the dialogs open at the moment.
    /// </summary>
    public class DialogForm : Form
    {
        /// <summary>
        /// Changed only with Interlocked in Show, rising once per dialog open at the same time,
        /// nested ones included.
        /// </summary>
        private static int refCount;

        public static int RefCount
        {
            get { return refCount; }
        }

        /// <summary>
        /// Always created so Show can read it after the dialog closes; it is only visible when the
        /// caller asked for it.
        /// </summary>
        private readonly CheckBox ckDoNotShow;

        private DialogForm(string text, MessageBoxIcon icon, bool yesNo, bool showDoNotShowAnymore, string details)
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            // rows that don't wrap: Mono's flow put the buttons in a second column beside a short text, out of the form
            var layout = new FlowLayoutPanel() { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, WrapContents = false };
            var top = new FlowLayoutPanel() { AutoSize = true, WrapContents = false };
            // Error, Warning and Question pick their system icons; any other value, None included,
            // gets Information. Since MessageBoxIcon.Hand and Stop share Error's value and
            // Exclamation shares Warning's, those map the same way.
            Icon sysIcon = icon == MessageBoxIcon.Error ? SystemIcons.Error : icon == MessageBoxIcon.Warning ? SystemIcons.Warning
                : icon == MessageBoxIcon.Question ? SystemIcons.Question : SystemIcons.Information;
            top.Controls.Add(new PictureBox() { Image = sysIcon.ToBitmap(), Size = new Size(32, 32) });
            // A maximum of 500 wide and 0 high makes the text wrap at 500 pixels and grow in
            // height without limit.
            top.Controls.Add(new Label() { Text = text, AutoSize = true, MaximumSize = new Size(500, 0) });
            layout.Controls.Add(top);
            // The read-only details box, e.g. exception text built by Details, only appears for
            // non-empty details.
            if (!string.IsNullOrEmpty(details))
                layout.Controls.Add(new TextBox() { Text = details, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Size = new Size(500, 120) });
            ckDoNotShow = new CheckBox() { Text = "Do not show anymore", AutoSize = true, Visible = showDoNotShowAnymore };
            layout.Controls.Add(ckDoNotShow);

            // Right-to-left flow puts the first button added at the right, so "No" sits right of
            // "Yes".
            var buttons = new FlowLayoutPanel() { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right, WrapContents = false };
            if (yesNo)
            {
                var no = new Button() { Text = "No", DialogResult = DialogResult.No };
                var yes = new Button() { Text = "Yes", DialogResult = DialogResult.Yes };
                buttons.Controls.Add(no);
                buttons.Controls.Add(yes);
                // Enter answers Yes and Escape answers No.
                AcceptButton = yes;
                CancelButton = no;
            }
            else
            {
                var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(ok);
                AcceptButton = ok;
                // OK is also the cancel button, so Escape closes the message too; Show turns any
                // result of a message dialog into Yes.
                CancelButton = ok;
            }
            layout.Controls.Add(buttons);
            Controls.Add(layout);
        }

        /// <summary>Kept on the screen, as Windows keeps a dialog centred on its owner (Mono put one centred on the
        /// never shown base window partly left of the screen).</summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Clamps the form into the working area of its screen. Example: area 0 to 1920 wide,
            // form 400 wide, Left 1700 gives Min(1700, 1520) = 1520; Left -150 gives Max(0, -150)
            // = 0.
            Rectangle area = Screen.FromControl(this).WorkingArea;
            Location = new Point(Math.Max(area.X, Math.Min(Left, area.Right - Width)), Math.Max(area.Y, Math.Min(Top, area.Bottom - Height)));
        }

        /// <summary>
        /// Shows the dialog on the owner's thread and counts it while it is open.
        /// </summary>
        private static ExtendedDialogResult Show(IWin32Window owner, string text, MessageBoxIcon icon, bool yesNo, bool showDoNotShowAnymore, string details)
        {
            // An owner that is not a Control, or null, is shown on the calling thread without
            // marshalling.
            var ownerControl = owner as Control;
            if (ownerControl != null && !ownerControl.IsDisposed && ownerControl.InvokeRequired)
            {
                // Invoke blocks until the dialog has closed on the owner's UI thread; there the
                // recursive call sees InvokeRequired false and shows it, and the boxed result is
                // unboxed here.
                return (ExtendedDialogResult)ownerControl.Invoke(new Func<ExtendedDialogResult>(() => Show(owner, text, icon, yesNo, showDoNotShowAnymore, details)));
            }

            // Counted before the dialog is built, and the finally undoes it even if building or
            // showing throws, so RefCount returns to its earlier value.
            Interlocked.Increment(ref refCount);
            try
            {
                using (var dlg = new DialogForm(text, icon, yesNo, showDoNotShowAnymore, details))
                {
                    // A disposed owner falls back to ShowDialog without an owner, which takes the
                    // active window as owner.
                    DialogResult dr = (ownerControl != null && !ownerControl.IsDisposed) ? dlg.ShowDialog(owner) : dlg.ShowDialog();
                    // Message dialogs always answer Yes. For yes/no only the Yes button gives Yes;
                    // No, Escape or closing the window, which yields Cancel, all give No.
                    ExtendedDialogResult result = (!yesNo || dr == DialogResult.Yes) ? ExtendedDialogResult.Yes : ExtendedDialogResult.No;
                    // The flag is only added when the box was offered and ticked.
                    if (showDoNotShowAnymore && dlg.ckDoNotShow.Checked)
                        result |= ExtendedDialogResult.DoNotShowAnymore;
                    return result;
                }
            }
            finally
            {
                Interlocked.Decrement(ref refCount);
            }
        }

        /// <summary>
        /// When parent is given it owns the dialog in place of owner; showWarningIcon chooses the
        /// warning icon over the question icon.
        /// </summary>
        public static ExtendedDialogResult ShowYesNo(Form owner, string text, bool showWarningIcon, IWin32Window parent, bool showDoNotShowAnymore)
        {
            return Show(parent ?? owner, text, showWarningIcon ? MessageBoxIcon.Warning : MessageBoxIcon.Question, true, showDoNotShowAnymore, null);
        }

        /// <summary>
        /// By default a warning icon and no check box.
        /// </summary>
        public static ExtendedDialogResult ShowYesNo(Form owner, string text, bool showWarningIcon = true, bool showDoNotShowAnymore = false)
        {
            return ShowYesNo(owner, text, showWarningIcon, null, showDoNotShowAnymore);
        }

        /// <summary>
        /// The result is always Yes here, since there is no choice and no check box.
        /// </summary>
        public static ExtendedDialogResult ShowMessage(IWin32Window owner, string text, bool showErrorIcon = false)
        {
            return Show(owner, text, showErrorIcon ? MessageBoxIcon.Error : MessageBoxIcon.Information, false, false, null);
        }

        public static void ShowException(IWin32Window owner, string message)
        {
            Show(owner, message, MessageBoxIcon.Error, false, false, null);
        }

        public static void ShowException(IWin32Window owner, string message, Exception ex, string detailMessage)
        {
            // Details joins the exception and detailMessage into the text of the details box.
            Show(owner, message, MessageBoxIcon.Error, false, false, Details(ex, detailMessage));
        }

        /// <summary>An error the user can silence with "do not show anymore"; a silenced one is not shown.</summary>
        public static void ShowException(IWin32Window owner, string message, PersistedMessage persistedMessage)
        {
            // A suppressed message returns without showing anything; with a null message a plain
            // error is shown with no check box.
            if (persistedMessage != null && persistedMessage.IsSuppressed)
                return;
            // The check box is offered only when there is a persisted message to store the choice
            // in.
            ExtendedDialogResult result = Show(owner, message, MessageBoxIcon.Error, false, persistedMessage != null, null);
            if (persistedMessage != null && result.HasFlag(ExtendedDialogResult.DoNotShowAnymore))
                persistedMessage.Suppress();
        }

        /// <summary>
        /// Asks whether to go on after an unhandled exception; true = go on.
        /// </summary>
        public static bool ShowUnhandledException(IWin32Window owner, string message, Exception ex, string detailFormat, params object[] args)
        {
            // Formats only when args are given, so braces in a detail passed without args stay
            // literal instead of throwing FormatException.
            string detail = (args != null && args.Length > 0) ? string.Format(detailFormat, args) : detailFormat;
            // True only for the Yes button; comparing equal to Yes works because no check box is
            // offered here.
            return Show(owner, message, MessageBoxIcon.Error, true, false, Details(ex, detail)) == ExtendedDialogResult.Yes;
        }

        /// <summary>
        /// A null ex returns detailMessage as it is (possibly null, giving no details box); an
        /// empty detailMessage gives ex.ToString(); otherwise the detail, a new line and the
        /// exception text.
        /// </summary>
        private static string Details(Exception ex, string detailMessage)
        {
            if (ex == null)
                return detailMessage;
            return string.IsNullOrEmpty(detailMessage) ? ex.ToString() : detailMessage + Environment.NewLine + ex;
        }
    }

    /// <summary>
    /// A message box with a check box to remember the answer: once remembered (registry value under
    /// HKEY_CURRENT_USER\regKey), the box is not shown again and the remembered answer is returned.
    /// </summary>
    public static class MessageBoxCheck
    {
        /// <summary>
        /// alwaysShow skips the lookup, but a ticked box still stores the answer; checkedFlag comes
        /// back true when a remembered answer is returned or the user ticked the box.
        /// </summary>
        public static DialogResult Show(string regKey, string valueName, DialogResult defaultResult, string checkText,
            IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, out bool checkedFlag, bool alwaysShow)
        {
            checkedFlag = false;
            if (!alwaysShow)
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regKey))
                    {
                        // A missing key or value falls through to the dialog; a value is the
                        // DialogResult's name, e.g. "Yes", as written below, and is parsed back
                        // here.
                        object stored = key == null ? null : key.GetValue(valueName);
                        DialogResult remembered;
                        // A stored value that does not parse as a DialogResult also falls through
                        // and the user is asked.
                        if (stored != null && Enum.TryParse(stored.ToString(), out remembered))
                        {
                            checkedFlag = true;
                            return remembered;
                        }
                    }
                }
                catch (Exception)
                {
                    // no readable registry: ask
                }
            }

            // Built as an ordinary form because the standard message box offers no check box.
            using (var dlg = new Form())
            {
                dlg.Text = caption;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.MinimizeBox = dlg.MaximizeBox = false;
                dlg.ShowInTaskbar = false;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.AutoSize = true;
                dlg.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                var layout = new FlowLayoutPanel() { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                layout.Controls.Add(new Label() { Text = text, AutoSize = true, MaximumSize = new Size(500, 0) });
                var ck = new CheckBox() { Text = checkText, AutoSize = true };
                layout.Controls.Add(ck);
                var buttonPanel = new FlowLayoutPanel() { FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                // Each button set maps to its results; any other value, OK included, gives a
                // single OK button.
                DialogResult[] results;
                switch (buttons)
                {
                    case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                    case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                    case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                    case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                    case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                    default: results = new[] { DialogResult.OK }; break;
                }
                // Button2 and Button3 give indexes 1 and 2; Button1 or any other value gives 0.
                int defaultIndex = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
                // Built last to first into the right-to-left panel, so results[0] ends up
                // leftmost, reading e.g. Yes, No, Cancel from left to right.
                for (int i = results.Length - 1; i >= 0; i--)
                {
                    var b = new Button() { Text = results[i].ToString(), DialogResult = results[i] };
                    buttonPanel.Controls.Add(b);
                    // The default index is clamped to the last button: Button3 with OKCancel gives
                    // Min(2, 1) = 1, so Cancel takes Enter.
                    if (i == Math.Min(defaultIndex, results.Length - 1))
                        dlg.AcceptButton = b;
                }
                layout.Controls.Add(buttonPanel);
                dlg.Controls.Add(layout);

                // Closing the window without a button gives Cancel.
                DialogResult result = owner != null ? dlg.ShowDialog(owner) : dlg.ShowDialog();
                // Reports the tick even when storing the answer fails below.
                checkedFlag = ck.Checked;
                if (checkedFlag)
                {
                    try
                    {
                        // CreateSubKey opens or creates the key; any failure is caught and the
                        // answer is returned without being remembered.
                        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(regKey))
                            key.SetValue(valueName, result.ToString());
                    }
                    catch (Exception)
                    {
                        // not remembered
                    }
                }
                return result;
            }
        }
    }
}
