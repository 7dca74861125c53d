// Stand-in for DevExpress.LookAndFeel, DevExpress.Skins, DevExpress.XtraWaitForm and DevExpress.XtraSplashScreen of DevExpress WinForms:
// skins have no visible effect here and only keep their settings; the progress panel and the wait form are real.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Skins
{
    public interface ISkinProvider { string SkinName { get; } }

    /// <summary>The appearance a skin element gives (the system colors here).</summary>
    public class SkinElement
    {
        public DevExpress.Utils.AppearanceObject GetAppearanceDefault()
        {
            DevExpress.Utils.AppearanceObject appearance = new DevExpress.Utils.AppearanceObject();
            appearance.BackColor = SystemColors.Control;
            appearance.ForeColor = SystemColors.ControlText;
            return appearance;
        }
    }

    public class Skin
    {
        public SkinElement this[string name] { get { return new SkinElement(); } }
    }

    public class BarSkins
    {
        public const string SkinStatusBar = "StatusBar";
        /// <summary>
        /// Any provider gives a fresh Skin, and each of its elements carries the system control
        /// colors. In DevExpress the element comes from the provider's active skin.
        /// </summary>
        public static Skin GetSkin(ISkinProvider provider) { return new Skin(); }
    }

    public class CommonSkins
    {
        public static Skin GetSkin(ISkinProvider provider) { return new Skin(); }
    }

    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();
        /// <summary>
        /// These do nothing here, so forms keep the system title bar and border; in DevExpress they
        /// let XtraForm draw skinned borders.
        /// </summary>
        public static void EnableFormSkins() { }
        public static void EnableMdiFormSkins() { }
        public static void EnableFormSkinsIfNotVista() { }
        public void RegisterAssembly(System.Reflection.Assembly assembly) { }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }
    public enum ActiveLookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, WindowsXP, Skin }

    /// <summary>The skin settings of a control (or the application's default); kept, with no visible effect here.</summary>
    public class UserLookAndFeel : DevExpress.Skins.ISkinProvider
    {
        public UserLookAndFeel(object owner) { Owner = owner; }
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel(null);
        public object Owner { get; }
        public string SkinName { get; set; } = "DevExpress Style";
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        /// <summary>
        /// Maps Style by name alone and ignores UseDefaultLookAndFeel and UseWindowsXPTheme, which
        /// DevExpress weighs when it resolves the active style.
        /// </summary>
        public ActiveLookAndFeelStyle ActiveStyle { get { return (ActiveLookAndFeelStyle)Enum.Parse(typeof(ActiveLookAndFeelStyle), Style.ToString()); } }
        public string ActiveSkinName { get { return UseDefaultLookAndFeel && this != Default ? Default.SkinName : SkinName; } }
        public event EventHandler StyleChanged;
        /// <summary>
        /// UseDefaultLookAndFeel stays set here, so on a control's own settings ActiveSkinName
        /// still gives the default's skin; DevExpress clears that flag in this call.
        /// </summary>
        public void SetSkinStyle(string skinName) { SkinName = skinName; Style = LookAndFeelStyle.Skin; StyleChanged?.Invoke(this, EventArgs.Empty); }
        public void SetDefaultStyle() { UseDefaultLookAndFeel = true; StyleChanged?.Invoke(this, EventArgs.Empty); }
        public void Assign(UserLookAndFeel source) { if (source != null) { SkinName = source.SkinName; Style = source.Style; UseDefaultLookAndFeel = source.UseDefaultLookAndFeel; } }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(IContainer container) { container?.Add(this); }
        public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
    }
}

namespace DevExpress.XtraWaitForm
{
    /// <summary>A busy indicator with a caption and a description (a marquee progress bar under two labels).</summary>
    public class ProgressPanel : Control, ISupportInitialize
    {
        private readonly Label captionLabel = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 18, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly Label descriptionLabel = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 16 };
        private readonly ProgressBar progress = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Top, Height = 10, MarqueeAnimationSpeed = 30 };

        public ProgressPanel()
        {
            Controls.Add(progress);
            Controls.Add(descriptionLabel);
            Controls.Add(captionLabel);
            Size = new Size(246, 66);
            Caption = "Please Wait";
            Description = "Loading ...";
        }

        public string Caption { get { return captionLabel.Text; } set { captionLabel.Text = value; } }
        public string Description { get { return descriptionLabel.Text; } set { descriptionLabel.Text = value; } }
        /// <summary>
        /// A Label's Visible reads false while the panel is not shown, so this can give false after
        /// true was set; DevExpress keeps the flag itself.
        /// </summary>
        public bool ShowCaption { get { return captionLabel.Visible; } set { captionLabel.Visible = value; } }
        public bool ShowDescription { get { return descriptionLabel.Visible; } set { descriptionLabel.Visible = value; } }
        /// <summary>
        /// These appearances and the animation, layout and border settings below are only kept and
        /// change nothing drawn, unlike in DevExpress.
        /// </summary>
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
        public DevExpress.Utils.AppearanceObject AppearanceCaption { get; } = new DevExpress.Utils.AppearanceObject();
        public DevExpress.Utils.AppearanceObject AppearanceDescription { get; } = new DevExpress.Utils.AppearanceObject();
        public int AnimationSpeed { get; set; }
        public int AnimationToTextDistance { get; set; }
        public int ImageHorzOffset { get; set; }
        public int CaptionToDescriptionDistance { get; set; }
        public bool AutoHeight { get; set; }
        public bool AutoWidth { get; set; }
        public WaitingAnimatorType WaitAnimationType { get; set; }
        public int LineAnimationElementHeight { get; set; }
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public DevExpress.XtraEditors.IStyleController StyleController { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public void BeginInit() { }
        public void EndInit() { }
    }

    public enum WaitingAnimatorType { Default, Line, Bar, Ring }

    public class WaitForm : DevExpress.XtraEditors.XtraForm
    {
        public virtual void SetCaption(string caption) { Text = caption; }
        public virtual void SetDescription(string description) { }
        public virtual void ProcessCommand(Enum cmd, object arg) { }
    }
}

namespace DevExpress.XtraSplashScreen
{
    using DevExpress.XtraWaitForm;

    /// <summary>Shows a wait form while the caller works.</summary>
    public class SplashScreenManager : Component
    {
        private static Form waitForm;
        private static readonly object sync = new object();

        public static SplashScreenManager Default { get; private set; }
        /// <summary>True while a wait form is being started and not yet shown.</summary>
        public static bool FormInPendingState { get; private set; }

        public static void ShowWaitForm() { ShowDefaultWaitForm("Please Wait", "Loading ..."); }
        public static void ShowDefaultWaitForm() { ShowDefaultWaitForm("Please Wait", "Loading ..."); }
        public static void ShowDefaultWaitForm(string description) { ShowDefaultWaitForm("Please Wait", description); }

        /// <summary>Shows the wait form on the calling GUI thread (Mono's X11 driver hangs when a second thread runs a message loop).</summary>
        public static void ShowDefaultWaitForm(string caption, string description)
        {
            lock (sync)
            {
                if (waitForm != null) return;
                FormInPendingState = true;
                Form form = new Form { FormBorderStyle = FormBorderStyle.FixedSingle, ControlBox = false, ShowInTaskbar = false, TopMost = true, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(250, 70) };
                ProgressPanel panel = new ProgressPanel { Dock = DockStyle.Fill, Caption = caption, Description = description };
                form.Controls.Add(panel);
                waitForm = form;
                form.Show();
                form.Refresh();
                FormInPendingState = false;
            }
        }

        public static void CloseDefaultWaitForm() { CloseWaitForm(); }
        /// <summary>Closes the default form shown (the wait form: the only one this stand-in shows).</summary>
        public static void CloseDefaultSplashScreen() { CloseWaitForm(); }

        public static void CloseWaitForm()
        {
            lock (sync)
            {
                Form form = waitForm;
                waitForm = null;
                if (form == null) return;
                if (!form.InvokeRequired) form.Close();
                else if (form.IsHandleCreated) { try { form.BeginInvoke(new Action(form.Close)); } catch (InvalidOperationException) { } }
            }
        }
    }
}
