/*
 * Shows live camera video next to a dockable tree of servers and cameras. It also owns a hidden
 * ribbon whose pages, categories, application menu and quick-access items are handed to the main
 * form through the provider members. The constructor order matters: it restores the docking state,
 * binds the tree to the view model's server configuration, puts the model's cam view control into
 * pnlBody, binds the enabled state of some buttons, and then snapshots the ribbon. Once the handle
 * exists the control registers itself with the model, and the model calls back into
 * UpdateServerTree, UpdateTreeImageIndex and SetLanguages, several of which route themselves
 * through SafeInvoke. Mouse handlers share a small state machine for dragging cameras out of the
 * tree. Status callbacks are ignored unless the view is shown, which is tracked between OnShowView
 * and OnHideView.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraTreeList;
using System;
using DevExpress.XtraTreeList.Nodes;
using qualelia.CaptureCAM.Util;
using System.Drawing;
using qualelia.CaptureCAM.Utility;
using System.Threading;
using qualelia.CaptureCAM.ViewModel.LiveView;
using System.Linq;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.LayoutConfiguration;
using DevExpress.XtraTreeList.StyleFormatConditions;
using System.Collections.Generic;
using System.IO;
using view = qualelia.View.velveNor;
using System.Diagnostics;
using DevExpress.XtraBars;
using qualelia.CaptureCAM.Controls.General;

namespace qualelia.CaptureCAM.Controls
{
	public partial class LiveViewControl : BaseQualeliaDxControl, qualelia.CaptureCAM.Controls.IVisualRibbonProvider, view.ICamDiagnosticsMonitor
	{
		/// <summary>
		/// Gives other code in the assembly the view model that this control created and owns.
		/// </summary>
		internal LiveViewModel DataContext { get { return liveViewModel; } }

		/// <summary>
		/// States for the tree's mouse handlers. MouseDown sets a Left or Right state, MouseMove
		/// moves a camera from LeftOnCamera to StartDragCamera to DragCamera, and MouseUp or the
		/// end of a drag returns it to None.
		/// </summary>
		private enum MouseState
		{
			None,
			LeftOnServer,
			LeftOnCamera,
			StartDragServer,
			StartDragCamera,
			DragServer,
			DragCamera,
			RightOnServer,
			RightOnCamera,
		}

		private LiveViewModel liveViewModel;
		private TreeListNode selectedNode;
		/// <summary>
		/// The distance in pixels the pointer must travel from ptDrag before a camera drag begins.
		/// A move from (0,0) to (6,8) is exactly 10, so it is not less than this value and the drag
		/// starts.
		/// </summary>
		const double MinMoveForDrag = 10;
		MouseState currMouseState = MouseState.None;
		/// <summary>
		/// Record under the last left or right mouse down. The context menu commands and a
		/// double-click act on these, not on the focused node.
		/// </summary>
		CCServer selectedServer;
		CCCamera selectedCamera;
		/// <summary>
		/// The camera picked up by MouseMove. It is cleared after DoDragDrop returns or on left
		/// mouse up.
		/// </summary>
		CCCamera draggedCam;
		/// <summary>
		/// One BarButtonItem per server in mnuConfServer, keyed by ServerId. Items are added and
		/// removed only through CheckConfiguredServerDropdownItem and
		/// RemoveServersFromConfigureDropDown, which keep this map, ribbon.Items and the menu in
		/// step.
		/// </summary>
		private Dictionary<Guid, BarButtonItem> configuredServersDropDownItems = new Dictionary<Guid, BarButtonItem>();
		private qualelia.View.velveNor.DevExpressRibbonProvider ribbonProvider;
		private List<BarButtonItem> languageRibbonItems = new List<BarButtonItem>();
		private MainForm mainForm;
		private DevExpress.XtraBars.Ribbon.RibbonPage[] pages;
		private DevExpress.XtraBars.Ribbon.RibbonPageCategory[] pageCategories;
		/// <summary>
		/// Bar items from this ribbon or the main form's ribbon whose Ids were saved in the
		/// quick-access toolbar setting. Rebuilt by InitQuickAccessToolbarItems.
		/// </summary>
		private HashSet<BarItem> qatItems;

		/// <summary>
		/// These fonts are created once and passed to appearances by reference in the cell style
		/// and dropdown code, so they must stay alive until Dispose releases them.
		/// </summary>
		private Font ConfigureServerDropdownFontNormal = new System.Drawing.Font("Tahoma", 8.25F);
		private Font ConfigureServerDropdownFontUnavailable = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic);
		private Font ServerTreeServerNodeFontLoading = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
		private Font ServerTreeServerNodeFontError = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Bold);
		private Font ServerTreeCameraNodeFontNormal = new System.Drawing.Font("Tahoma", 10F);
		private Font ServerTreeCameraNodeFontError = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
		private Font ServerTreeServerNodeFontNormal = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
		private Color ServerTreeNodeForegroundNormal = Color.Black;
		private Color ServerTreeNodeForegroundError = Color.Red;

		/// <summary>
		/// 0 when no dropdown sync is running and 1 while one is. It is switched only with
		/// Interlocked.Exchange.
		/// </summary>
		private int iConfigDropDownUpdateState;
		/// <summary>
		/// True between OnShowView and OnHideView. The diagnostics callbacks return early while it
		/// is false.
		/// </summary>
		bool bIsShown;
		private Point ptDrag = Point.Empty;
		/// <summary>
		/// The last error tooltip built, reused while the pointer stays on the same node.
		/// </summary>
		DevExpress.Utils.ToolTipControlInfo ttcErrorNode;
		/// <summary>
		/// The layout path chosen in the ribbon customization menu, or empty when the clicked item
		/// was not a layout file.
		/// </summary>
		string layoutToRemove = "";

		/// <summary>
		/// The last status seen per camera Id, used by UpdateStatus to detect new cameras or
		/// renamed ones.
		/// </summary>
		private Dictionary<string, CameraStatus> serverStatus = new Dictionary<string, CameraStatus>();

		/// <summary>
		/// Binders that tie the Enabled state of the refresh, remove and clear buttons to the
		/// model. They are disposed in Dispose.
		/// </summary>
		private BarButtonItemEnabledBinder bbiRefreshBinder;
		private BarButtonItemEnabledBinder bbiRemoveBinder;
		private BarButtonItemEnabledBinder bbiClearBinder;

		/// <summary>
		/// Extra customization-menu command for dropping a layout from the file history. The item
		/// is created in InitRibbon, and its link is created on the first ShowCustomizationMenu.
		/// </summary>
		private DevExpress.XtraBars.BarItem biRemoveLayout;
		private DevExpress.XtraBars.BarItemLink biRemoveLayoutLink;

		public LiveViewControl(MainForm parent)
		{
			if (parent == null)
				throw new Exception("Unreferenced MainForm passed to LiveViewControl ctor");

			mainForm = parent;

			// Must run first, because every later step uses designer-created fields such as
			// ribbon, serverTree and pnlBody.
			InitializeComponent();

			icRibbonSmall.Images.AddImageStrip(Properties.Resources.liveribbon_16);
			icRibbonLarge.Images.AddImageStrip(Properties.Resources.liveribbon_32);

			// The provider wraps the main form's ribbon, not this control's own one. The model
			// receives it so it can contribute ribbon contexts, which InitRibbon later collects.
			ribbonProvider = new view.DevExpressRibbonProvider(parent.Ribbon);
			liveViewModel = new LiveViewModel(ribbonProvider);

			// InitServerTree and InitCamView both depend on liveViewModel, which is created just
			// above.
			this.InitControls();

			this.InitServerTree();

			this.InitCamView();

			// Switching all views live is attempted only when the setting is on and the cam view
			// supports ICamView3. Otherwise nothing happens.
			if (ViewModeConfig.Instance.SwitchToLiveOnStartup && liveViewModel.CamViewControl != null)
			{
				(liveViewModel.CamViewControl as view.ICamView3)?.ExecuteCommand(view.ICamView3Commands.SwitchAllLive, true);
			}

			this.InitBindings();

			InitRibbon();
		}

		/// <summary>
		/// The own ribbon is never shown. Its pages and categories, plus the category of each
		/// provider context, are copied into arrays for the Pages and PageCategories members so the
		/// main form can show them instead.
		/// </summary>
		private void InitRibbon()
		{
			ribbon.Visible = false;
			pages = new RibbonPage[ribbon.Pages.Count];
			for (int i = 0; i < ribbon.Pages.Count; i++)
			{
				pages[i] = ribbon.Pages[i];
			}
			int nrOfContexts = ribbonProvider.RibbonContexts != null ? ribbonProvider.RibbonContexts.Length : 0;
			// The array has room for every context. A context that is not a
			// DevExpressRibbonContext, or that has no category, leaves a slot at the end null.
			pageCategories = new RibbonPageCategory[ribbon.PageCategories.Count + nrOfContexts];
			int j = 0;
			for (j = 0; j < ribbon.PageCategories.Count; j++)
			{
				pageCategories[j] = ribbon.PageCategories[j];
			}
			for (int i = 0; i < nrOfContexts; i++)
			{
				view.DevExpressRibbonContext context = ribbonProvider.RibbonContexts[i] as view.DevExpressRibbonContext;
				RibbonPageCategory category = null;
				if (context != null && (category = context.RibbonCategory) != null)
				{
					pageCategories[j++] = category;
				}
			}

			// Fixed Ids replace the designer's small ones, so the quick-access setting can store
			// and find these items across runs. InitQuickAccessToolbarItems accepts only Ids from
			// 1001 to 1044.
			bbiAddServer.Id = 1001;
			bbiConfigServer.Id = 1002;
			bbiRefreshServer.Id = 1003;
			bbiRefreshAll.Id = 1004;
			bbiRemoveServer.Id = 1005;
			bbiRemoveIncludeCams.Id = 1006;
			bbiClearServers.Id = 1007;
			bbiClearIncludeCams.Id = 1008;
			bbiNewPlayerConfig.Id = 1009;
			bbiOpenPlayerConfig.Id = 1010;
			bbiSavePlayerCnfg.Id = 1011;
			bbiFullscreen.Id = 1012;
			bbiInfo.Id = 1034;
			bbiLanguage.Id = 1035;
			bbiSaveDefaultCnfg.Id = 1036;
			bbiSettings.Id = 1037;

			// The item is built here but is only added to the attached ribbon in OnShowView.
			biRemoveLayout = new BarButtonItem();
			biRemoveLayout.Caption = Properties.Resources.Layout_RemoveLayout;
			biRemoveLayout.ItemClick += new ItemClickEventHandler(biRemoveLayout_ItemClick);
			
			InitQuickAccessToolbarItems();
		}

		private void InitServerTree()
		{
			//set the icons used for the state of the connection for each item in the serverTree
			this.ilServerTree.Images.AddStrip(qualelia.CaptureCAM.Properties.Resources.tree);
			// A single unnamed column shows each record's text. Server and camera rows are told
			// apart by node level (0 or 1).
			this.serverTree.Columns.Add(new DevExpress.XtraTreeList.Columns.TreeListColumn() { VisibleIndex = 0, Name = "colServerTree" });
			this.serverTree.DataSource = liveViewModel.ServerConfiguration;
			// Loading starts after the data source is set, so the tree follows the configuration
			// as it fills.
			this.liveViewModel.LoadCameras();
		}
		/// <summary>
		/// Also used by LoadLayout and TryLoadPrevLayout after pnlBody has been cleared. It throws
		/// when the model yields no control, so pnlBody stays empty.
		/// </summary>
		private void InitCamView()
		{
			liveViewModel.LoadCamView();
			var camView = liveViewModel.CamViewControl;
			if (camView == null)
				throw new Exception("Could not instantiate CamView control");

			camView.Dock = DockStyle.Fill;
			this.pnlBody.Controls.Add(camView);
		}

		/// <summary>
		/// Each binder's Enabled follows the model's IsLoadingCams one way with formatting on.
		/// DataSourceUpdateMode.Never keeps the button from writing back.
		/// </summary>
		private void InitBindings()
		{
			bbiRefreshBinder = new BarButtonItemEnabledBinder(bbiRefreshServer);
			bbiRefreshBinder.DataBindings.Add("Enabled", liveViewModel, "IsLoadingCams", true, DataSourceUpdateMode.Never);
			
			bbiRemoveBinder = new BarButtonItemEnabledBinder(bbiRemoveServer);
			bbiRemoveBinder.DataBindings.Add("Enabled", liveViewModel, "IsLoadingCams", true, DataSourceUpdateMode.Never);
			
			bbiClearBinder = new BarButtonItemEnabledBinder(bbiClearServers);
			bbiClearBinder.DataBindings.Add("Enabled", liveViewModel, "IsLoadingCams", true, DataSourceUpdateMode.Never);
		}

		/// <summary>
		/// Get dock status, visibility and size/location from previous runs and initialize appropriate events to save these settings when they change
		/// </summary>
		private void InitControls()
		{
			// The dock manager is initialized before the panel's dock state is assigned from the
			// stored setting.
			this.dockManagerCamview.ForceInitialize();
			this.dpServerOverview.Dock = (DevExpress.XtraBars.Docking.DockingStyle)DockConverter.Instance.ConvertTo(ViewModeConfig.Instance.ServerOverviewDock, typeof(DevExpress.XtraBars.Docking.DockingStyle));
			// A docked panel restores its saved visibility. A floating panel restores its size and
			// position instead, and its float form is set up at once.
			if (ViewModeConfig.Instance.ServerOverviewDock != "float")
			{
				this.dpServerOverview.Visibility = (DevExpress.XtraBars.Docking.DockVisibility)VisibilityConverter.Instance.ConvertTo(ViewModeConfig.Instance.ServerOverviewVisibility, typeof(DevExpress.XtraBars.Docking.DockVisibility));
			}
			else
			{
				this.dpServerOverview.FloatSize = ViewModeConfig.Instance.ServerOverviewFloatSize;
				this.dpServerOverview.FloatLocation = ViewModeConfig.Instance.ServerOverviewFloatLocation;
				this.InitFloatForm(this.dpServerOverview.FloatForm);
			}

			// Each of the following handlers writes a change straight back to ViewModeConfig, so
			// the next run restores the last state.
			this.dpServerOverview.VisibilityChanged += (sender, e) =>
			{
				ViewModeConfig.Instance.ServerOverviewVisibility = (string)VisibilityConverter.Instance.ConvertFrom(e.Visibility);
			};

			this.dockManagerCamview.EndDocking += (sender, e) =>
			{
				if (e.Panel == this.dpServerOverview)
				{
					ViewModeConfig.Instance.ServerOverviewDock = (string)DockConverter.Instance.ConvertFrom(e.Panel.Dock);
				}
			};
			// The size is stored only while floating. Docked resizes do not overwrite the saved
			// float size.
			this.dpServerOverview.SizeChanged += (sender, e) =>
			{
				if (this.dpServerOverview.Dock == DevExpress.XtraBars.Docking.DockingStyle.Float)
					ViewModeConfig.Instance.ServerOverviewFloatSize = this.dpServerOverview.FloatSize;
			};
			// When the panel is later torn off into a new FloatForm, that form also becomes
			// topmost and has its location saved.
			this.dpServerOverview.ParentChanged += (s, e) => 
			{
				if(((s as DevExpress.XtraBars.Docking.DockPanel)?.Parent as DevExpress.XtraBars.Docking.FloatForm) is DevExpress.XtraBars.Docking.FloatForm floatForm)
				{
					this.InitFloatForm(floatForm);
				}
			};
		}

		private void InitFloatForm(DevExpress.XtraBars.Docking.FloatForm form)
		{
			form.TopMost = true;
			// The handler captures the form, so every move of that float form updates the stored
			// location.
			form.LocationChanged += (senderLocation, eLocation) => ViewModeConfig.Instance.ServerOverviewFloatLocation = form.Location;
		}

		/// <summary>
		/// Ids outside 1001 to 1044 are skipped. For example, 1035 (bbiLanguage) is looked up, but
		/// 1045 is not. Each Id is searched in this ribbon first and then in the main form's
		/// ribbon, and Ids that are not found are dropped.
		/// </summary>
		private void InitQuickAccessToolbarItems()
		{
			qatItems = new HashSet<BarItem>();
			foreach (int id in ViewModeConfig.Instance.QuickAccessToolbarItems)
			{
				if (id > 1000 && id < 1045)
				{
					var item = ribbon.Items.FindById(id);
					if (item == null) item = mainForm.Ribbon.Items.FindById(id);
					if (item != null)
						qatItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Registration with the model waits until a window handle exists. The tree is then
		/// refreshed once.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			liveViewModel.RegisterView(this);
			UpdateServerTree();
		}

		/// <summary>
		/// actRibbon is set through AttachRibbon. When none is attached, only the shown flag
		/// changes.
		/// </summary>
		public void OnShowView()
		{
			if (actRibbon != null)
			{
				actRibbon.Items.Add(biRemoveLayout);
				actRibbon.ShowCustomizationMenu += new RibbonCustomizationMenuEventHandler(actRibbon_ShowCustomizationMenu);
			}

			bIsShown = true;
		}

		public void OnHideView()
		{
			if (actRibbon != null)
			{
				if (biRemoveLayoutLink != null)
				{
					biRemoveLayoutLink.Visible = false;
				}
				// A new delegate with the same target and method compares equal, so this removes
				// the handler that OnShowView added.
				actRibbon.ShowCustomizationMenu -= new RibbonCustomizationMenuEventHandler(actRibbon_ShowCustomizationMenu);
			}

			//save current qat
			ViewModeConfig.Instance.QuickAccessToolbarItems.Clear();
			foreach (BarItemLink link in mainForm.Ribbon.Toolbar.ItemLinks)
			{
				ViewModeConfig.Instance.QuickAccessToolbarItems.Add(link.ItemId);
			}
			InitQuickAccessToolbarItems();

			bIsShown = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Saves the quick-access items the same way as OnHideView, then has the model save
				// its configuration before the model is disposed.
				ViewModeConfig.Instance.QuickAccessToolbarItems.Clear();

				foreach (BarItemLink link in mainForm.Ribbon.Toolbar.ItemLinks)
				{
					ViewModeConfig.Instance.QuickAccessToolbarItems.Add(link.ItemId);
				}

				liveViewModel.SaveConfig();
				liveViewModel.Dispose();

				ServerTreeCameraNodeFontNormal.Dispose();
				ServerTreeCameraNodeFontError.Dispose();
				ServerTreeServerNodeFontError.Dispose();
				ServerTreeServerNodeFontLoading.Dispose();
				ServerTreeServerNodeFontNormal.Dispose();
				ConfigureServerDropdownFontNormal.Dispose();
				ConfigureServerDropdownFontUnavailable.Dispose();

				// Each dropdown item is unhooked from the click handler before it is disposed, so
				// no handler still refers to this control.
				foreach (var courInternalServerItem in configuredServersDropDownItems.Values)
				{
					if (courInternalServerItem != null)
					{
						courInternalServerItem.ItemClick -= bbiConfigureChosenServer_ItemClick;
						courInternalServerItem.Dispose();
					}
				}

				configuredServersDropDownItems.Clear();

				// With true, the language items are only disposed, without removing them from the
				// ribbon or the menu.
				ClearLanguageRibbonItems(true);
				ribbonProvider.Dispose();

				if (components != null)
					components.Dispose();

				if (bbiRemoveBinder != null)
				{
					bbiRemoveBinder.Dispose();
				}
				if (bbiClearBinder != null)
				{
					bbiClearBinder.Dispose();
				}
				if (bbiRefreshBinder != null)
				{
					bbiRefreshBinder.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Hands itself to SafeInvoke and returns when that reports shouldReturn. Layout is
		/// suspended on both the tree and its dock panel while the data source is refreshed and the
		/// configure dropdown is brought in step.
		/// </summary>
		public void UpdateServerTree()
		{
			bool shouldReturn = false;
			this.SafeInvoke(new Action(UpdateServerTree), out shouldReturn);
			if (shouldReturn) { return; }

			this.serverTree.SuspendLayout();
			this.dpServerOverview.SuspendLayout();
			this.serverTree.RefreshDataSource();
			this.UpdateConfiguredServersDropdownItems();
			this.serverTree.ResumeLayout();
			this.dpServerOverview.ResumeLayout();
			// ExpandAll runs only when there is at least one root node.
			if (serverTree.Nodes.Count > 0)
				serverTree.ExpandAll();
		}

		public void UpdateConfiguredServersDropdownItems()
		{
			// Exchange returns the previous value, so only a caller that finds 0 runs the sync. A
			// caller that arrives while a sync runs returns at once and does not wait. The finally
			// block resets the flag even on an early return or an exception.
			if (Interlocked.Exchange(ref iConfigDropDownUpdateState, 1) == 0)
			{
				try
				{
					if (configuredServersDropDownItems == null)
						return;

					// A snapshot of the Ids currently in the dropdown. The check step removes
					// every Id the model still reports, so the Ids left over belong to servers
					// that are gone.
					var currentServersInDropdown = configuredServersDropDownItems.Keys.ToList();

					List<CCServer> servers = null;
					// When the model cannot deliver the server list, the dropdown is left
					// unchanged.
					if (liveViewModel.GetServers(out servers))
					{
						CheckConfiguredServerDropdownItem(servers, currentServersInDropdown);
					}
				}
				finally
				{
					Interlocked.Exchange(ref iConfigDropDownUpdateState, 0);
				}
			}
		}

		/// <summary>
		/// Adds a dropdown item for each server not in the snapshot, restyles the ones already
		/// present, and finally removes items for the leftover Ids. A null or empty server list
		/// returns before the removal step, so existing items stay.
		/// </summary>
		private void CheckConfiguredServerDropdownItem(List<CCServer> servers, List<Guid> currentServersInDropdown)
		{
			if (servers == null || servers.Count == 0)
				return;

			bool shouldReturn;
			this.SafeInvoke(new Action<List<CCServer>, List<Guid>>(CheckConfiguredServerDropdownItem), out shouldReturn, servers, currentServersInDropdown);
			if (shouldReturn) { return; }

			for (int i = 0; i < servers.Count; i++)
			{
				CCServer srv = servers[i];
				try
				{
					if (currentServersInDropdown == null || !currentServersInDropdown.Contains(srv.ServerId))
					{
						//server not yet in dropdown
						if (configuredServersDropDownItems.ContainsKey(srv.ServerId))
							return;

						BarButtonItem bbi = new BarButtonItem();
						// Searches down from int.MaxValue for the first Id this ribbon does not
						// use. If int.MaxValue and int.MaxValue-1 are taken, the item gets
						// int.MaxValue-2. Language items use the same search and also end up in
						// ribbon.Items, so each search skips the other's Ids.
						int newItemId = int.MaxValue;
						BarItem checkItem = ribbon.Items.FindById(newItemId);
						while (checkItem != null && newItemId >= 0)
						{
							newItemId--;
							checkItem = ribbon.Items.FindById(newItemId);
						}

						if (newItemId < 0)
							return;

						bbi.Id = newItemId;
						bbi.Name = string.Format("bbiConfigureServer{0}", newItemId);

						//store the server as a tag
						bbi.Tag = srv;
						// The click handler reads the server back from Tag.
						bbi.ItemClick += new ItemClickEventHandler(bbiConfigureChosenServer_ItemClick);

						bbi.Caption = srv.Host;
						bbi.ImageIndex = 6;
						bbi.LargeImageIndex = 6;
						// set font style
						SetServerInDropdownAppearance(srv, bbi);

						// The item is registered in the ribbon, the menu and the map together, and
						// RemoveServersFromConfigureDropDown undoes all three.
						ribbon.Items.Add(bbi);
						mnuConfServer.ItemLinks.Add(bbi);
						configuredServersDropDownItems.Add(srv.ServerId, bbi);
					}
					else
					{
						//server found in dropdown
						//refresh its appearance
						BarButtonItem bufi = null;
						if (configuredServersDropDownItems.TryGetValue(srv.ServerId, out bufi))
						{
							SetServerInDropdownAppearance(srv, bufi);
						}
						// Ids the model still reports are taken out of the snapshot, so they are
						// not removed afterwards.
						currentServersInDropdown.Remove(srv.ServerId);
					}
				}
				catch (Exception ex)
				{
					// An exception for one server is logged, and the loop continues with the next
					// one.
					qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "LiveViewControl CheckConfiguredServerDropdownItem");
				}
			}
			RemoveServersFromConfigureDropDown(currentServersInDropdown);
		}

		/// <summary>
		/// A server that is loading or has a load error gets the italic font. Any other server gets
		/// the normal font and is enabled. Enabled is never set to false here.
		/// </summary>
		private void SetServerInDropdownAppearance(CCServer srv, BarButtonItem bbi)
		{
			if (srv == null || bbi == null)
				return;

			if (srv.IsLoading || srv.HasLoadError)
			{
				bbi.ItemAppearance.SetFont(this.ConfigureServerDropdownFontUnavailable);
			}
			else
			{
				bbi.ItemAppearance.SetFont(this.ConfigureServerDropdownFontNormal);
				bbi.Enabled = true;
			}
		}

		private void RemoveServersFromConfigureDropDown(List<Guid> currentServersList)
		{
			try
			{
				if (currentServersList != null && currentServersList.Count > 0)
				{
					foreach (Guid srvId in currentServersList)
					{
						BarButtonItem bbi = null;
						if (configuredServersDropDownItems.TryGetValue(srvId, out bbi) && bbi != null)
						{
							//remove item from popup menu, delete the popupmenu item to avoid mem leak
							if (bbi.Links != null && bbi.Links.Count > 0)
							{
								// The links are copied to an array first, because removing them
								// from the menu changes bbi.Links while it is being read.
								DevExpress.XtraBars.BarItemLink[] bilArray = new BarItemLink[bbi.Links.Count];

								for (int i = 0; i < bbi.Links.Count; i++)
								{
									bilArray[i] = bbi.Links[i];
								}

								foreach (DevExpress.XtraBars.BarItemLink bil in bilArray)
								{
									mnuConfServer.ItemLinks.Remove(bil);
									bil.Dispose();
								}
							}

							ribbon.Items.Remove(bbi);

							//remove item from list and delete BarButtonItem to avoid mem leak
							configuredServersDropDownItems.Remove(srvId);
							bbi.ItemClick -= this.bbiConfigureChosenServer_ItemClick;
							bbi.Dispose();
							bbi = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "LiveViewControl RemoveServersFromConfigureDropDown");
			}
		}

		/// <summary>
		/// Uses the node from the last mouse down. When there is none, it uses the focused node and
		/// keeps it in selectedNode. A level 0 node yields only a server. A level 1 node yields the
		/// camera plus the parent node's server, or the camera's ServerInfo when there is no
		/// parent. Other levels yield two nulls.
		/// </summary>
		private void GetCurrentSelectedTreeData(out CCServer server, out CCCamera camera)
		{
			if (selectedNode == null)
				selectedNode = this.serverTree.FocusedNode;

			camera = null;
			server = null;
			if (selectedNode != null)
			{
				if (selectedNode.Level == 0) //server node
				{
					camera = null;
					server = serverTree.GetDataRecordByNode(selectedNode) as CCServer;
				}
				else if (selectedNode.Level == 1) //camera node
				{
					camera = serverTree.GetDataRecordByNode(selectedNode) as CCCamera;
					server = (selectedNode.ParentNode != null) ? serverTree.GetDataRecordByNode(selectedNode.ParentNode) as CCServer : camera.ServerInfo;
				}
			}
		}

		/// <summary>
		/// Each entry is a position among the root (server) nodes, and positions past the end are
		/// skipped. For example, indexes [0, 3] with two root nodes changes only node 0.
		/// </summary>
		public void UpdateTreeImageIndex(List<int> indexes, int imageIndex)
		{
			if (indexes == null || indexes.Count == 0)
				return;

			bool shouldReturn = false;
			this.SafeInvoke(new Action<List<int>, int>(UpdateTreeImageIndex), out shouldReturn, indexes, imageIndex);
			if (shouldReturn) { return; }

			for (int i = 0; i < indexes.Count; i++)
			{
				int rootIndex = indexes[i];
				if (serverTree.Nodes.Count > rootIndex)
				{
					TreeListNode node = serverTree.Nodes[rootIndex];
					if (node != null)
					{
						node.StateImageIndex = imageIndex;
					}
				}
			}
		}

		/// <summary>
		/// For a server, the loading font is used only while both the server and the model are
		/// loading. A server that is loading while the model is not, and that has no load error,
		/// gets the normal font. A null record or a load error gets red bold italic. For a camera,
		/// a null record or an error camera shows red, a disabled camera shows black italic, and
		/// any other camera shows normal.
		/// </summary>
		private void serverTree_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
		{
			if (e.Node.Level == 0)
			{
				CCServer srv = serverTree.GetDataRecordByNode(e.Node) as CCServer;
				if (srv != null && srv.IsLoading && liveViewModel.IsLoadingCams)
				{
					e.Appearance.Font = ServerTreeServerNodeFontLoading;
					e.Appearance.ForeColor = ServerTreeNodeForegroundNormal;
				}
				else if (srv != null && !srv.HasLoadError)
				{
					e.Appearance.Font = ServerTreeServerNodeFontNormal;
					e.Appearance.ForeColor = ServerTreeNodeForegroundNormal;
				}
				else
				{
					e.Appearance.Font = ServerTreeServerNodeFontError;
					e.Appearance.ForeColor = ServerTreeNodeForegroundError;
				}
			}
			else if (e.Node.Level == 1)
			{
				CCCamera cam = serverTree.GetDataRecordByNode(e.Node) as CCCamera;
				if (cam == null || cam.IsErrorCam)
				{
					e.Appearance.Font = ServerTreeCameraNodeFontError;
					e.Appearance.ForeColor = ServerTreeNodeForegroundError;
				}
				else if (!cam.IsEnabled)
				{
					e.Appearance.Font = ServerTreeCameraNodeFontError;
					e.Appearance.ForeColor = ServerTreeNodeForegroundNormal;
				}
				else
				{
					e.Appearance.Font = ServerTreeCameraNodeFontNormal;
					e.Appearance.ForeColor = ServerTreeNodeForegroundNormal;
				}
			}
		}

		private void serverTree_NodesReloaded(object sender, EventArgs e)
		{
			this.serverTree.ExpandAll();
		}

		/// <summary>
		/// The numbers are positions in the ilServerTree strip. Unlike the cell style, a loading
		/// server takes its frame from ProgressThread whether or not the model is loading cameras.
		/// </summary>
		private void serverTree_GetStateImage(object sender, GetStateImageEventArgs e)
		{
			if (e.Node.Level == 0)
			{
				CCServer srv = serverTree.GetDataRecordByNode(e.Node) as CCServer;
				if (srv != null && srv.IsLoading)
				{
					e.NodeImageIndex = qualelia.CaptureCAM.Util.ProgressThread.GetInstance().GetCurrentIndex(3);
				}
				else if (srv != null && !srv.HasLoadError)
				{
					e.NodeImageIndex = 17;
				}
				else
				{
					e.NodeImageIndex = 19;
				}
			}
			else if (e.Node.Level == 1)
			{
				CCCamera cam = serverTree.GetDataRecordByNode(e.Node) as CCCamera;
				if (cam == null || cam.IsErrorCam)
				{
					e.NodeImageIndex = 12;
				}
				else if (!cam.IsEnabled)
				{
					e.NodeImageIndex = 14;
				}
				else
				{
					e.NodeImageIndex = 11;
				}
			}
		}

		/// <summary>
		/// Each ribbon handler wraps one model call and reports a failure through an error form
		/// with its own resource text.
		/// </summary>
		private void bbiAddServer_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				liveViewModel.AddServers();
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.DiscoverServer_Loading_Failed, "LiveViewControl bbiAddServer_ItemClick");
			}
		}

		private void bbiRefreshAllServers_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				liveViewModel.RefreshServers();
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.RefreshServers_Failed, "LiveViewControl bbiRefreshAllServers_ItemClick");
			}
		}

		/// <summary>
		/// Refreshes the server of the selected node, which is the parent server when a camera is
		/// selected.
		/// </summary>
		private void bbiRefreshServer_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				CCServer srv = null;
				CCCamera cam = null;
				GetCurrentSelectedTreeData(out srv, out cam);

				liveViewModel.RefreshServer(srv);
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.RefreshServers_Failed, "LiveViewControl bbiRefreshServer_ItemClick");
			}
		}

		private void bbiRemoveServer_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				CCServer srv = null;
				CCCamera cam = null;
				GetCurrentSelectedTreeData(out srv, out cam);

				// false removes only the server. The drop-down variant below passes true, which
				// includes its cameras. ClearServers follows the same pattern.
				liveViewModel.RemoveServer(srv, false);
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.RemoveServers_Failed, "LiveViewControl bbiRemoveServer_ItemClick");
			}
		}

		private void bbiClearServers_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				liveViewModel.ClearServers(false);
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.RemoveServers_Failed, "LiveViewControl bbiClearServers_ItemClick");
			}
		}

		private void bbiRemoveCamerasWithServer_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				CCServer srv = null;
				CCCamera cam = null;
				GetCurrentSelectedTreeData(out srv, out cam);

				liveViewModel.RemoveServer(srv, true);
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.RemoveServers_Failed, "LiveViewControl bbiRemoveCamerasWithServer_ItemClick");
			}
		}

		private void bbiRemoveCamerasWithClear_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				liveViewModel.ClearServers(true);
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.RemoveServers_Failed, "LiveViewControl bbiRemoveCamerasWithClear_ItemClick");
			}
		}

		private void bbiConfigureChosenServer_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				// The server comes from the Tag set when the dropdown item was created.
				CCServer srv = e.Item.Tag as CCServer;
				liveViewModel.ConfigureServer(srv);
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.ConfigureServers_Failed, "LiveViewControl bbiConfigureChosenServer_ItemClick");
			}
		}

		private void bbiNewPlayerConfig_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				// Anything other than an explicit Yes leaves the current layout in place.
				if (DialogForm.ShowYesNo(Program.Base, Properties.Resources.NewConfig_Confirmation, true, false) != ExtendedDialogResult.Yes)
					return;

				this.liveViewModel.NewLayout();
			}
			catch (Exception ex)
			{
				DialogForm.ShowException(Program.Base, ex.Message);
			}
		}

		private void bbiOpenPlayerConfig_ItemClick(object sender, ItemClickEventArgs e)
		{
			string fileName = null;
			// The dialog is disposed before loading starts. Cancelling returns without touching
			// the cam view.
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.DefaultExt = "ccl";
				ofd.AddExtension = true;
				ofd.Filter = Properties.Resources.FileFilter_Load_LayoutFiles;
				ofd.Multiselect = false;
				if (ofd.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
					return;

				fileName = ofd.FileName;
			}

			try
			{
				LoadLayout(fileName);
			}
			catch (Exception ex)
			{
				DialogForm.ShowException(Program.Base, ex.Message);
			}
		}

		/// <summary>
		/// Menu items are built fresh each time the menu opens, one per layout file from the model,
		/// with the full path in Tag and Hint. CloseUp disposes them again, so the list is always
		/// current and items do not pile up.
		/// </summary>
		private void mnuLayoutList_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var files = liveViewModel.GetLayoutFiles();
			foreach (var file in files)
			{
				var bbiLayoutFile = new BarButtonItem();
				bbiLayoutFile.Caption = Path.GetFileNameWithoutExtension(file);
				bbiLayoutFile.Hint = file;
				bbiLayoutFile.Tag = file;
				bbiLayoutFile.ItemClick += new ItemClickEventHandler(OnLayoutFileSelected);
				mnuLayoutList.AddItem(bbiLayoutFile);
			}
		}

		private void mnuLayoutList_CloseUp(object sender, EventArgs e)
		{
			if (mnuLayoutList.ItemLinks.Count == 0)
				return;

			// Items are collected before Clear, because clearing the links loses the only
			// reference to their items.
			List<BarItem> itemList = new List<BarItem>(mnuLayoutList.ItemLinks.Count);

			foreach (BarItemLink bil in mnuLayoutList.ItemLinks)
			{
				itemList.Add(bil.Item);
			}

			mnuLayoutList.ItemLinks.Clear();

			foreach (BarItem bi in itemList)
			{
				bi.Dispose();
			}
		}

		private void OnLayoutFileSelected(object sender, ItemClickEventArgs e)
		{
			string file = e.Item.Tag as string;
			if (string.IsNullOrEmpty(file))
				return;

			try
			{
				LoadLayout(file);
			}
			catch (Exception ex)
			{
				qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "LiveViewControl OnLayoutFileSelected Could not open file {0}", file);

				// The resource holds a literal backslash-r-backslash-n sequence, which is turned
				// into a real line break. Yes removes the unreadable file from the history.
				if (DialogForm.ShowYesNo(Program.Base, Properties.Resources.Layout_FileNotOpened.Replace("\\r\\n", "\r\n"), true, false) == ExtendedDialogResult.Yes)
					liveViewModel.RemoveLayoutFromFileHistory(file);
			}
		}

		private void LoadLayout(string fileName)
		{
			// If the model fails to load, the old cam view stays in place. The file is added to
			// the history only after the view has been rebuilt without an exception.
			liveViewModel.LoadLayout(fileName);
			// While the cam view is torn down and rebuilt, ribbon page changes are cancelled. The
			// handler is detached again afterwards, even if InitCamView throws.
			actRibbon.SelectedPageChanging += RibbonPageChangedDuringLoad;
			try
			{
				liveViewModel.ClearCamView();
				this.pnlBody.Controls.Clear();
				InitCamView();
			}
			finally
			{
				actRibbon.SelectedPageChanging -= RibbonPageChangedDuringLoad;
			}
			liveViewModel.AddLayoutToFileHistory(fileName);
		}

		private void RibbonPageChangedDuringLoad(object sender, DevExpress.XtraBars.Ribbon.RibbonPageChangingEventArgs e)
		{
			e.Cancel = true; //Do not change page while loading layout
		}

		private void bbiSavePlayerCnfg_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveLayout();
		}

		private void bbiSaveDefaultCnfg_ItemClick(object sender, ItemClickEventArgs e)
		{
			// A layout becomes the startup layout only when a file was actually saved. A cancelled
			// or failed save yields null.
			string fileName = SaveLayout();
			if (string.IsNullOrEmpty(fileName))
				return;

			liveViewModel.SetLayoutAsStartUp(fileName);
		}

		/// <summary>
		/// Suggests the folder and name of the currently loaded layout. If that path cannot be
		/// split, the error is logged and the dialog opens without the suggestion. Returns the
		/// saved path, or null on cancel or error, and shows errors to the user.
		/// </summary>
		private string SaveLayout()
		{
			try
			{
				using (SaveFileDialog sfd = new SaveFileDialog())
				{
					if (!string.IsNullOrEmpty(LiveConfig.Instance.LoadedLayoutFile))
					{
						try
						{
							sfd.InitialDirectory = Path.GetDirectoryName(LiveConfig.Instance.LoadedLayoutFile);
							sfd.FileName = Path.GetFileName(LiveConfig.Instance.LoadedLayoutFile);
						}
						catch (Exception ex)
						{
							qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "LiveViewControl SavePlayerConfig");
						}
					}
					sfd.DefaultExt = "ccl";
					sfd.AddExtension = true;
					sfd.Filter = Properties.Resources.FileFilter_Save_LayoutFiles;
					sfd.OverwritePrompt = true;
					if (sfd.ShowDialog() == DialogResult.OK)
					{
						liveViewModel.SaveLayout(sfd.FileName);
						liveViewModel.AddLayoutToFileHistory(sfd.FileName);
						return sfd.FileName;
					}
					return null;
				}
			}
			catch (Exception ex)
			{
				DialogForm.ShowException(Program.Base, ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Loads last active layout file if available
		/// </summary>
		public void TryLoadPrevLayout()
		{
			// Same rebuild as LoadLayout, but only when the model reports that a previous layout
			// was loaded. The file history is not touched.
			if (liveViewModel.TryLoadPrevLayout())
			{
				actRibbon.SelectedPageChanging += RibbonPageChangedDuringLoad;
				try
				{
					liveViewModel.ClearCamView();
					this.pnlBody.Controls.Clear();
					InitCamView();
				}
				finally
				{
					actRibbon.SelectedPageChanging -= RibbonPageChangedDuringLoad;
				}
			}
		}

		private void bbiFullscreen_ItemClick(object sender, ItemClickEventArgs e)
		{
			ScreenModes screenMode = ScreenModes.Normal;
			// The main form switches mode only when ToggleScreenMode actually changed the mode
			// from Normal.
			if (ToggleScreenMode(false, out screenMode))
			{
				MainForm.Instance.SwitchScreenMode(screenMode);
			}
		}

		private void bbiVersionHistory_ItemClick(object sender, ItemClickEventArgs e)
		{
			// A missing file is reported directly. A null process from ShellOpen is turned into an
			// exception, so it reaches the same error form as a failed start.
			string file = "..\\versions_cap.htm".GetAbsolutePath();
			if (!File.Exists(file))
			{
				DialogForm.ShowException(Program.Base, string.Format(Properties.Resources.AboutForm_VersionHistoryFileNotFound, file));
				return;
			}

			try
			{
				if (ShellOpen(file) == null)
					throw new Exception("Process of the default browser could not be started");
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(string.Format(Properties.Resources.AboutForm_OpenVersionHistoryFailed, file), "LiveViewControl bbiVersionHistory_ItemClick");
			}
		}

		private void bbiSupport_ItemClick(object sender, ItemClickEventArgs e)
		{
			string file = "..\\support.htm".GetAbsolutePath();
			if (!File.Exists(file))
			{
				DialogForm.ShowException(Program.Base, string.Format(Properties.Resources.AboutForm_SupportInformationFileNotFound, file));
				return;
			}

			try
			{
				if (ShellOpen(file) == null) throw new Exception("Process of the default browser could not be started");
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(string.Format(Properties.Resources.AboutForm_OpenSupportInformationFailed, file), "LiveViewControl bbiSupport_ItemClick");
			}
		}

		// Mono's shell execute finds the desktop's opener but does not run it: there the file or folder goes to xdg-open itself.
		static Process ShellOpen(string path)
		{
			// The path is wrapped in quotes so that xdg-open receives a path with spaces as one
			// argument. Process.Start can return null when no new process is started.
			return Environment.OSVersion.Platform == PlatformID.Unix ? Process.Start("xdg-open", $"\"{path}\"") : Process.Start(path);
		}

		private void bbiManagerLog_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "qualelia", "garreNix", "Manager", "log");
				// A missing directory is thrown as an exception, so it shares the error form with
				// a failed open. The process returned is not checked here.
				if (!Directory.Exists(dir)) throw new Exception($"Directory {dir} not found");
				ShellOpen(dir);
			}
			catch(Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.AboutForm_OpenLocationMgrFailed, "LiveViewControl bbiManagerLog_ItemClick");
			}
		}

		private void bbiPlayerLog_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "qualelia", "garreNix", "Log");
				if (!Directory.Exists(dir)) throw new Exception($"Directory {dir} not found");
				ShellOpen(dir);
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.AboutForm_OpenLocationPlayerFailed, "LiveViewControl bbiPlayerLog_ItemClick");
			}
		}

		private void bbiSaveSupport_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				qualelia.evriZa.SilentRunner.CreateSupportFile();
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.AboutForm_evriZaFailed, "LiveViewControl bbiSaveSupport_ItemClick");
			}
		}

		private void bbiAbout_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				using (About about = new About())
				{
					about.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.AboutForm_OpenAboutFailed, "LiveViewControl bbiAbout_ItemClick");
			}
		}

		private void bbiLanguage_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				// A Check-style item toggles Down on each click. Clicking the language that is
				// already selected sets Down back to true, so one item always stays checked.
				var clickedItem = e.Item as BarButtonItem;
				if (clickedItem == null) return;
				var selectedLanguage = clickedItem.Tag as CCLanguage;
				if (selectedLanguage != null && !selectedLanguage.IsSelected)
				{
					ClearLanguageSelections();
					selectedLanguage.Apply();
				}
				else
				{
					clickedItem.Down = true;
				}
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(Properties.Resources.Language_Error, "LiveViewControl bbiLanguage_ItemClick");
			}
		}

		private void bbiSettings_ItemClick(object sender, ItemClickEventArgs e)
		{
			using (ManagerSettingsForm form = new qualelia.CaptureCAM.Forms.ManagerSettingsForm())
			{
				form.ShowDialog();
			}
		}

		private void serverTree_MouseDown(object sender, MouseEventArgs e)
		{
			// Middle and other buttons leave the current selection and state as they are.
			if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
				return;

			// The selection is cleared first, so a click on empty space or a column header leaves
			// no server or camera selected, and the context commands do nothing.
			this.selectedNode = null;
			this.selectedServer = null;
			this.selectedCamera = null;

			TreeListHitInfo hit = this.serverTree.CalcHitInfo(new Point(e.X, e.Y));
			// Only a hit on a cell or a row indicator with a node counts. For any other hit the
			// state returns to None.
			if (hit == null || hit.HitTest == null || (hit.HitInfoType != HitInfoType.Cell && hit.HitInfoType != HitInfoType.RowIndicator) || hit.HitTest.Node == null)
			{
				currMouseState = MouseState.None;
				return;
			}

			selectedNode = hit.HitTest.Node;

			CCServer server = null;
			CCCamera cam = null;

			server = serverTree.GetDataRecordByNode(selectedNode) as CCServer;
			if (server == null)
				cam = serverTree.GetDataRecordByNode(selectedNode) as CCCamera;

			if (server == null && cam == null)
			{
				currMouseState = MouseState.None;
				return;
			}

			this.selectedServer = server;
			this.selectedCamera = cam;

			if (e.Button == MouseButtons.Left)
			{
				if (server != null)
				{
					//left click on server
					currMouseState = MouseState.LeftOnServer;
				}
				else
				{
					//left click on camera
					currMouseState = MouseState.LeftOnCamera;
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				if (server != null)
				{
					// Focusing the node lets ribbon commands that read the focused node act on the
					// right-clicked server.
					serverTree.FocusedNode = selectedNode;

					currMouseState = MouseState.RightOnServer;
				}
				else
				{
					currMouseState = MouseState.RightOnCamera;
				}
			}
		}

		/// <summary>
		/// The first move with the left button down on a camera checks that it can be dragged and
		/// records the start point. Later moves start the drag once the Euclidean distance reaches
		/// MinMoveForDrag. From ptDrag (10,10), a move to (16,17) gives about 9.22 and waits, while
		/// (16,18) gives 10 and starts the drag.
		/// </summary>
		private void serverTree_MouseMove(object sender, MouseEventArgs e)
		{
			if (selectedNode == null || currMouseState == MouseState.None || e.Button != MouseButtons.Left)
				return;

			if (currMouseState == MouseState.LeftOnCamera)
			{
				draggedCam = serverTree.GetDataRecordByNode(selectedNode) as CCCamera;
				if (draggedCam == null || draggedCam.IsErrorCam)
				{
					currMouseState = MouseState.None;
					return;
				}
				// A camera without a channel Id is logged with its dump and is not dragged.
				if (string.IsNullOrEmpty(draggedCam.ChannelId))
				{
					qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "EMPTY CHANNEL ID found. Camera dump: " + draggedCam.DumpInfo(true));
					currMouseState = MouseState.None;
					return;
				}
				currMouseState = MouseState.StartDragCamera;
				this.ptDrag = e.Location;
			}
			else if (currMouseState == MouseState.StartDragCamera)
			{
				if (Math.Sqrt(Math.Pow(e.X - this.ptDrag.X, 2) + Math.Pow(e.Y - this.ptDrag.Y, 2)) < MinMoveForDrag)
					return;

				//refresh server info
				if (liveViewModel != null)
					liveViewModel.RefreshServer(draggedCam.ServerInfo);

				currMouseState = MouseState.DragCamera;
				// The drag image is offset half a cursor width to the left and half a cursor
				// height down. DoDragDrop blocks until the drop ends, and the drag object is
				// disposed even if it throws.
				DraggedTreeNode dtn = new DraggedTreeNode(draggedCam.ChannelId, new List<IDraggableObject> { draggedCam }, new Point(-1 * Cursor.Size.Width / 2, Cursor.Size.Height / 2), this.serverTree);
				try
				{
					this.DoDragDrop(dtn, DragDropEffects.Copy);
				}
				finally
				{
					if (dtn != null)
						dtn.Dispose();
				}

				currMouseState = MouseState.None;
				ptDrag = Point.Empty;
				draggedCam = null;
			}
		}

		private void serverTree_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
				return;

			// Releasing the left button always ends a drag or click. Releasing the right button
			// opens the context menu only when the button went down on a server.
			if (e.Button == MouseButtons.Left)
			{
				currMouseState = MouseState.None;
				ptDrag = Point.Empty;
				draggedCam = null;
			}
			else if (currMouseState == MouseState.RightOnServer)
			{
				this.mnuServerContext.ShowPopup(this.serverTree.PointToScreen(e.Location));
			}
		}

		private void serverTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Uses the camera stored by the MouseDown that precedes the double-click. A
			// double-click on a server adds nothing.
			if (selectedCamera != null)
				liveViewModel.AddCamToView(selectedCamera);
		}

		private void bbiRemoveServerContext_ItemClick(object sender, ItemClickEventArgs e)
		{
			// The context commands act on the server from the last mouse down, not on the focused
			// node. Configure passes it on even when it is null.
			if (this.selectedServer != null)
				liveViewModel.RemoveServer(this.selectedServer, false);
		}

		private void bbiRefreshServerContext_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (this.selectedServer != null)
				liveViewModel.RefreshServer(this.selectedServer);
		}

		private void bbiConfigureServerContext_ItemClick(object sender, ItemClickEventArgs e)
		{
			liveViewModel.ConfigureServer(this.selectedServer);
		}

		#region IVisualRibbonProvider Members

		/// <summary>
		/// Pages and PageCategories are the arrays copied in InitRibbon, and QuickAccessItems is
		/// the set rebuilt from the stored Ids.
		/// </summary>
		public DevExpress.XtraBars.Ribbon.RibbonPage[] Pages { get { return this.pages; } }

		public DevExpress.XtraBars.Ribbon.RibbonPageCategory[] PageCategories { get { return this.pageCategories; } }

		public DevExpress.XtraBars.Ribbon.ApplicationMenu AppMenu
		{
			get { return this.appMnuLiveView; }
		}

		public bool AllowApplicationShutdown
		{
			get { return true; }
		}

		public HashSet<BarItem> QuickAccessItems { get { return qatItems; } }

		public bool AllowQuickAccessCustomize { get { return false; } }

		/// <summary>
		/// The ribbon actually on screen, supplied by the host. OnShowView, OnHideView, LoadLayout
		/// and TryLoadPrevLayout attach handlers or items to it.
		/// </summary>
		private DevExpress.XtraBars.Ribbon.RibbonControl actRibbon;
		public void AttachRibbon(DevExpress.XtraBars.Ribbon.RibbonControl ribbon)
		{
			actRibbon = ribbon;
		}
		public void ReactivateActiveTab()
		{
			ribbonProvider.ReactivateActiveTab();
		}

		public void RefreshLiveServer(CCServer server)
		{
			if (server == null)
				return;

			bool shouldReturn = false;
			// After the SafeInvoke step, a non-null server is refreshed through the model.
			this.SafeInvoke(new Action<CCServer>(RefreshLiveServer), out shouldReturn, server);
			if (shouldReturn) { return; }

			liveViewModel.RefreshServer(server);
		}

		public void ActivateCamview()
		{
			// Activating or freezing only toggles the model's IsActivated. The calls have no
			// effect when there is no model.
			if (liveViewModel != null) liveViewModel.IsActivated = true;
		}

		public void FreezeCamview()
		{
			if (liveViewModel != null) liveViewModel.IsActivated = false;
		}

		public void DisableCamviewLoginChange()
		{
			if (liveViewModel != null) liveViewModel.DisableCamviewLoginChange();
		}

		public void EnableCamviewLoginChange()
		{
			if (liveViewModel != null) liveViewModel.EnableCamviewLoginChange();
		}

		public void SwitchLiveAll()
		{
			if(liveViewModel?.CamViewControl is view.ICamView3 viewModel)
			{
				// Passes false where the constructor passes true for the same command.
				viewModel.ExecuteCommand(view.ICamView3Commands.SwitchAllLive, false);
			}
		}

		public bool ForceUpdate { get; set; }

		/// <summary>
		/// Ignored while the view is hidden. Otherwise the model is told first. Then each camera is
		/// compared with the last status seen for its Id, and the tree is refreshed for every new
		/// Id and every name change. For example, a status with three cameras, two of them new,
		/// refreshes the tree twice.
		/// </summary>
		public void UpdateStatus(string servername, CCStatus status)
		{
			if (!bIsShown) return;
			liveViewModel.OnServerStateChanged(servername, status);

			foreach (CameraStatus cs in status.Cameras)
			{
				CameraStatus Prev;
				if (serverStatus.TryGetValue(cs.Id, out Prev))
				{
					if ((Prev.Name.CompareTo(cs.Name)) != 0)
					{
						serverStatus[cs.Id] = cs;
						UpdateServerTree();
					}
				}
				else
				{
					serverStatus.Add(cs.Id, cs);
					UpdateServerTree();
				}
			}
		}

		/// <summary>
		/// The remaining monitor members do nothing and report no interest, so only server status
		/// and lost connections reach the model.
		/// </summary>
		public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly)
		{ }

		public void SetLicenseInfo(string servername, LicenseInfo licenseInfo)
		{ }

		public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo)
		{ }

		/// <summary>
		/// Like UpdateStatus, a lost connection is passed on only while the view is shown.
		/// </summary>
		public void ConnectionLost(string servername)
		{
			if (!bIsShown) return;
			liveViewModel.OnNotConnectedServer(servername);
		}

		public void UpdateCameraStatistics(List<byte[]> diagnostics)
		{ }

		public bool MonitorCameraStatistics { get { return false; } }

		public bool MonitorRtspClientsInfo { get { return false; } }

		public List<DiagnoseRequest> GetCameraStatisticsRequests()
		{
			return null;
		}

		public bool MonitorCameraStatus { get { return false; } }

		public bool MonitorCameraStatusOnly { get { return false; } }

		public string CameraIdToMonitor { get { return null; } }

		public bool MonitorLicense { get { return false; } }
		public bool MonitorClientsInfo { get { return false; } }

		#endregion

		/// <summary>
		/// Existing language items are cleared before the new ones are built. The Any check
		/// therefore only skips a language equal to one added earlier in this same call, so a
		/// duplicate in the input list appears once. A null list just empties the menu. The item
		/// matching the current UI culture is checked and marked selected, and all others are
		/// marked not selected.
		/// </summary>
		internal void SetLanguages(List<CCLanguage> languages)
		{
			bool mustReturn;
			this.SafeInvoke(new Action<List<CCLanguage>>(this.SetLanguages), out mustReturn, languages);
			if (mustReturn)
			{
				return;
			}
			if (this.languageRibbonItems.Count > 0)
			{
				this.ClearLanguageRibbonItems(false);
			}
			if (languages == null)
			{
				this.mnuLanguages.ItemLinks.Clear();
				return;
			}
			var actLanguage = CCLanguage.GetLanguageStringOnly(System.Globalization.CultureInfo.CurrentUICulture.Name);
			foreach (var language in languages)
			{
				if (this.languageRibbonItems.Any(item => ((CCLanguage)item.Tag).CompareTo(language) == 0))
				{
					continue;
				}
				BarButtonItem barButtonItem = new BarButtonItem();
				int newItemId = int.MaxValue;
				BarItem checkItem = this.ribbon.Items.FindById(newItemId);
				// Same downward Id search as the configure dropdown. When no free Id is left, the
				// remaining languages are not added.
				while (checkItem != null && newItemId >= 0)
				{
					newItemId--;
					checkItem = this.ribbon.Items.FindById(newItemId);
				}
				if (newItemId < 0)
				{
					return;
				}
				barButtonItem.Id = newItemId;
				barButtonItem.Name = $"bbiLanguage{newItemId}";
				barButtonItem.Tag = language;
				barButtonItem.ItemClick += this.bbiLanguage_ItemClick;

				barButtonItem.Caption = language.Text;
				barButtonItem.ButtonStyle = BarButtonStyle.Check;
				if (language.IsSameCulture(actLanguage))
				{
					barButtonItem.Down = true;
					language.IsSelected = true;
				}
				else
				{
					language.IsSelected = false;
				}
				this.ribbon.Items.Add(barButtonItem);
				this.mnuLanguages.ItemLinks.Add(barButtonItem);
				this.languageRibbonItems.Add(barButtonItem);
			}
		}

		/// <summary>
		/// With disposing false, each item is removed from the ribbon and the menu links are
		/// cleared. With true, items are only unhooked and disposed. The list is emptied in both
		/// cases.
		/// </summary>
		private void ClearLanguageRibbonItems(bool disposing)
		{
			foreach (BarButtonItem item in this.languageRibbonItems)
			{
				if (item != null)
				{
					item.ItemClick -= this.bbiLanguage_ItemClick;
					if (!disposing)
						this.ribbon.Items.Remove(item);
					item.Dispose();
				}
			}
			if (!disposing)
				this.mnuLanguages.ItemLinks.Clear();
			this.languageRibbonItems.Clear();
		}

		/// <summary>
		/// Unchecks and unmarks every selected language before the clicked one is applied.
		/// </summary>
		private void ClearLanguageSelections()
		{
			foreach (BarButtonItem item in this.languageRibbonItems)
			{
				CCLanguage lan = (CCLanguage)item.Tag;
				if (lan.IsSelected)
				{
					item.Down = false;
					lan.IsSelected = false;
				}
			}
		}

		/// <summary>
		/// Returns true and sets the new mode only when the current mode is Normal. Any other
		/// current mode is returned unchanged with false. When the model cannot report a mode, the
		/// result is Normal and false.
		/// </summary>
		public bool ToggleScreenMode(bool altKeyPressed, out ScreenModes newScreenMode)
		{
			ScreenModes screenMode;
			if (liveViewModel.GetCurrentScreenMode(out screenMode))
			{
				if (screenMode == ScreenModes.Normal)
				{
					// With Alt held, several monitors give FullAllScreens and a single monitor gives
					// FullScreen. Without Alt, a maximized main form gives FullScreen,
					// otherwise Enlarged.
					if (altKeyPressed)
						newScreenMode = (System.Windows.Forms.Screen.AllScreens.Length > 1 ? ScreenModes.FullAllScreens : ScreenModes.FullScreen);
					else
						newScreenMode = (MainForm.Instance.WindowState == FormWindowState.Maximized ? ScreenModes.FullScreen : ScreenModes.Enlarged);
					liveViewModel.SetScreenMode(newScreenMode);
					return true;
				}
				else
				{
					newScreenMode = screenMode;
					return false;
				}
			}
			newScreenMode = ScreenModes.Normal;
			return false;
		}

		/// <summary>
		/// Hands the cam view to the caller and removes it from pnlBody only when it is there.
		/// ResetScreenMode puts it back.
		/// </summary>
		public bool DetachCamView(out Control camview)
		{
			camview = liveViewModel.CamViewControl;
			if (this.pnlBody.Controls.Contains(camview))
			{
				this.pnlBody.Controls.Clear();
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// The panel is emptied first, so the cam view is not added twice.
		/// </summary>
		public void ResetScreenMode()
		{
			liveViewModel.SetScreenMode(ScreenModes.Normal);
			this.pnlBody.Controls.Clear();
			this.pnlBody.Controls.Add(liveViewModel.CamViewControl);
		}

		public void UpdateScreenMode(ScreenModes mode)
		{
			liveViewModel.SetScreenMode(mode);
		}

		private void tooltipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			// The hit is computed from the current cursor position. A tooltip is supplied only for
			// a server that has finished loading with an error.
			TreeListHitInfo hit = this.serverTree.CalcHitInfo(this.serverTree.PointToClient(Cursor.Position));
			if (hit != null && hit.HitTest != null && hit.HitTest.Node != null)
			{
				CCServer server = (this.serverTree.GetDataRecordByNode(hit.HitTest.Node) as CCServer);
				if (server != null && !server.IsLoading && server.HasLoadError)
				{
					e.Info = GetErrorNodeTooltip(hit.HitTest.Node, server.LoadErrorMsg, server.LoadExceptionMsg);
				}
			}
		}

		private DevExpress.Utils.ToolTipControlInfo GetErrorNodeTooltip(TreeListNode node, string title, string msg)
		{
			if (node == null)
			{
				return null;
			}
			// The cached tooltip is reused for the same node even if the error text has changed
			// since it was built.
			if (ttcErrorNode != null && ttcErrorNode.Object == node)
			{
				return ttcErrorNode;
			}

			ttcErrorNode = new DevExpress.Utils.ToolTipControlInfo(node, msg, title);
			ttcErrorNode.ToolTipImage = TreeImages.GetImage(TreeImageIndex.ServerError);
			return ttcErrorNode;
		}

		private void actRibbon_ShowCustomizationMenu(object sender, RibbonCustomizationMenuEventArgs e)
		{
			// The link is added to the customization menu once and then only shown or hidden.
			if (biRemoveLayoutLink == null)
			{
				biRemoveLayoutLink = e.CustomizationMenu.AddItem(biRemoveLayout);
			}
			string ext = "";
			// The item's Tag is taken as a path. Only an extension equal to ".ccl"
			// (case-sensitive) shows the command. For example, "Lay.ccl" shows it, while "Lay.CCL"
			// hides it and clears layoutToRemove.
			if (e.Link != null && e.Link.Item.Tag is string && !string.IsNullOrEmpty((string)e.Link.Item.Tag))
			{
				ext = Path.GetExtension((string)e.Link.Item.Tag);
			}

			if (ext.Equals(".ccl"))
			{
				biRemoveLayoutLink.Visible = true;
				layoutToRemove = (string)e.Link.Item.Tag;
			}
			else
			{
				biRemoveLayoutLink.Visible = false;
				layoutToRemove = "";
			}
		}

		private void biRemoveLayout_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Ignores clicks from any item other than biRemoveLayout. layoutToRemove holds the
			// path chosen in the last customization menu.
			if (e.Item != biRemoveLayout)
				return;

			liveViewModel.RemoveLayoutFromFileHistory(layoutToRemove);
		}

	}
}
