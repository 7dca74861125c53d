/*
 * Merges a full screen window's ribbon pages and categories into this ribbon and sends presses of
 * its move button to the window's StartMove. Only one handler is attached at a time. Attaching
 * first removes the previous handler's pages, categories and subscription, and passing null only
 * detaches.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace qualelia.CaptureCAM.Utility.Controls
{
    /// <summary>
    /// The ribbon of the Manager's windows. In a full screen window it shows the window's pages and
    /// categories, and its move button starts moving the window.
    /// </summary>
    public class RibbonControlEx : RibbonControl
    {
        private IFullScreen fullScreenHandler;

        public void AttachFullScreenHandler(IFullScreen handler)
        {
            // Without this, the old handler's pages would remain and a reused move button would be
            // subscribed twice.
            RemoveFullScreenHandler();
            if (handler == null)
                return;
            fullScreenHandler = handler;
            if (handler.Pages != null)
                Pages.AddRange(handler.Pages);
            if (handler.Categories != null)
                PageCategories.AddRange(handler.Categories);
            if (handler.MoveButton != null)
                handler.MoveButton.ItemPress += MoveButton_ItemPress;
        }

        public void RemoveFullScreenHandler()
        {
            if (fullScreenHandler == null)
                return;
            // Removal reads the handler's properties again, so it removes whatever they return
            // now.
            if (fullScreenHandler.MoveButton != null)
                fullScreenHandler.MoveButton.ItemPress -= MoveButton_ItemPress;
            if (fullScreenHandler.Categories != null)
                foreach (RibbonPageCategory category in fullScreenHandler.Categories)
                    PageCategories.Remove(category);
            if (fullScreenHandler.Pages != null)
                foreach (RibbonPage page in fullScreenHandler.Pages)
                    Pages.Remove(page);
            fullScreenHandler = null;
        }

        void MoveButton_ItemPress(object sender, ItemClickEventArgs e)
        {
            if (fullScreenHandler != null)
                fullScreenHandler.StartMove();
        }
    }
}
