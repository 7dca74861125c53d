/*
 * Exposes a ribbon page category's visibility as a one-way bindable Visible property, so WinForms
 * bindings set through BaseBinder can show and hide it. When a binding shows the category and
 * InitRibbonAutoSelect has supplied a ribbon, the binder also selects a page: the selector's page,
 * or else the category's first visible page. Dispose drops the references before the base clears
 * the bindings.
 */
using System;
using System.Linq;
using DevExpress.XtraBars.Ribbon;

namespace qualelia.CaptureCAM.Util
{
    /// <summary>
    /// Binds a ribbon page category's Visible state. Once attached to the ribbon, a category that
    /// becomes visible gets selected: the page the selector returns, else its first visible page.
    /// </summary>
    [System.Reflection.Obfuscation]
    internal sealed class RibbonCategoryVisibilityBinder : BaseBinder
    {
        RibbonPageCategory category;
        RibbonControl ribbon;
        Func<RibbonPage> pageSelector;

        public RibbonCategoryVisibilityBinder(RibbonPageCategory category)
        {
            if (category == null)
                throw new System.Exception("Unreferenced RibbonPageCategory received in RibbonCategoryVisibilityBinder ctor");
            this.category = category;
        }

        /// <summary>
        /// Until this is called, ribbon is null and showing the category selects no page.
        /// </summary>
        public void InitRibbonAutoSelect(RibbonControl ribbon, Func<RibbonPage> pageSelector)
        {
            this.ribbon = ribbon;
            this.pageSelector = pageSelector;
        }

        [System.ComponentModel.Bindable(System.ComponentModel.BindableSupport.Yes, System.ComponentModel.BindingDirection.OneWay)]
        public bool Visible
        {
            get { return category.Visible; }
            set
            {
                // The XOR is true only when the value differs, so pushing the same value again
                // neither touches the category nor reselects a page.
                if (value ^ category.Visible)
                {
                    category.Visible = value;
                    if (value && ribbon != null)
                    {
                        RibbonPage page = pageSelector != null ? pageSelector() : null;
                        // The selector may be missing or may return null; then the first visible
                        // page of the category is used.
                        if (page == null)
                            page = category.Pages.Cast<RibbonPage>().FirstOrDefault(p => p.Visible);
                        // A category with no visible page leaves the ribbon's selection as it is.
                        if (page != null)
                            ribbon.SelectedPage = page;
                    }
                }
            }
        }

        public override void Dispose()
        {
            // References are released before the base clears the bindings and raises Disposed.
            category = null;
            ribbon = null;
            pageSelector = null;
            base.Dispose();
        }
    }
}
