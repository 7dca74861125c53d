/*
 * Extends an accordion element with a read-only mode. Setting Readonly swaps in ReadonlyImage and
 * builds a SuperToolTip from ReadonlyTooltipTitle and ReadonlyTooltipContent; clearing it removes
 * the image and tears the tooltip down. The private attach and detach helpers own the single
 * sttReadonly instance, and the tooltip setters, the Readonly setter and Dispose all go through
 * them. While read-only, SetExpanded ignores requests, so the element's expanded state stays as it
 * was.
 */
using DevExpress.Utils;
using DevExpress.XtraBars.Navigation;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.General
{
    /// <summary>
    /// This class is Derived from AccordionControlElement.
    /// It has own properties like Readonly, ReadonlyImage(when Readonly is set, the image will automatically be set),
    /// ReadonlyTooltipTitel and ReadonlyTooltipString(when Readonly is set, these Strings will automatically be taken as tooltip)
    /// </summary>
    class AccordionControlElementEx : AccordionControlElement
    {
        /// <summary>
        /// Tooltip that exists only while read-only and is null otherwise; AttachReadonlyTooltip
        /// creates it and DetachReadonlyTooltip disposes it.
        /// </summary>
        private SuperToolTip sttReadonly;
        private bool _readonly = false;
        private Image _readonlyImage;
        private string _readonlyTooltipTitle;
        private string _readonlyTooltipContent;


        #region properties
        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public bool Readonly
        {
            get { return _readonly; }
            set
            {
                // Turning read-only off sets Image to null rather than restoring an earlier image,
                // so any image assigned outside this property is lost.
                _readonly = value;
                if (value)
                {
                    this.Image = _readonlyImage;
                    AttachReadonlyTooltip();
                }
                else
                {
                    this.Image = null;
                    DetachReadonlyTooltip();
                }
            }
        }
        public Image ReadonlyImage
        {
            get { return _readonlyImage; }
            set
            {
                // The image is pushed to the element only while read-only; otherwise it is stored
                // until Readonly becomes true. The tooltip keeps the image it was built with until
                // a title or content change, or toggling Readonly, rebuilds it.
                if (_readonlyImage != value)
                {
                    _readonlyImage = value;
                    if (_readonly)
                        this.Image = value;
                }
            }
        }

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public string ReadonlyTooltipTitle
        {
            get { return _readonlyTooltipTitle; }
            set
            {
                if (_readonlyTooltipTitle != value)
                {
                    _readonlyTooltipTitle = value;
                    // Rebuilding does nothing harmful when not read-only, because
                    // AttachReadonlyTooltip detaches and then creates nothing.
                    AttachReadonlyTooltip();
                }
            }
        }

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public string ReadonlyTooltipContent
        {
            get { return _readonlyTooltipContent; }
            set
            {
                if (_readonlyTooltipContent != value)
                {
                    _readonlyTooltipContent = value;
                    AttachReadonlyTooltip();
                }
            }
        }
        #endregion


        #region private functions

        private void AttachReadonlyTooltip()
        {
            // Detaching first disposes any previous tooltip, so repeated calls from the setters
            // never leave more than one instance alive.
            DetachReadonlyTooltip();

            if (_readonly)
            {
                sttReadonly = new SuperToolTip();
                var sttargs = new SuperToolTipSetupArgs();
                // HTML is off, so the title and content text are shown literally.
                sttargs.AllowHtmlText = DevExpress.Utils.DefaultBoolean.False;
                sttargs.Title.Text = ReadonlyTooltipTitle;
                sttargs.Title.Image = ReadonlyImage;
                sttargs.Contents.Text = ReadonlyTooltipContent;
                sttReadonly.Setup(sttargs);

                this.SuperTip = sttReadonly;
            }
        }

        private void DetachReadonlyTooltip()
        {
            if (sttReadonly != null)
            {
                // The element's SuperTip is cleared before the tooltip is disposed, so the element
                // never holds a disposed tooltip.
                this.SuperTip = null;
                sttReadonly.Dispose();
                sttReadonly = null;
            }
        }
        #endregion

        protected override void SetExpanded(bool value, bool shouldRunAnimation)
        {
            // While read-only, expand and collapse requests are dropped, and the element stays as
            // it was when Readonly was set.
            if(!_readonly)
                base.SetExpanded(value, shouldRunAnimation);
        }

        // implementation of IDisposable
        protected override void Dispose(bool disposing)
        {
            DetachReadonlyTooltip();
            base.Dispose(disposing);
        }
    }
}
