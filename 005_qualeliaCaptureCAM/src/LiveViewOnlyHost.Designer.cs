using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.Utils;

namespace qualelia.CaptureCAM
{
    partial class LiveViewOnlyHost
    {
        private System.ComponentModel.IContainer components = null;
        private qualelia.CaptureCAM.Utility.Controls.RibbonControlEx ribbonFullScreen;
        private BarButtonItem bbiExit;
        private RibbonPage rpHome;
        private RibbonPageGroup rpgWindow;
        private BarButtonItem bbiMove;
        private RibbonPageGroup rpgScreen;
        private BarButtonItem bbiMinimize;
        private BarButtonItem bbiNormalView;
        private BarButtonItem bbiMaximize;
        private BarButtonItem bbiSpread;
        private BarButtonItem bbiToMonitor;
        private PopupMenu mnuMonitors;
        private ImageCollection icRibbonSmall;
        private ImageCollection icRibbonLarge;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiveViewOnlyHost));
            this.ribbonFullScreen = new qualelia.CaptureCAM.Utility.Controls.RibbonControlEx();
            this.icRibbonSmall = new DevExpress.Utils.ImageCollection(this.components);
            this.bbiExit = new DevExpress.XtraBars.BarButtonItem();
            this.bbiMove = new DevExpress.XtraBars.BarButtonItem();
            this.bbiMinimize = new DevExpress.XtraBars.BarButtonItem();
            this.bbiNormalView = new DevExpress.XtraBars.BarButtonItem();
            this.bbiMaximize = new DevExpress.XtraBars.BarButtonItem();
            this.bbiSpread = new DevExpress.XtraBars.BarButtonItem();
            this.bbiToMonitor = new DevExpress.XtraBars.BarButtonItem();
            this.mnuMonitors = new DevExpress.XtraBars.PopupMenu(this.components);
            this.icRibbonLarge = new DevExpress.Utils.ImageCollection(this.components);
            this.rpHome = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgScreen = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgWindow = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            ((System.ComponentModel.ISupportInitialize)(this.ribbonFullScreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuMonitors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonLarge)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbonFullScreen
            // 
            // 
            // bbiExpandCollapse
            // 
            this.ribbonFullScreen.ExpandCollapseItem.Id = 0;
            this.ribbonFullScreen.Images = this.icRibbonSmall;
            this.ribbonFullScreen.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonFullScreen.ExpandCollapseItem,
            this.bbiExit,
            this.bbiMove,
            this.bbiMinimize,
            this.bbiNormalView,
            this.bbiMaximize,
            this.bbiSpread,
            this.bbiToMonitor});
            this.ribbonFullScreen.LargeImages = this.icRibbonLarge;
            resources.ApplyResources(this.ribbonFullScreen, "ribbonFullScreen");
            this.ribbonFullScreen.MaxItemId = 11;
            this.ribbonFullScreen.Name = "ribbonFullScreen";
            this.ribbonFullScreen.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpHome});
            // 
            // icRibbonSmall
            // 
            this.icRibbonSmall.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRibbonSmall.ImageStream")));
            // 
            // bbiExit
            // 
            resources.ApplyResources(this.bbiExit, "bbiExit");
            this.bbiExit.Id = 1;
            this.bbiExit.ImageIndex = 6;
            this.bbiExit.LargeImageIndex = 6;
            this.bbiExit.Name = "bbiExit";
            this.bbiExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExit_ItemClick);
            // 
            // bbiMove
            // 
            resources.ApplyResources(this.bbiMove, "bbiMove");
            this.bbiMove.Id = 2;
            this.bbiMove.ImageIndex = 3;
            this.bbiMove.LargeImageIndex = 3;
            this.bbiMove.Name = "bbiMove";
            // 
            // bbiMinimize
            // 
            resources.ApplyResources(this.bbiMinimize, "bbiMinimize");
            this.bbiMinimize.Id = 3;
            this.bbiMinimize.ImageIndex = 4;
            this.bbiMinimize.LargeImageIndex = 4;
            this.bbiMinimize.Name = "bbiMinimize";
            this.bbiMinimize.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiMinimize_ItemClick);
            // 
            // bbiNormalView
            // 
            resources.ApplyResources(this.bbiNormalView, "bbiNormalView");
            this.bbiNormalView.Id = 4;
            this.bbiNormalView.ImageIndex = 0;
            this.bbiNormalView.LargeImageIndex = 0;
            this.bbiNormalView.Name = "bbiNormalView";
            this.bbiNormalView.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiNormalView_ItemClick);
            // 
            // bbiMaximize
            // 
            resources.ApplyResources(this.bbiMaximize, "bbiMaximize");
            this.bbiMaximize.Id = 5;
            this.bbiMaximize.ImageIndex = 5;
            this.bbiMaximize.LargeImageIndex = 5;
            this.bbiMaximize.Name = "bbiMaximize";
            this.bbiMaximize.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiMaximize_ItemClick);
            // 
            // bbiSpread
            // 
            resources.ApplyResources(this.bbiSpread, "bbiSpread");
            this.bbiSpread.Id = 6;
            this.bbiSpread.ImageIndex = 1;
            this.bbiSpread.LargeImageIndex = 1;
            this.bbiSpread.Name = "bbiSpread";
            this.bbiSpread.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSpread_ItemClick);
            // 
            // bbiToMonitor
            // 
            this.bbiToMonitor.ActAsDropDown = true;
            this.bbiToMonitor.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;            
            resources.ApplyResources(this.bbiToMonitor, "bbiToMonitor");
            this.bbiToMonitor.DropDownControl = this.mnuMonitors;
            this.bbiToMonitor.Id = 8;
            this.bbiToMonitor.ImageIndex = 2;
            this.bbiToMonitor.LargeImageIndex = 2;
            this.bbiToMonitor.Name = "bbiToMonitor";
            // 
            // mnuMonitors
            // 
            this.mnuMonitors.Name = "mnuMonitors";
            this.mnuMonitors.Ribbon = this.ribbonFullScreen;
            // 
            // icRibbonLarge
            // 
            resources.ApplyResources(this.icRibbonLarge, "icRibbonLarge");
            this.icRibbonLarge.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRibbonLarge.ImageStream")));
            // 
            // rpHome
            // 
            this.rpHome.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgScreen,
            this.rpgWindow});
            this.rpHome.Name = "rpHome";
            resources.ApplyResources(this.rpHome, "rpHome");
            // 
            // rpgScreen
            // 
            this.rpgScreen.ItemLinks.Add(this.bbiNormalView);
            this.rpgScreen.ItemLinks.Add(this.bbiSpread);
            this.rpgScreen.ItemLinks.Add(this.bbiToMonitor);
            this.rpgScreen.Name = "rpgScreen";
            resources.ApplyResources(this.rpgScreen, "rpgScreen");
            // 
            // rpgWindow
            // 
            this.rpgWindow.ItemLinks.Add(this.bbiMove);
            this.rpgWindow.ItemLinks.Add(this.bbiMinimize);
            this.rpgWindow.ItemLinks.Add(this.bbiMaximize);
            this.rpgWindow.ItemLinks.Add(this.bbiExit);
            this.rpgWindow.Name = "rpgWindow";
            resources.ApplyResources(this.rpgWindow, "rpgWindow");
            // 
            // LiveViewOnlyHost
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonFullScreen);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "LiveViewOnlyHost";
            ((System.ComponentModel.ISupportInitialize)(this.ribbonFullScreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuMonitors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonLarge)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
