/*
 * Sets the DevExpress skin for all windows or for one control, and holds the shared colours,
 * brushes and pens that custom-drawn controls paint with. Skin names come from the Skins enum
 * through GetSkinName. A failure to set the default skin is logged and returned as false instead
 * of thrown. The brushes and pens are created once, on first use of their classes, and live until
 * CleanupBitmaps disposes them.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// The programs' look: the DevExpress skin of all windows or of one control, and the colours,
    /// brushes and pens the custom-drawn controls use.
    /// </summary>
    public static class FormSkinManager
    {
        /// <summary>
        /// Each value's name doubles as the DevExpress skin name; GetSkinName turns the underscore
        /// of Office_2013 into a space.
        /// </summary>
        public enum Skins { QualeliaBlue, qualeliaFlatWhite, Office_2013 }

        public static class QualeliaColors
        {
            public static readonly Color Blue = Color.Blue;
            public static readonly Color Green = Color.Green;
            public static readonly Color Orange = Color.Orange;
            public static readonly Color Red = Color.Red;
        }

        public static class DefaultColors
        {
            public static readonly Color ForeGroundDark = SystemColors.ControlText;
            public static readonly Color ForeGroundLight = SystemColors.HighlightText;
            public static readonly Color DisabledDark = SystemColors.GrayText;
            public static readonly Color DisabledLight = SystemColors.InactiveCaption;
        }

        /// <summary>
        /// These brushes are built from QualeliaColors and DefaultColors. They are shared by every
        /// caller, so no caller may dispose one. None may be used after CleanupBitmaps.
        /// </summary>
        public static class QualeliaBrushes
        {
            public static readonly Brush ExhaustionBarForegroundLicensedBrush = new SolidBrush(QualeliaColors.Green);
            public static readonly Brush ExhaustionBarForegroundNotLicensedBrush = new SolidBrush(QualeliaColors.Red);
            public static readonly Brush ExhaustionBarValueBrush = new SolidBrush(QualeliaColors.Blue);
            public static readonly Brush ToggleSwitchOnBrush = new SolidBrush(QualeliaColors.Green);
            public static readonly Brush ToggleSwitchOffBrush = new SolidBrush(DefaultColors.DisabledDark);
            public static readonly Brush ToggleSwitchThumbBrush = new SolidBrush(DefaultColors.ForeGroundLight);
        }

        public static class QualeliaPens
        {
            public static readonly Pen ToggleSwitchBorderPen = new Pen(DefaultColors.DisabledDark);
        }

        static string GetSkinName(Skins skin)
        {
            // Example: Skins.QualeliaBlue gives "QualeliaBlue", Skins.Office_2013 gives "Office
            // 2013".
            return skin == Skins.Office_2013 ? "Office 2013" : skin.ToString();
        }

        /// <summary>
        /// Sets the skin every window uses by default; false when it could not be set.
        /// </summary>
        public static bool ApplyDefaultLookAndFeel(Skins skin)
        {
            try
            {
                // Form skins are enabled before the style is set, so window title bars take the
                // skin as well as client areas.
                SkinManager.EnableFormSkins();
                UserLookAndFeel.Default.SetSkinStyle(GetSkinName(skin));
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception from enabling or setting the skin ends up here. The program
                // carries on with the look it had.
                Logging.HandleSilent(ex, "FormSkinManager ApplyDefaultLookAndFeel");
                return false;
            }
        }

        /// <summary>
        /// Ribbons follow the default skin.
        /// </summary>
        public static void ApplyRibbonLookAndFeel()
        {
            UserLookAndFeel.Default.UseDefaultLookAndFeel = true;
        }

        /// <summary>
        /// Gives one DevExpress control its own skin.
        /// </summary>
        public static void ApplyLookAndFeel(Control control, Skins skin)
        {
            // Only the three DevExpress types checked in GetLookAndFeel carry a LookAndFeel; for
            // any other control this yields null and nothing changes.
            UserLookAndFeel lookAndFeel = GetLookAndFeel(control);
            if (lookAndFeel == null)
                return;
            // Detaches the control from UserLookAndFeel.Default, so a later
            // ApplyDefaultLookAndFeel no longer restyles it.
            lookAndFeel.UseDefaultLookAndFeel = false;
            lookAndFeel.SetSkinStyle(GetSkinName(skin));
        }

        /// <summary>
        /// The programs' text colour on every open window, or on one control.
        /// </summary>
        public static void ApplyQualeliaColors(Control control = null)
        {
            // With null, only forms open at this moment are coloured; forms opened later keep
            // their own ForeColor.
            if (control != null)
                control.ForeColor = DefaultColors.ForeGroundDark;
            else
                foreach (Form form in Application.OpenForms)
                    form.ForeColor = DefaultColors.ForeGroundDark;
        }

        static UserLookAndFeel GetLookAndFeel(Control control)
        {
            if (control is DevExpress.XtraEditors.BaseControl baseControl) return baseControl.LookAndFeel;
            if (control is DevExpress.XtraEditors.XtraUserControl userControl) return userControl.LookAndFeel;
            if (control is DevExpress.XtraEditors.XtraForm form) return form.LookAndFeel;
            return null;
        }

        /// <summary>
        /// Frees the brushes and pens at program end.
        /// </summary>
        public static void CleanupBitmaps()
        {
            // Disposes all six brushes and the single pen.
            QualeliaBrushes.ExhaustionBarForegroundLicensedBrush.Dispose();
            QualeliaBrushes.ExhaustionBarForegroundNotLicensedBrush.Dispose();
            QualeliaBrushes.ExhaustionBarValueBrush.Dispose();
            QualeliaBrushes.ToggleSwitchOnBrush.Dispose();
            QualeliaBrushes.ToggleSwitchOffBrush.Dispose();
            QualeliaBrushes.ToggleSwitchThumbBrush.Dispose();
            QualeliaPens.ToggleSwitchBorderPen.Dispose();
        }
    }
}
