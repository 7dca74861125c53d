/*
 * Exposes a ribbon page's visibility as a one-way bindable Visible property through BaseBinder,
 * setting the page only when the bound value differs from its current state.
 */
using DevExpress.XtraBars.Ribbon;

namespace qualelia.CaptureCAM.Util
{
    /// <summary>
    /// Binds a ribbon page's Visible state.
    /// </summary>
    [System.Reflection.Obfuscation]
    internal sealed class RibbonPageBinder : BaseBinder
    {
        RibbonPage page;

        public RibbonPageBinder(RibbonPage page)
        {
            // A missing page fails here, since Visible reads and writes it without checks.
            if (page == null)
                throw new System.Exception("Unreferenced RibbonPage received in RibbonPageBinder ctor");
            this.page = page;
        }

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public bool Visible
        {
            get { return page.Visible; }
            set
            {
                if (value ^ page.Visible)
                    page.Visible = value;
            }
        }

        public override void Dispose()
        {
            // The page reference is released before the base clears the bindings and raises
            // Disposed.
            page = null;
            base.Dispose();
        }
    }
}
