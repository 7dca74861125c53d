/*
 * Lets any UserControl appear as a BarEditItem on a DevExpress bar. CustomBarRepository registers
 * a custom editor type whose painter renders the hosted control into a bitmap and draws it in the
 * item's bounds, while the in-place editor is never opened. When the hosted control implements
 * ICustomEditor, the repository mirrors its IsReady into the item's visibility and refreshes the
 * item on its invalidate requests. It also exposes the editor's Value as a two-way bindable
 * property through its own DataBindings and BindingContext. CustomBarRepositoryItem<T> creates the
 * hosted control and hooks these events; Dispose releases the control, item, tooltip and bindings.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using qualelia.CaptureCAM.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.General
{
    #region CustomBarRepository and friends
    [DevExpress.XtraEditors.Registrator.UserRepositoryItem("Register")]
    public abstract class CustomBarRepository : RepositoryItem, IBindableComponent
    {
        const string EditorName = "CustomBarItem";

        /// <summary>
        /// The static constructor registers the editor before first use of the type, so the editor
        /// name resolves to these classes.
        /// </summary>
        static CustomBarRepository()
        {
            Register();
        }

        public static void Register()
        {
            DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors.Add(
                new DevExpress.XtraEditors.Registrator.EditorClassInfo(EditorName, typeof(CustomBarEditor), typeof(CustomBarRepository),
                typeof(CustomBarViewInfo), new CustomBarPainter(), true));
        }

        public CustomBarRepository() : base()
        {
        }

        public override string EditorTypeName
        {
            get { return EditorName; }
        }

        #region Public properties
        public System.Windows.Forms.UserControl CustomControl { get; protected set; }
        public Color Background { get; set; }

        public BarEditItem EditItem
        {
            get { return bei; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Replaces any earlier bar item: the old one is disposed, and a new 200-pixel-wide item
        /// using this repository is created and returned through item. The result is always true.
        /// </summary>
        public bool RegisterBarEditItem(string caption, string tooltip, Image imgTooltip, out BarEditItem item)
        {
            if (bei != null)
            {
                bei.Dispose();
            }
            bei = new BarEditItem();
            bei.Edit = this;
            bei.EditWidth = 200;
            bei.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            bei.Caption = caption;
            bei.ShowingEditor += Bei_ShowingEditor;

            var edtCustom = CustomControl as ICustomEditor;
            if(edtCustom != null)
            {
                // A hosted control that is not an ICustomEditor keeps the item hidden. Otherwise
                // the item is visible only while IsReady, and Editor_IsReadyChanged keeps it in
                // step afterwards.
                bei.Visibility = edtCustom.IsReady ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
            else
            {
                bei.Visibility = BarItemVisibility.Never;
            }

            stt = new SuperToolTip();
            var sttargs = new SuperToolTipSetupArgs();
            sttargs.Title.Text = caption;
            sttargs.Title.Image = imgTooltip;
            sttargs.Contents.Text = tooltip;
            stt.Setup(sttargs);
            bei.SuperTip = stt;

            item = bei;

            return true;
        }
        private void Bei_ShowingEditor(object sender, ItemCancelEventArgs e)
        {
            // Cancelling every editor activation keeps the item display-only, so only the
            // painter's bitmap is shown.
            e.Cancel = true;
        }

        /// <summary>
        /// Must run after CustomControl is set; CustomBarRepositoryItem calls it from its
        /// constructor.
        /// </summary>
        protected void HookEditor()
        {
            var edtCustom = CustomControl as ICustomEditor;
            if (edtCustom != null)
            {
                edtCustom.IsReadyChanged += Editor_IsReadyChanged;
                edtCustom.OnInvalidateRequest += Editor_OnInvalidateRequest;
            }
        }

        private void Editor_OnInvalidateRequest(object sender, EventArgs e)
        {
            if(bei != null)
            {
                bei.Refresh();
            }
        }

        private void Editor_IsReadyChanged(object sender, bool e)
        {
            // Evaluates as (Visibility is Always) != e, so visibility is written only when it
            // actually differs from the new flag.
            if(bei != null && (bei.Visibility == BarItemVisibility.Always != e))
            {
                bei.Visibility = e ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Hides the base Dispose, so a call through this type goes straight to Dispose(true).
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //  unhook
                var edtCustom = CustomControl as ICustomEditor;
                // Handlers are removed before the hosted control is disposed and set to null.
                if (edtCustom != null)
                {
                    edtCustom.IsReadyChanged -= Editor_IsReadyChanged;
                    edtCustom.OnInvalidateRequest -= Editor_OnInvalidateRequest;
                }

                if (CustomControl != null)
                {
                    CustomControl.Dispose();
                    CustomControl = null;
                }

                if (bei != null)
                {
                    bei.ShowingEditor -= Bei_ShowingEditor;
                    bei.Dispose();
                    bei = null;
                }

                if (stt != null)
                {
                    stt.Dispose();
                    stt = null;
                }

                if (bindings != null)
                {
                    bindings.Clear();
                }
                ctx = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region IBindableComponent

        [Bindable(true, BindingDirection.TwoWay)]
        public int Value
        {
            get
            {
                var customEditor = CustomControl as ICustomEditor;
                if(customEditor == null)
                {
                    // Without an ICustomEditor the value reads as 0 and writes are ignored.
                    return 0;
                }
                return customEditor.Value;
            }
            set
            {
                var customEditor = CustomControl as ICustomEditor;
                // Writing the current value is skipped, so a binding echo does not run the
                // editor's setter again.
                if (customEditor != null && customEditor.Value != value)
                {
                    customEditor.Value = value;
                }
            }
        }

        /// <summary>
        /// Forwards a named integer, such as ExhaustionBar's MaxValue, to the hosted editor;
        /// nothing happens for other controls.
        /// </summary>
        public void SetNumValue(string propName, int value)
        {
            var customEditor = CustomControl as ICustomEditor;
            if (customEditor != null)
            {
                customEditor.SetPropValueInt(propName, value);
            }
        }

        private BindingContext ctx;
        private ControlBindingsCollection bindings;
        private BarEditItem bei;
        private SuperToolTip stt;

        public ControlBindingsCollection DataBindings
        {
            // Created on first access, with this repository as the bound component.
            get { return bindings ?? (bindings = new ControlBindingsCollection(this)); }
        }

        public BindingContext BindingContext
        {
            // A BindingContext is created on first access unless one has been assigned.
            get { return ctx ?? (ctx = new BindingContext()); }
            set { ctx = value; }
        }
        #endregion
    }

    public class CustomBarRepositoryItem<T> : CustomBarRepository where T : System.Windows.Forms.UserControl
    {
        public CustomBarRepositoryItem(Func<T> controlCreator) : base()
        {
            try
            {
                // Without a creator, T needs a public parameterless constructor. Any failure,
                // including one thrown by the creator, is rethrown wrapped with T's name.
                if (controlCreator == null)
                    CustomControl = (UserControl)Activator.CreateInstance(typeof(T));
                else
                    CustomControl = (UserControl)controlCreator();
                HookEditor();
            }
            catch(Exception e)
            {
                throw new Exception(string.Format("Error occured while creating control for type <<{0}>>", typeof(T)), e);
            } 
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
    #endregion
    #region CustomBarEditor and friends
    public class CustomBarEditor : BaseEdit
    {
        public CustomBarEditor() : base() { }
    }

    public class CustomBarViewInfo : BaseEditViewInfo
    {
        public CustomBarViewInfo(RepositoryItem item) : base(item) { }
    }

    public class CustomBarPainter : DevExpress.XtraEditors.Drawing.BaseEditPainter
    {
        public CustomBarPainter() : base() { }

        public override void Draw(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info)
        {
            base.Draw(info);
            if (info.ViewInfo == null)
                return;
            CustomBarViewInfo vi = info.ViewInfo as CustomBarViewInfo;
            if (vi.Item == null)
                return;
            var item = vi.Item as CustomBarRepository;
            // Each paint resizes the hosted control to the item's bounds, applies Background as
            // its back color, renders it into a temporary bitmap, and copies that bitmap to the
            // item's location.
            item.CustomControl.Bounds = info.Bounds;
            item.CustomControl.BackColor = item.Background;
            using (Bitmap b = new Bitmap(info.Bounds.Width, info.Bounds.Height))
            {
                item.CustomControl.DrawToBitmap(b, new System.Drawing.Rectangle(0, 0, b.Width, b.Height));

                info.Graphics.DrawImage(b, info.Bounds.Location);
            }
        }
    }
    #endregion
}
