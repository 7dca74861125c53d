/*
 * Adapts a DevExpress button-edit editor to the ribbon item interface. The group item wraps the
 * BarEditItem and creates one child per repository button, and each child exposes one EditorButton
 * as a ribbon item. A child supports caption tooltips, images, visibility, enabled state and click
 * handlers. Its value, check-state and child members do nothing and return false or null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using qualelia.CaptureCAM;

namespace qualelia.View.velveNor
{
    public class DevExpressRibbonButtonGroup : DevExpressRibbonItem<BarEditItem>
    {
        public ICamViewRibbonItem[] Buttons { get; private set; }

        public DevExpressRibbonButtonGroup(BarEditItem bei, ICamViewRibbonItem group, RepositoryItemButtonEdit rep, ICamViewRibbonButtonGroupProps props)
            : base(bei, null, group, props.BarItemId)
        {
            RepItem = rep;

            // Buttons and ButtonProps are paired by index, so ButtonProps needs at least as many
            // entries as rep.Buttons. Each child registers itself with this group through AddChild
            // in its constructor.
            Buttons = new ICamViewRibbonItem[rep.Buttons.Count];
            for (int i = 0; i < rep.Buttons.Count; i++)
            {
                var devexBtn = new DevExpressEditorButton(rep.Buttons[i], props.ButtonProps[i].Caption, this);
                devexBtn.Properties = props.ButtonProps[i];
                Buttons[i] = devexBtn;
            }
        }
    }

    public class DevExpressEditorButton : ICamViewRibbonItem
    {
        public Guid Id { get; private set; }
        private string _caption = string.Empty;

        public string Caption
        {
            get { return _caption; }
            // A new caption rebuilds the super tooltip as bold HTML text. The constructor writes
            // the field directly, so no tooltip exists until the caption first changes.
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    if (editorButton != null)
                    {
                        var superTipSetup = new SuperToolTipSetupArgs();
                        superTipSetup.Contents.Text = "<b>" + value + "</b>";
                        superTipSetup.AllowHtmlText = DefaultBoolean.True;
                        editorButton.SuperTip.Setup(superTipSetup);
                    }
                }
            }
        }

        public ICamViewRibbonItem[] Children { get { return null; } }
        public ICamViewRibbonItem Parent { get; private set; }

        /// <summary>
        /// Every instance returns this same value rather than an id of its own.
        /// </summary>
        public int BarItemId { get { return 1000; } }

        private EditorButton editorButton;
        public EditorButton Item
        {
            get { return editorButton; }
            private set { editorButton = value; }
        }

        public ICamViewRibbonButtonProps Properties { get; set; }

        public DevExpressEditorButton(EditorButton btn, string caption, ICamViewRibbonItem parent)
        {
            Item = btn;
            // Each instance gets a fresh Guid as its identity.
            Id = Guid.NewGuid();
            _caption = caption;
            Parent = parent;
            if (parent != null)
                parent.AddChild(this);
        }

        public bool Enabled
        {
            get
            {
                // With no underlying button the item reads as disabled and hidden, and the setters
                // do nothing.
                return editorButton == null ? false : editorButton.Enabled;
            }
            set
            {
                // XOR is true only when the two values differ, so an unchanged value is never
                // written.
                if (editorButton != null && editorButton.Enabled ^ value) // if Values are different
                {
                    editorButton.Enabled = value;
                }
            }
        }

        public void AddChild(ICamViewRibbonItem child)
        { }

        public void SetValue(object value)
        { }

        public object GetValue()
        {
            return null;
        }

        public void SetImage(Image img)
        {
            if (editorButton != null)
                editorButton.Image = img;
        }

        public ICamViewRibbonItem GetChild(string caption)
        {
            return null;
        }

        public bool SetCheckItemCheckedState(int index, bool isChecked, bool allowMultipleSelect, bool allowNoSelect)
        {
            return false;
        }

        public bool? GetCheckItemCkeckedState(int index)
        {
            return null;
        }

        public void Show()
        {
            if (editorButton != null)
                editorButton.Visible = true;

        }

        public void Hide()
        {
            if (editorButton != null)
                editorButton.Visible = false;
        }

        public bool IsVisible
        {
            get
            {
                return editorButton == null ? false : editorButton.Visible;
            }
        }

        public void AddButtonHandler(EventHandler handler)
        {
            // Without a button the handler is not attached, and RemoveButtonHandler has nothing to
            // detach either.
            if (editorButton == null)
                return;
            editorButton.Click += handler;
        }

        public void RemoveButtonHandler(EventHandler handler)
        {
            if (editorButton == null)
                return;
            editorButton.Click -= handler;
        }

        public void AddEditValueChangedHandler(CamviewRibbonEditValueChanged handler)
        { }

        public void RemoveEditValueChangedHandler(CamviewRibbonEditValueChanged handler)
        { }

        public void AddCheckgroupItemChangedHandler(CamviewRibbonCheckGroupItemCheckChanged handler)
        {
        }

        public void RemoveCheckgroupItemChangedHandler(CamviewRibbonCheckGroupItemCheckChanged handler)
        {
        }

        #region IDisposable

        public void Dispose()
        {

        }

        #endregion

        #region IEquatable<ICamViewRibbonItem>

        /// <summary>
        /// Items are equal when their captions match ignoring case, so "Play" equals "PLAY". A null
        /// or empty caption on the other side never matches, not even an empty one here.
        /// </summary>
        public bool Equals(ICamViewRibbonItem other)
        {
            if (other == null)
                return false;
            return Equals(other.Caption);
        }

        public bool Equals(string other)
        {
            if (string.IsNullOrEmpty(other))
                return false;
            return string.Equals(Caption, other, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
