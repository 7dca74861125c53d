/*
 * Shows a dialog in which the user picks a server from a grid of discovered servers or types an
 * address, and checks the address against the server before the dialog closes with OK. On load a
 * CCDiscoveryWorker is created and this form subscribes as IDiscoveryHandler; live add and remove
 * callbacks update the grid, and the Search button runs a full search on a task whose continuation
 * replaces the grid contents. UI state lives in form properties that raise change notifications
 * and drive control bindings. Methods reached from background threads route UI work through
 * SafeInvoke, and searchServersLock serializes list changes. Two ManualResetEvents let Dispose
 * wait for a running search or validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraGrid.Columns;

using qualelia.CaptureCAM.Interfaces;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Forms
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    public class ServerBrowseForm : BaseQualeliaDxForm, IDiscoveryHandler
    {
        #region properties binding names
        /// <summary>
        /// Binding names for InitFormBindings and RaisePropertyChanged; each must equal a public
        /// property name exactly, spelling included, or the binding will not find its property and
        /// that control will not follow its state.
        /// </summary>
        private const string ServerAddressPropName = "ServerAddress";
        private const string IsSearchingServersPropName = "IsSearchingServers";
        private const string CanSearchServersPropName = "CanSearchServers";
        private const string HasSearchServersFeedbackToShowPropName = "HasSearchServersFeedbackToShow";
        private const string FeedbackSearchServersPropName = "FeedbackSearchServers";
        private const string FeedbackAddressValidationPropName = "FeedbackAddressValidation";
        private const string HasAddressValidationFeedbackToShowPropName = "HasAddressValidationFeedbackToShow";
        private const string IsAddressValidatingPropName = "IsAddressValidating";
        private const string EnableAdressInputPropName = "EnableAdressInput";
        private const string ShowOkButtonPropName = "ShowOkButton";
        #endregion

        /// <summary>
        /// Gap in pixels between the icon and the text of the feedback tooltip content item.
        /// </summary>
        private const int SuperTipImageTextDistance = 5;
        /// <summary>
        /// Passed as SuperTip.MaxWidth together with FixedTooltipWidth in SetSuperToolTip.
        /// </summary>
        private const int SuperTipMaxWidth = 35;

        /// <summary>
        /// Both events start signalled, so Dispose does not wait when no search or validation was
        /// ever started. evSearch is reset in SearchServers and set when the search continuation
        /// ends; evValidation is reset inside ValidateHost and set in OnServerValidated.
        /// </summary>
        private ManualResetEvent evSearch = new ManualResetEvent(true);
        private ManualResetEvent evValidation = new ManualResetEvent(true);

        /// <summary>
        /// The list behind the grid. Every add, remove and clear goes through this BindingList so
        /// the grid, fed by bsServers, sees each change; these changes run on the UI path of
        /// SafeInvoke.
        /// </summary>
        private BindingList<CCDiscoverdServer> discoveredServers;
        private BindingSource bsServers;

        private CCDiscoveryWorker discoveryWorker;
        /// <summary>
        /// Recreated for each Search click; its token is passed to the search task and cancelled by
        /// Dispose.
        /// </summary>
        private CancellationTokenSource ctsSearchServers;
        /// <summary>
        /// Taken around changes to discoveredServers and the searching flag, both by button-driven
        /// searches and by worker callbacks.
        /// </summary>
        private object searchServersLock = new object();

        /// <summary>
        /// Row picked by the last mouse-up in the grid; gridViewServers_DoubleClick relies on it.
        /// </summary>
        private CCDiscoverdServer selectedServer;
        /// <summary>
        /// Pixel distance on Y below which a mouse-up is treated as the same click as the previous
        /// one. For example, a previous mouse-up at Y=40 and a new one at Y=50 differ by 10, which
        /// is under 15, so the second is ignored.
        /// </summary>
        private const int MinVertClickDelta = 15;
        /// <summary>
        /// Point.Empty means no click yet, so the first mouse-up is always handled.
        /// </summary>
        private Point prevMouseUpLocation = Point.Empty;

        /// <summary>
        /// Set first in Dispose so a search continuation that finishes afterwards only signals
        /// evSearch and does not touch the disposed controls.
        /// </summary>
        private bool bDisposing;

        #region designer fields
        private System.ComponentModel.IContainer components;
        private qualelia.CaptureCAM.Utility.FormHeaderControl FormHeader;
        private DevExpress.XtraEditors.SimpleButton btnSearch;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.TextEdit txtAddress;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraGrid.GridControl gridServers;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewServers;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnHostName;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnIp4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnIp6;
        private DevExpress.XtraEditors.MarqueeProgressBarControl marqueeServerSearching;
        private DevExpress.Utils.ImageCollection imgCollection;
        private DevExpress.XtraEditors.LabelControl lblServerAddressFeedback;
        private System.Windows.Forms.ErrorProvider errServerAddress;
        private System.Windows.Forms.PictureBox pbValidating;
        private System.Windows.Forms.BindingSource serverBrowseFormBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnPort;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnVersion;
        private qualelia.CaptureCAM.Utility.FormHeaderControl formHeaderControl1;
        private DevExpress.XtraLayout.LayoutControl layout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemValidating;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemServerAddressFeedback;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemOk;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCancel;
        private DevExpress.XtraEditors.PanelControl panelFeedback;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemFeedbackPanel;
        private DevExpress.XtraEditors.LabelControl lblFeedback;
        #endregion

        #region form properties
        private string _serverAddress;
        public string ServerAddress
        {
            get { return _serverAddress; }
            set
            {
                // Null becomes empty and whitespace is trimmed, so "  host1 " is stored as
                // "host1", and setting "host1" again changes nothing and raises no events.
                string address = value?.Trim() ?? string.Empty;

                if(_serverAddress != address)
                {
                    // A new address clears the error icon and the validation message left by an
                    // earlier check, which makes ShowOkButton true again for a non-empty address.
                    errServerAddress.SetError(txtAddress, string.Empty);
                    _serverAddress = address;
                    FeedbackAddressValidation = string.Empty;
                    RaisePropertyChanged(ServerAddressPropName);
                    RaisePropertyChanged(ShowOkButtonPropName);
                } 
            }
        }

        private bool _isSearchingServers = false;
        public bool IsSearchingServers
        {
            get { return _isSearchingServers; }
            set
            {
                // XOR is true only when the new value differs from the stored one, so
                // notifications fire only on a real change.
                if (_isSearchingServers ^ value)
                {
                    _isSearchingServers = value;
                    RaisePropertyChanged(IsSearchingServersPropName);
                    RaisePropertyChanged(CanSearchServersPropName);
                }
            }
        }

        /// <summary>
        /// Bound to btnSearch.Enabled. It has no field of its own; the IsSearchingServers setter
        /// raises its change notice.
        /// </summary>
        public bool CanSearchServers
        {
            get { return !_isSearchingServers; }
        }

        /// <summary>
        /// The search continuation runs on a pool thread. When SafeInvoke reports it marshalled the
        /// call, this method returns, and the assignment below is reached only on the path where it
        /// was not marshalled.
        /// </summary>
        private void SetIsSearchingServersSafe(bool bIsSearchingServers)
        {
            bool bInvoked;
            this.SafeInvoke(new Action<bool>(SetIsSearchingServersSafe), out bInvoked, bIsSearchingServers);
            if (bInvoked)
                return;

            IsSearchingServers = bIsSearchingServers;
        }


        private string _feedbackSearchServers = string.Empty;
        public string FeedbackSearchServers
        {
            get { return _feedbackSearchServers; }
            set
            {
                if (_feedbackSearchServers != value)
                {
                    _feedbackSearchServers = value;
                    RaisePropertyChanged(HasSearchServersFeedbackToShowPropName);
                    RaisePropertyChanged(FeedbackSearchServersPropName);
                }
            }
        }

        /// <summary>
        /// Bound to lblFeedback.Visible, so an empty FeedbackSearchServers hides the label.
        /// </summary>
        public bool HasSearchServersFeedbackToShow
        {
            get { return !string.IsNullOrEmpty(this._feedbackSearchServers); }
        }

        private string _feedbackAddressValidation = string.Empty;
        public string FeedbackAddressValidation
        {
            get { return _feedbackAddressValidation; }
            set
            {
                if (_feedbackAddressValidation != value)
                {
                    _feedbackAddressValidation = value;
                    RaisePropertyChanged(FeedbackAddressValidationPropName);
                    RaisePropertyChanged(HasAddressValidationFeedbackToShowPropName);
                }
            }
        }

        /// <summary>
        /// Bound to the ContentVisible of the address feedback layout item.
        /// </summary>
        public bool HasAddressValidationFeedbackToShow
        {
            get { return !string.IsNullOrEmpty(this._feedbackAddressValidation); }
        }

        private bool _isAddressValidating = false;
        public bool IsAddressValidating
        {
            get { return _isAddressValidating; }
            set
            {
                if (_isAddressValidating ^ value)
                {
                    _isAddressValidating = value;
                    RaisePropertyChanged(IsAddressValidatingPropName);
                    RaisePropertyChanged(EnableAdressInputPropName);
                    RaisePropertyChanged(ShowOkButtonPropName);
                }
            }
        }

        /// <summary>
        /// Bound to txtAddress.Enabled, so the address cannot be edited while a validation task
        /// runs.
        /// </summary>
        public bool EnableAdressInput
        {
            get { return !_isAddressValidating; }
        }

        /// <summary>
        /// Bound to btnOk.Enabled. While validating, the feedback holds the "validating" text, so
        /// OK stays disabled until that text is cleared on success or replaced by an error.
        /// </summary>
        public bool ShowOkButton
        {
            get { return !string.IsNullOrEmpty(this._serverAddress) && string.IsNullOrEmpty(this._feedbackAddressValidation); }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first because the error provider, grid and bindings set up
        /// afterwards use the controls it creates. Discovery begins later, in OnLoad.
        /// </summary>
        public ServerBrowseForm() : base("ServerBrowseForm")
        {
            InitializeComponent();

            this.Icon = TreeImages.GetIcon(TreeImageIndex.ServerAdd);
            this.marqueeServerSearching.Text = Properties.Resources.DiscoverServer_Loading;

            this.InitErrorProvider();
            this.InitGrid();
            this.InitFormBindings();
        }

        #region private methods

        /// <summary>
        /// Shows the address error icon to the right of txtAddress, 2 pixels away, blinking while
        /// an error is set.
        /// </summary>
        private void InitErrorProvider()
        {
            errServerAddress.SetIconAlignment(txtAddress, ErrorIconAlignment.MiddleRight);
            errServerAddress.SetIconPadding(txtAddress, 2);
            errServerAddress.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;
        }

        /// <summary>
        /// Chain of BindingList, then BindingSource, then grid. The grid column FieldNames
        /// (HostName, IpAddressV4, IpAddressV6, PortNr, Version) must exist on CCDiscoverdServer.
        /// </summary>
        private void InitGrid()
        {
            discoveredServers = new BindingList<CCDiscoverdServer>();
            this.bsServers = new BindingSource();
            bsServers.DataSource = discoveredServers;
            this.gridServers.DataSource = this.bsServers;
        }

        /// <summary>
        /// Each binding reads a form property by name and updates when that property's change
        /// notice is raised through RaisePropertyChanged.
        /// </summary>
        private void InitFormBindings()
        {
            layout.UseLocalBindingContext = true; //for data bindings to work

            // data binding to TextEdit
            this.txtAddress.DataBindings.Add("Text", this, ServerAddressPropName, false, DataSourceUpdateMode.OnPropertyChanged);
            this.txtAddress.DataBindings.Add("Enabled", this, EnableAdressInputPropName, false, DataSourceUpdateMode.OnPropertyChanged);

            //bindings to layotus items
            this.layoutItemValidating.DataBindings.Add("ContentVisible", this, IsAddressValidatingPropName, false, DataSourceUpdateMode.OnPropertyChanged);
            this.layoutItemServerAddressFeedback.DataBindings.Add("ContentVisible", this, HasAddressValidationFeedbackToShowPropName, false, DataSourceUpdateMode.OnPropertyChanged);
            //binding2 to labels
            this.lblServerAddressFeedback.DataBindings.Add("Text", this, FeedbackAddressValidationPropName, false, DataSourceUpdateMode.OnPropertyChanged);

            this.marqueeServerSearching.DataBindings.Add("Visible", this, IsSearchingServersPropName, false, DataSourceUpdateMode.OnPropertyChanged);

            this.lblFeedback.DataBindings.Add("Visible", this, HasSearchServersFeedbackToShowPropName, false, DataSourceUpdateMode.OnPropertyChanged);
            this.lblFeedback.DataBindings.Add("Text", this, FeedbackSearchServersPropName, false, DataSourceUpdateMode.OnPropertyChanged);

            this.btnSearch.DataBindings.Add("Enabled", this, CanSearchServersPropName, false, DataSourceUpdateMode.OnPropertyChanged); ;

            this.btnOk.DataBindings.Add("Enabled", this, ShowOkButtonPropName, false, DataSourceUpdateMode.OnPropertyChanged); ;
        }

        /// <summary>
        /// Starts discovery once the form is loading, after the constructor has set up bindings.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.StartServerWatching();
        }

        /// <summary>
        /// After layout has sized the buttons, pins the OK item to exactly the Cancel item's width,
        /// because MinSize and MaxSize are set to the same value.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            layoutControlItemOk.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItemOk.MinSize = new Size(layoutControlItemCancel.Width, layoutControlItemOk.MinSize.Height);
            layoutControlItemOk.MaxSize = new Size(layoutControlItemCancel.Width, layoutControlItemOk.MinSize.Height);
        }

        /// <summary>
        /// Runs a full search in the background. It returns early while discoveryWorker is null,
        /// that is, before StartServerWatching has created it.
        /// </summary>
        private void SearchServers()
        {
            if (discoveryWorker == null)
                return;

            try
            {
                // Reset before any work so Dispose waits for the continuation to finish.
                evSearch.Reset();

                using (var l = this.searchServersLock.AcquireLock())
                {
                    // Setting the flag under the lock makes OnServerDiscovered, OnServerRemoved
                    // and ShowDiscoveryInfo ignore callbacks until the search result replaces the
                    // list.
                    IsSearchingServers = true;
                    SetFeedbackMessage(string.Empty, false, String.Empty, string.Empty);

                    this.discoveredServers.Clear();
                }

                // Releases the previous search's token source before a new one replaces it.
                if (ctsSearchServers != null)
                    ctsSearchServers.Dispose();

                ctsSearchServers = new CancellationTokenSource();

                // The token is passed both as the task state, which discoveryWorker.SearchServers
                // receives, and as the cancellation token. The continuation runs whether the task
                // succeeds, faults or is cancelled.
                Task<List<CCDiscoverdServer>>.Factory.StartNew(discoveryWorker.SearchServers, ctsSearchServers.Token, ctsSearchServers.Token)
                    .ContinueWith(SearchServersFinished);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServersBrowseForm SearchServers");
            }
        }

        /// <summary>
        /// Continuation of the search task. It runs off the UI thread, so the grid and flag updates
        /// go through their SafeInvoke wrappers.
        /// </summary>
        private void SearchServersFinished(Task<List<CCDiscoverdServer>> retrieveTask)
        {
            if (this.bDisposing)
            {
                evSearch.Set();
                return; 
            }

            try
            {
                // The flag is cleared before ShowDiscoveryInfo, which returns early while a search
                // is flagged. Result throws for a faulted or cancelled task, and the catch then
                // shows the failure message instead.
                using (var l = this.searchServersLock.AcquireLock())
                {
                    this.SetIsSearchingServersSafe(false);
                    var servers = retrieveTask.Result;

                    this.LoadInGrid(servers, false);

                    this.ShowDiscoveryInfo(true, string.Empty);
                }                
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServersBrowseForm RetrieveServersFinished");
                this.ShowDiscoveryInfo(false, Properties.Resources.DiscoverServer_Loading_Failed);
            }
            finally
            {
                // Always signals evSearch, so a waiting Dispose can proceed.
                evSearch.Set();
            }
        }

        /// <summary>
        /// Creates the worker, starts its background discovery and registers this form for live
        /// callbacks. Subscribe fills the local list, which shadows the field of the same name,
        /// with servers already known to the worker; these are appended to the grid, and a null or
        /// empty list leaves the grid untouched.
        /// </summary>
        private void StartServerWatching()
        {
            try
            {
                SetFeedbackMessage(string.Empty, false, String.Empty, string.Empty);

                discoveryWorker = new CCDiscoveryWorker(Properties.Resources.DiscoverServer_Loading_Cancelled);

                this.IsSearchingServers = false;
                discoveryWorker.SearchCaptureCamServersAsync();
                List<CCDiscoverdServer> discoveredServers = null;
                discoveryWorker.Subscribe(this, ref discoveredServers);
                if(discoveredServers != null && discoveredServers.Count > 0)
                {
                    using (var l = this.searchServersLock.AcquireLock())
                    {
                        LoadInGrid(discoveredServers, true);
                    }
                } 
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServersBrowseForm LoadServersInGrid");
            }
        }

        /// <summary>
        /// Writes the search summary below the grid. During a search it returns before marshalling,
        /// so nothing is shown until SearchServersFinished has cleared the flag.
        /// </summary>
        private void ShowDiscoveryInfo(bool isSuccess, string error)
        {
            if (this.IsSearchingServers)
                return;

            bool bInvoked;
            this.SafeInvoke(new Action<bool, string>(ShowDiscoveryInfo), out bInvoked, isSuccess, error);
            if (bInvoked)
                return; //function invoked safe

            if (!isSuccess)
            {
                // An empty error falls back to the "cancelled" resource text.
                var mesg = !string.IsNullOrEmpty(error) ? error : Properties.Resources.DiscoverServer_Loading_Cancelled;
                SetFeedbackMessage(Properties.Resources.DiscoverServer_Loading_Error, true, Properties.Resources.DiscoverServer_Loading_Error, mesg);
                return;
            }

            if (this.discoveredServers == null || this.discoveredServers.Count <= 0)
            {
                SetFeedbackMessage(Properties.Resources.DiscoverServer_Loading_NoServers, false, Properties.Resources.DiscoverServer_Loading_NoServers, Properties.Resources.DiscoverServer_Loading_NoServers_Detail);
            }
            else
            {
                // The count is formatted into the resource strings; with 3 servers in the list,
                // the label and tooltip report 3.
                SetFeedbackMessage(String.Format(Properties.Resources.DiscoverServer_Loading_ServersFound, this.discoveredServers.Count), false, 
                    String.Format(Properties.Resources.DiscoverServer_Loading_ServersFound, this.discoveredServers.Count), 
                    String.Format(Properties.Resources.DiscoverServer_Loading_ServersFound_Detail, this.discoveredServers.Count));
            }
        }

        /// <summary>
        /// Worker callback for a newly seen server. It is ignored during a full search, because
        /// that search's result replaces the whole list.
        /// </summary>
        void IDiscoveryHandler.OnServerDiscovered(CCDiscoverdServer server)
        {
            if (this.IsSearchingServers)
                return;

            try
            {
                using (var l = this.searchServersLock.AcquireLock())
                {
                    this.AddServerInGrid(server);
                    this.ShowDiscoveryInfo(true, string.Empty);
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServersBrowseForm OnServerDiscovered");
                this.ShowDiscoveryInfo(false, Properties.Resources.DiscoverServer_Loading_Failed);
            }
        }

        /// <summary>
        /// Worker callback for a server that went away. It matches by host name and ignores null
        /// servers.
        /// </summary>
        void IDiscoveryHandler.OnServerRemoved(CCDiscoverdServer server)
        {
            if (this.IsSearchingServers || server == null)
                return;

            try
            {
                using (var l = this.searchServersLock.AcquireLock())
                {
                    this.RemoveServerInGrid(server.HostName);
                    this.ShowDiscoveryInfo(true, string.Empty);
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServersBrowseForm OnServerDiscovered");
                this.ShowDiscoveryInfo(false, Properties.Resources.DiscoverServer_Loading_Failed);
            }
        }

        /// <summary>
        /// Sets the text, colour and tooltip of the search feedback label. The text goes through
        /// FeedbackSearchServers, so its binding shows the label when the text is non-empty and
        /// hides it when empty.
        /// </summary>
        private void SetFeedbackMessage(string message, bool isError, string superTipTitle, string superTipMessage)
        {
            bool bInvoked;
            this.SafeInvoke(new Action<string, bool, string, string>(SetFeedbackMessage), out bInvoked, message, isError, superTipTitle, superTipMessage);
            if (bInvoked)
                return; //function invoked safe

            try
            {
                var foreColor = isError ? FormSkinManager.QualeliaColors.Red : FormSkinManager.DefaultColors.ForeGroundLight;
                if (lblFeedback.ForeColor != foreColor)
                    this.lblFeedback.ForeColor = foreColor; 

                this.FeedbackSearchServers = message;

                this.lblFeedback.ResetSuperTip();
                this.SetSuperToolTip(lblFeedback, superTipTitle, superTipMessage, 
                    isError ? ImageCollectionIndex.Error : ImageCollectionIndex.Info);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServersBrowseForm SetFeedbackMessage");
            }
        }

        /// <summary>
        /// Replaces the control's SuperTip. The title is added only when non-empty, and the content
        /// item only when the message is non-empty. A null control returns before any marshalling.
        /// </summary>
        private void SetSuperToolTip(BaseControl control, string title, string message, ImageCollectionIndex image)
        {
            if (control == null)
                return;

            bool bInvoked;
            this.SafeInvoke(new Action<BaseControl, string, string, ImageCollectionIndex>(SetSuperToolTip), out bInvoked, control, title, message, image);
            if(bInvoked)
                return; //function invoked safe

            try
            {
                control.ResetSuperTip();

                control.SuperTip = new SuperToolTip();
                control.SuperTip.FixedTooltipWidth = true;
                control.SuperTip.MaxWidth = SuperTipMaxWidth;

                if (!string.IsNullOrEmpty(title))
                    control.SuperTip.Items.AddTitle(title);

                if (!string.IsNullOrEmpty(message))
                {
                    ToolTipItem contentItem = new ToolTipItem();

                    int imageIdx = (int) image;

                    // The icon is used only when an index is given and exists in imgCollection;
                    // None is excluded explicitly.
                    if (image != ImageCollectionIndex.None && imgCollection.Images.Count > imageIdx)
                    {
                        contentItem.ImageAlign = ToolTipImageAlignment.Left;
                        contentItem.Image = this.imgCollection.Images[imageIdx];
                        contentItem.ImageToTextDistance = SuperTipImageTextDistance;
                    }

                    contentItem.Text = message;

                    control.SuperTip.Items.Add(contentItem);
                }
            }
            catch(Exception ex)
            {
                Logging.HandleSilent(ex, "ServersBrowseForm SetSuperToolTip");
            }
        }

        /// <summary>
        /// Replaces the list when append is false and adds to it when true, skipping null entries.
        /// Grid layout is suspended during the change and resumed in finally even if an add throws.
        /// </summary>
        private void LoadInGrid(List<CCDiscoverdServer> servers, bool append)
        {
            bool invoced;
            this.SafeInvoke(new Action<List<CCDiscoverdServer>, bool>(LoadInGrid), out invoced, servers, append);

            if (invoced)
                return;

            this.gridServers.SuspendLayout();

            try
            {
                if (!append)
                    this.discoveredServers.Clear();

                if(servers != null)
                {
                    foreach (var server in servers)
                    {
                        if (server != null)
                            this.discoveredServers.Add(server);
                    }
                }
            }
            finally
            {
                this.gridServers.ResumeLayout(true);
            }
        }


        /// <summary>
        /// Adds a server unless one with the same host name is already listed, ignoring case; with
        /// "CAM01" listed, a discovered "cam01" is not added.
        /// </summary>
        private void AddServerInGrid(CCDiscoverdServer server)
        {
            bool invoked;
            this.SafeInvoke(new Action<CCDiscoverdServer>(AddServerInGrid), out invoked, server);
            if (invoked)
                return;

            if(server != null && discoveredServers.All(srv => string.Compare(srv.HostName, server.HostName, true) != 0))
            {
                discoveredServers.Add(server);
            }
        }

        /// <summary>
        /// Removes the first entry whose host name matches, ignoring case; an unknown host leaves
        /// the list unchanged. An empty host returns before marshalling.
        /// </summary>
        private void RemoveServerInGrid(string host)
        {
            if (string.IsNullOrEmpty(host))
                return;

            bool invoked;
            this.SafeInvoke(new Action<string>(RemoveServerInGrid), out invoked, host);
            if (invoked)
                return;

            var toRemove = discoveredServers.FirstOrDefault(srv => string.Compare(srv.HostName, host, true) == 0);
            if (toRemove != null) 
                discoveredServers.Remove(toRemove);
        }

        /// <summary>
        /// Teardown order matters. bDisposing stops pending continuations, unsubscribing under the
        /// lock stops worker callbacks, and cancelling the token ends the search. Then each event
        /// is awaited for up to 5000 ms before the token source and the events are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.bDisposing = true;

                if(this.bsServers != null)
                    this.bsServers.Dispose();

                using (var l = this.searchServersLock.AcquireLock())
                {
                    if(this.discoveryWorker != null)
                        this.discoveryWorker.Unsubscribe(this);
                }

                if (this.ctsSearchServers != null)
                    this.ctsSearchServers.Cancel();

                // Both waits return at once when no search or validation is pending, since both
                // events start signalled.
                evSearch.WaitOne(5000);
                evValidation.WaitOne(5000);

                if (ctsSearchServers != null)
                    this.ctsSearchServers.Dispose();

                evSearch.Dispose();
                evValidation.Dispose();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion //private methods

        #region private event handlers
        /// <summary>
        /// Handles left and right button alike. A hit on a data row selects that server and copies
        /// its host name into ServerAddress; any other spot clears selectedServer but keeps the
        /// typed address.
        /// </summary>
        private void gridViewServers_MouseUp(object sender, MouseEventArgs e)
        {
            //one single click action for both left and right mouse button
            if (prevMouseUpLocation != Point.Empty && Math.Abs(prevMouseUpLocation.Y - e.Y) < MinVertClickDelta)
                return; //prevent double handling of the same click

            prevMouseUpLocation = e.Location;

            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = gridViewServers.CalcHitInfo(e.Location);

            if (hitInfo != null && hitInfo.IsValid && hitInfo.InRow && hitInfo.RowHandle >= 0)
            {
                // Row handles follow the grid's ascending HostName sort, so they are mapped to the
                // position in bsServers before indexing it.
                var rowVisibleIndex = gridViewServers.GetDataSourceRowIndex(hitInfo.RowHandle);
                if (rowVisibleIndex >= 0 && bsServers.Count > rowVisibleIndex)
                {
                    this.selectedServer = bsServers[rowVisibleIndex] as CCDiscoverdServer;

                    if (selectedServer != null)
                        this.ServerAddress = selectedServer.HostName;

                    return;
                }
            }

            this.selectedServer = null;
        }

        /// <summary>
        /// Accepts the row chosen by the preceding mouse-up and closes with OK directly, without
        /// starting the host check that txtAddress_Validating runs.
        /// </summary>
        private void gridViewServers_DoubleClick(object sender, EventArgs e)
        {
            if(this.selectedServer != null)
            {
                if (this.ServerAddress != selectedServer.HostName)
                    this.ServerAddress = selectedServer.HostName;

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Starts a host check only when the address is non-empty and focus is moving to btnOk. The
        /// grid, Search and Cancel controls have CausesValidation off, so moving to them does not
        /// raise this event. The event is never cancelled; the outcome arrives in
        /// OnServerValidated.
        /// </summary>
        private void txtAddress_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                var activeControl = this.GetActiveControl();
                if (string.IsNullOrEmpty(ServerAddress) || activeControl == null || activeControl != btnOk)
                    return;

                this.SetAddressValidationFeedback(Properties.Resources.DiscoverServer_ValidatingAddress, false);
                this.IsAddressValidating = true;

                Task<string>
                    .Factory.StartNew(ValidateHost)
                    .ContinueWith(OnServerValidated);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerBrowseForm txtAddress_Validating");
            }
        }

        /// <summary>
        /// On a faulted task, or a non-empty message from ValidateHost, it shows an error and keeps
        /// the dialog open. Otherwise it clears the feedback and closes with OK.
        /// </summary>
        private void OnServerValidated(Task<String> validateTask)
        {
            try
            {
                if (validateTask.IsFaulted)
                {
                    Logging.HandleSilent(validateTask.Exception, "ServerBrowseForm OnServerValidated IsFaulted");
                    this.SetServerAddressValidationError(Properties.Resources.DiscoverServer_InvalidName);
                    return;
                }

                if (validateTask.IsCompleted)
                {
                    string mesg = validateTask.Result;
                    if (!String.IsNullOrEmpty(mesg))
                    {
                        this.SetServerAddressValidationError(mesg);
                        return;
                    }
                }

                this.SetAddressValidationFeedback(string.Empty, false);
                this.InvokeCloseFormAfterValidation();
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerBrowseForm OnServerValidated");
            }
            finally
            {
                // Runs on every outcome, clearing the validating state and signalling evValidation
                // for Dispose.
                this.SignalEndOfAddressValidation();
                evValidation.Set();
            }
        }

        /// <summary>
        /// Clearing IsAddressValidating re-enables txtAddress and hides the validating picture
        /// through their bindings.
        /// </summary>
        private void SignalEndOfAddressValidation()
        {
            bool bInvoked;
            this.SafeInvoke(new Action(SignalEndOfAddressValidation), out bInvoked);
            if (bInvoked)
                return;

            this.IsAddressValidating = false;
        }

        /// <summary>
        /// Closes the dialog on the UI path: SafeInvoke runs CloseFormAfterValidation when it
        /// marshals, and otherwise it is called here directly.
        /// </summary>
        private void InvokeCloseFormAfterValidation()
        {
            bool bInvoked;
            this.SafeInvoke(new Action(CloseFormAfterValidation), out bInvoked);
            if (bInvoked)
                return;

            CloseFormAfterValidation();
        }

        private void CloseFormAfterValidation()
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Shows the message under the address box through FeedbackAddressValidation; any non-empty
        /// message, even a non-error one, keeps OK disabled.
        /// </summary>
        private void SetAddressValidationFeedback(string message, bool isError)
        {
            bool bInvoked;
            this.SafeInvoke(new Action<string, bool>(SetAddressValidationFeedback), out bInvoked, message, isError);

            if (bInvoked)
                return;

            this.FeedbackAddressValidation = message;

            var foreColor = isError ? FormSkinManager.QualeliaColors.Red : FormSkinManager.DefaultColors.ForeGroundDark;
            if (this.lblServerAddressFeedback.ForeColor != foreColor)
                this.lblServerAddressFeedback.ForeColor = foreColor;
        }

        /// <summary>
        /// Sets both the red feedback text and the error icon; the next change of ServerAddress
        /// clears both.
        /// </summary>
        private void SetServerAddressValidationError(string error)
        {
            bool bInvoked;
            this.SafeInvoke(new Action<string>(SetServerAddressValidationError), out bInvoked, error);
            if (bInvoked)
                return;

            try
            {
                this.SetAddressValidationFeedback(error, true);
                this.errServerAddress.SetError(this.txtAddress, error);                
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerBrowseForm SetServerAddressValidationError");
            }
        }

        /// <summary>
        /// Runs on a pool thread and returns an empty string when the server answered GetStatus. A
        /// null status gives the "not reachable" text, and any exception gives the "invalid name"
        /// text, each formatted with the address.
        /// </summary>
        private string ValidateHost()
        {
            try
            {
                // Reset here, inside the task, and set again in OnServerValidated's finally block.
                evValidation.Reset();

                CCStatus status = new CCDiagnosticsClient(ServerAddress).ExecuteWCF(
                    client => client.GetStatus()
                    );

                string mesg = null;

                if (status == null)
                    mesg = string.Format(Properties.Resources.DiscoverServer_ServerNotReachable, ServerAddress ?? string.Empty);

                return mesg ?? string.Empty;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerBrowseForm ValidateHost");
                return string.Format(Properties.Resources.DiscoverServer_InvalidName, ServerAddress ?? string.Empty);
            }
        }

        /// <summary>
        /// Disabled by its binding while a search runs, so a second search cannot start until the
        /// first has finished.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            this.SearchServers();
        }
        #endregion event handlers

        #region designer code
        /// <summary>
        /// Designer-built layout. It wires the grid's MouseUp and DoubleClick, the Search button's
        /// Click and txtAddress's Validating handlers, sorts the grid by HostName, and sets btnOk
        /// as AcceptButton and btnCancel as CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerBrowseForm));
            this.marqueeServerSearching = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.layout = new DevExpress.XtraLayout.LayoutControl();
            this.panelFeedback = new DevExpress.XtraEditors.PanelControl();
            this.lblServerAddressFeedback = new DevExpress.XtraEditors.LabelControl();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.gridServers = new DevExpress.XtraGrid.GridControl();
            this.gridViewServers = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnHostName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnIp4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnIp6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnPort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnVersion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnSearch = new DevExpress.XtraEditors.SimpleButton();
            this.pbValidating = new System.Windows.Forms.PictureBox();
            this.txtAddress = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemValidating = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemServerAddressFeedback = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemOk = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCancel = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemFeedbackPanel = new DevExpress.XtraLayout.LayoutControlItem();
            this.serverBrowseFormBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.FormHeader = new qualelia.CaptureCAM.Utility.FormHeaderControl();
            this.imgCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.errServerAddress = new System.Windows.Forms.ErrorProvider(this.components);
            this.formHeaderControl1 = new qualelia.CaptureCAM.Utility.FormHeaderControl();
            this.lblFeedback = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.marqueeServerSearching.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelFeedback)).BeginInit();
            this.panelFeedback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridServers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewServers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValidating)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemValidating)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemServerAddressFeedback)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemOk)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemFeedbackPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverBrowseFormBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errServerAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // marqueeServerSearching
            // 
            this.marqueeServerSearching.CausesValidation = false;
            resources.ApplyResources(this.marqueeServerSearching, "marqueeServerSearching");
            this.marqueeServerSearching.Name = "marqueeServerSearching";
            this.marqueeServerSearching.Properties.ShowTitle = true;
            // 
            // layout
            // 
            this.layout.Controls.Add(this.panelFeedback);
            this.layout.Controls.Add(this.lblServerAddressFeedback);
            this.layout.Controls.Add(this.btnCancel);
            this.layout.Controls.Add(this.btnOk);
            this.layout.Controls.Add(this.gridServers);
            this.layout.Controls.Add(this.btnSearch);
            this.layout.Controls.Add(this.pbValidating);
            this.layout.Controls.Add(this.txtAddress);
            this.layout.Controls.Add(this.labelControl1);
            resources.ApplyResources(this.layout, "layout");
            this.layout.Name = "layout";
            this.layout.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1236, 102, 250, 350);
            this.layout.Root = this.layoutControlGroup1;
            // 
            // panelFeedback
            // 
            this.panelFeedback.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelFeedback.Controls.Add(this.lblFeedback);
            this.panelFeedback.Controls.Add(this.marqueeServerSearching);
            resources.ApplyResources(this.panelFeedback, "panelFeedback");
            this.panelFeedback.Name = "panelFeedback";
            // 
            // lblServerAddressFeedback
            // 
            resources.ApplyResources(this.lblServerAddressFeedback, "lblServerAddressFeedback");
            this.lblServerAddressFeedback.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblServerAddressFeedback.Appearance.Font")));
            this.lblServerAddressFeedback.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblServerAddressFeedback.Appearance.ForeColor")));
            this.lblServerAddressFeedback.Name = "lblServerAddressFeedback";
            this.lblServerAddressFeedback.StyleController = this.layout;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.AutoWidthInLayoutControl = true;
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.StyleController = this.layout;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.AutoWidthInLayoutControl = true;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.StyleController = this.layout;
            // 
            // gridServers
            // 
            this.gridServers.CausesValidation = false;
            resources.ApplyResources(this.gridServers, "gridServers");
            this.gridServers.MainView = this.gridViewServers;
            this.gridServers.Name = "gridServers";
            this.gridServers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewServers});
            // 
            // gridViewServers
            // 
            this.gridViewServers.Appearance.OddRow.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewServers.Appearance.OddRow.BackColor")));
            this.gridViewServers.Appearance.OddRow.Options.UseBackColor = true;
            this.gridViewServers.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnHostName,
            this.gridColumnIp4,
            this.gridColumnIp6,
            this.gridColumnPort,
            this.gridColumnVersion});
            this.gridViewServers.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridViewServers.GridControl = this.gridServers;
            this.gridViewServers.Name = "gridViewServers";
            this.gridViewServers.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewServers.OptionsView.ShowGroupPanel = false;
            this.gridViewServers.OptionsView.ShowIndicator = false;
            this.gridViewServers.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumnHostName, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gridViewServers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridViewServers_MouseUp);
            this.gridViewServers.DoubleClick += new System.EventHandler(this.gridViewServers_DoubleClick);
            // 
            // gridColumnHostName
            // 
            resources.ApplyResources(this.gridColumnHostName, "gridColumnHostName");
            this.gridColumnHostName.FieldName = "HostName";
            this.gridColumnHostName.Name = "gridColumnHostName";
            this.gridColumnHostName.OptionsColumn.AllowEdit = false;
            this.gridColumnHostName.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnIp4
            // 
            resources.ApplyResources(this.gridColumnIp4, "gridColumnIp4");
            this.gridColumnIp4.FieldName = "IpAddressV4";
            this.gridColumnIp4.Name = "gridColumnIp4";
            this.gridColumnIp4.OptionsColumn.AllowEdit = false;
            this.gridColumnIp4.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnIp6
            // 
            resources.ApplyResources(this.gridColumnIp6, "gridColumnIp6");
            this.gridColumnIp6.FieldName = "IpAddressV6";
            this.gridColumnIp6.Name = "gridColumnIp6";
            this.gridColumnIp6.OptionsColumn.AllowEdit = false;
            this.gridColumnIp6.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnPort
            // 
            this.gridColumnPort.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnPort.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.gridColumnPort, "gridColumnPort");
            this.gridColumnPort.FieldName = "PortNr";
            this.gridColumnPort.Name = "gridColumnPort";
            this.gridColumnPort.OptionsColumn.AllowEdit = false;
            this.gridColumnPort.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnVersion
            // 
            resources.ApplyResources(this.gridColumnVersion, "gridColumnVersion");
            this.gridColumnVersion.FieldName = "Version";
            this.gridColumnVersion.Name = "gridColumnVersion";
            this.gridColumnVersion.OptionsColumn.AllowEdit = false;
            this.gridColumnVersion.OptionsColumn.ReadOnly = true;
            // 
            // btnSearch
            // 
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.AutoWidthInLayoutControl = true;
            this.btnSearch.CausesValidation = false;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.StyleController = this.layout;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // pbValidating
            // 
            resources.ApplyResources(this.pbValidating, "pbValidating");
            this.pbValidating.Name = "pbValidating";
            this.pbValidating.TabStop = false;
            // 
            // txtAddress
            // 
            resources.ApplyResources(this.txtAddress, "txtAddress");
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.StyleController = this.layout;
            this.txtAddress.Validating += new System.ComponentModel.CancelEventHandler(this.txtAddress_Validating);
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.StyleController = this.layout;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutItemValidating,
            this.layoutItemServerAddressFeedback,
            this.emptySpaceItem1,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItemOk,
            this.layoutControlItemCancel,
            this.layoutItemFeedbackPanel});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(4, 4, 4, 4);
            this.layoutControlGroup1.Size = new System.Drawing.Size(584, 293);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.labelControl1;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem1.Size = new System.Drawing.Size(123, 41);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.txtAddress;
            this.layoutControlItem2.Location = new System.Drawing.Point(123, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(429, 24);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutItemValidating
            // 
            this.layoutItemValidating.Control = this.pbValidating;
            this.layoutItemValidating.Location = new System.Drawing.Point(552, 0);
            this.layoutItemValidating.MaxSize = new System.Drawing.Size(24, 24);
            this.layoutItemValidating.MinSize = new System.Drawing.Size(24, 24);
            this.layoutItemValidating.Name = "layoutItemValidating";
            this.layoutItemValidating.Size = new System.Drawing.Size(24, 41);
            this.layoutItemValidating.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutItemValidating.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemValidating.TextVisible = false;
            // 
            // layoutItemServerAddressFeedback
            // 
            this.layoutItemServerAddressFeedback.Control = this.lblServerAddressFeedback;
            this.layoutItemServerAddressFeedback.Location = new System.Drawing.Point(123, 24);
            this.layoutItemServerAddressFeedback.Name = "layoutItemServerAddressFeedback";
            this.layoutItemServerAddressFeedback.Size = new System.Drawing.Size(62, 17);
            this.layoutItemServerAddressFeedback.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemServerAddressFeedback.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(185, 24);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(367, 17);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.gridServers;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 41);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(576, 218);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.btnSearch;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 259);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(46, 26);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItemOk
            // 
            this.layoutControlItemOk.Control = this.btnOk;
            this.layoutControlItemOk.Location = new System.Drawing.Point(504, 259);
            this.layoutControlItemOk.Name = "layoutControlItemOk";
            this.layoutControlItemOk.Size = new System.Drawing.Size(27, 26);
            this.layoutControlItemOk.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemOk.TextVisible = false;
            // 
            // layoutControlItemCancel
            // 
            this.layoutControlItemCancel.Control = this.btnCancel;
            this.layoutControlItemCancel.Location = new System.Drawing.Point(531, 259);
            this.layoutControlItemCancel.Name = "layoutControlItemCancel";
            this.layoutControlItemCancel.Size = new System.Drawing.Size(45, 26);
            this.layoutControlItemCancel.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemCancel.TextVisible = false;
            // 
            // layoutItemFeedbackPanel
            // 
            this.layoutItemFeedbackPanel.Control = this.panelFeedback;
            this.layoutItemFeedbackPanel.ControlAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.layoutItemFeedbackPanel.Location = new System.Drawing.Point(46, 259);
            this.layoutItemFeedbackPanel.MaxSize = new System.Drawing.Size(0, 26);
            this.layoutItemFeedbackPanel.MinSize = new System.Drawing.Size(54, 26);
            this.layoutItemFeedbackPanel.Name = "layoutItemFeedbackPanel";
            this.layoutItemFeedbackPanel.Size = new System.Drawing.Size(458, 26);
            this.layoutItemFeedbackPanel.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutItemFeedbackPanel.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemFeedbackPanel.TextVisible = false;
            // 
            // serverBrowseFormBindingSource
            // 
            this.serverBrowseFormBindingSource.DataSource = typeof(ServerBrowseForm);
            // 
            // FormHeader
            // 
            resources.ApplyResources(this.FormHeader, "FormHeader");
            this.FormHeader.Name = "FormHeader";
            // 
            // imgCollection
            // 
            resources.ApplyResources(this.imgCollection, "imgCollection");
            this.imgCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imgCollection.ImageStream")));
            this.imgCollection.Images.SetKeyName(0, "delete_32x32.png");
            this.imgCollection.Images.SetKeyName(1, "info_32x32.png");
            // 
            // errServerAddress
            // 
            this.errServerAddress.ContainerControl = this;
            // 
            // formHeaderControl1
            // 
            resources.ApplyResources(this.formHeaderControl1, "formHeaderControl1");
            this.formHeaderControl1.Name = "formHeaderControl1";
            // 
            // lblFeedback
            // 
            resources.ApplyResources(this.lblFeedback, "lblFeedback");
            this.lblFeedback.Name = "lblFeedback";
            // 
            // ServerBrowseForm
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.CausesValidation = false;
            this.Controls.Add(this.layout);
            this.Controls.Add(this.formHeaderControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerBrowseForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.marqueeServerSearching.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
            this.layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelFeedback)).EndInit();
            this.panelFeedback.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridServers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewServers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValidating)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemValidating)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemServerAddressFeedback)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemOk)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemFeedbackPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverBrowseFormBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errServerAddress)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Holder pairing an error text with a server list.
        /// </summary>
        private class RetrieveServerInfo
        {
            public string Error { get; set; }
            public List<CCDiscoverdServer> Servers { get; set; }

            public RetrieveServerInfo(string error, List<CCDiscoverdServer> servers)
            {
                this.Error = error;
                this.Servers = servers;
            }
        }

        /// <summary>
        /// Error and Info are positions in imgCollection, matching the order its two images are
        /// keyed in; None is a value outside that range, and SetSuperToolTip checks for it
        /// explicitly.
        /// </summary>
        private enum ImageCollectionIndex { Error = 0, Info = 1, None = 99 }
    }
}
