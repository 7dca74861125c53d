/*
 * Lets a view supply its pages, categories, application menu and quick-access items to a
 * DevExpress ribbon, attach to that ribbon and reactivate its active tab.
 */
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace qualelia.CaptureCAM.Controls
{
    interface IVisualRibbonProvider
    {
        RibbonPage[] Pages { get; }
        RibbonPageCategory[] PageCategories { get; }
        ApplicationMenu AppMenu { get; }
        bool AllowApplicationShutdown { get; }
        HashSet<BarItem> QuickAccessItems { get; }
        bool AllowQuickAccessCustomize { get; }
        void AttachRibbon(RibbonControl ribbon);
        void ReactivateActiveTab();
    }
}
