using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using qualelia.Client;
using qualelia.Client.View;
using qualelia.Client.ClientProperties;
using qualelia.Client.Data;
using qualelia.CaptureCAM;
using qualelia.ConfigClasses;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.Logging;
using qualelia.framework;
using qualelia.Client.Sal;
using DevExpress.XtraEditors;
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.View.velveNor.Properties;
using qualelia.Client.View.DocManager;
using qualelia.View.Utility.Controls;
using System.Threading;
using DevExpress.XtraBars.Docking;
using qualelia.View.Utility.Defaults;

namespace qualelia.View.velveNor
{
	internal partial class CamView : Control, ICamView5
	{
		/// <summary>
		/// Adds a camera control for every channel id, either appended or inserted in the tree
		/// </summary>
		/// <param name="ids">The channel ids of the cameras to add</param>
		/// <param name="insert"><see langword="true"/> to insert the cameras instead of adding them</param>
		private void InternalAddChannels(string[] ids, bool insert)
		{
			provider.BeginRemoveReferences();
			IChannelInfo[] infos = host.DataProvider.AddReferences(ids);
			CamControl lastSelectedCam = replayMaster ?? aaTree.GetLastSelectedControl() as CamControl;
			List<CamControl> newCams = new List<CamControl>();
			List<string> servers = new List<string>();
			for (int i = 0; i < infos.Length; i++)
			{
				CamControl newCam = new CamControl(this);
				newCam.KeyFramesOnly = settings.keyFrameOnly == 1;
				newCam.SetCamInfo(infos[i], ids[i], true);
				if (insert)
					aaTree.Insert(newCam);
				else
					aaTree.Add(newCam);
				newCam.ReorderControls();
				cams.Add(newCam);

				newCam.VideoSegmentsChanged += OnVideoSegmentsChanged;
				newCam.StateChanged += new CamChangeEventHandler(OnCamStateChanged);
				newCam.CamPlayerModeChanged += new CamPlayerModeChangedHandler(OnCamPlayerModeChanged);
				newCam.InternalZoomChanged += new CamChangeEventHandler(OnCamZoomChanged);
				newCam.MouseUp += new MouseEventHandler(OnChildMouseUp);
				newCam.KeyDown += new KeyEventHandler(OnChildKeyDown);
				newCam.KeyUp += new KeyEventHandler(OnChildKeyUp);
				newCam.LoginChanged += OnLoginChanged;
				newCam.OnSelectCameraForJoystick += OnSelectCameraForJoystick;
				newCam.EosReached += OnEosReached;

				newCams.Add(newCam);
				string server = newCam.Server;
				if (!string.IsNullOrEmpty(server) && !servers.Contains(server))
					servers.Add(server);
			}
			if (_videoSegmentsWorker != null)
				_videoSegmentsWorker.ForceUpdate(servers);
			provider.EndRemoveReferences();

			//new cams take over the state of the last selected cam
			if (lastSelectedCam != null && newCams.Count > 0)
			{
				AsyncInvokeForAllCamsWithoutHandling(cam => cam.CloneCamState(lastSelectedCam), newCams, () =>
				{
					UpdateCommandLayout();
					AddChannelsPostAction();
				});
				return;
			}
			AddChannelsPostAction();
		}
		private void AddChannelsPostAction()
		{
			UpdateCamInfo();
			UpdateCamOrder();
			UpdateCamKeyframes();
			UpdateLiveStreamMode();
			UpdateLineDock(false);
			if (timeLine.IsVisible)
			{
				if (videoSegmentsHelper != null)
					videoSegmentsHelper.UpdateSelections(bIsHandleCreated ? new Action(UpdateTimeLineData) : null);
				if (!timeLine.Collapsed)
				{
					UpdateTimeLineData();
					DoLayout();
				}
			}
		}

		// INTERFACE PUBLICS

		public IViewHost3 Host { get { return host as IViewHost3; } }
		public DelayProvider Provider { get { return provider; } }
		public IChannelIdParser ChannelParser { get { return ((IViewHost3)(host as IViewHost3)).GetService(typeof(IChannelIdParser)) as IChannelIdParser; } }
		public Control MainControl { get { return this; } }
		public string ViewType { get { return PluginViewType; } }
		public string ViewName { get { return title; } set { title = value; } }
		/// <summary>
		/// Dertermines if the movement of the panes is allowed
		/// </summary>
		public bool Locked { get { return bLocked; } set { bLocked = value; UpdateTreeInteraction(); } }
		public bool Hidden
		{
			get { return bHidden; }
			set
			{
				if (bHidden != value)
				{
					bHidden = value;
					if (bHidden)
						Freeze();
					else
						Resume();
				}
			}
		}
		public bool Realtime { get { return bRealtime; } set { bRealtime = value; if (value) BtnSetCamsLive_Click(this, EventArgs.Empty); else BtnPauseReplay_Click(this, EventArgs.Empty); } }
		public TimeSpan UpdateTime { get { return TimeSpan.FromMilliseconds(250); } }
		public void AdvanceTime(long timeRef, bool bTimeResync)
		{
			scenario.AdvanceTime(timeRef);

			foreach (CamControl cam in cams)
				cam.AdvanceTime(timeRef);


			dtActivate = timeRef == long.MaxValue ? DateTime.MaxValue : new DateTime(timeRef);
			currActivateTime = timeRef;

			//Important to resume all normal cams before resuming the scenario cams.
			//If not the replaySpeed would be altered if the normal cams are being restarted
			if (scenarioState == 1)
			{
				foreach (CamControl scenarioNewCam in scenarioNewCams)
					scenarioNewCam.AdvanceTime(timeRef);

				SetScenarioCommands(false);
				scenarioState = 2;
				this.scenarioTimer.Start();
			}
		}
		public long GetRefTime() { return currActivateTime; }
		/// <summary></summary>
		public void HandleBeginDrag()
		{
		}
		/// <summary></summary>
		public void HandleEndDrag()
		{
		}
		/// <summary></summary>
		public void OnChannelsUpdated()
		{
			provider.BeginRemoveReferences();
			foreach (CamControl cam in cams)
				cam.OnChannelUpdated();
			provider.EndRemoveReferences();
		}
		/// <summary></summary>
		/// <param name="xmlOut"></param>
		private void SaveCamData(XmlTextWriter xmlOut)
		{
			//start of the CamData node
			xmlOut.WriteStartElement("CamData");
			foreach (CamControl cam in cams)
			{
				//start of the camera node
				xmlOut.WriteStartElement("Camera");
				cam.SaveToXml(xmlOut);
				xmlOut.WriteElementString("Location", aaTree.GetLocation(cam));
				//end of the camera node
				xmlOut.WriteEndElement();
			}
			//end of the CamData node
			xmlOut.WriteEndElement();
		}
		/// <summary></summary>
		/// <param name="xmlOut"></param>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			//start of the camview node
			xmlOut.WriteStartElement(PluginViewType);
			settings.SaveToXml(xmlOut);

			//save the DockItem persistent settings
			timeLine.SaveToXml(xmlOut);

			UsersCache.Save(xmlOut);

			aaTree.SaveToXml(xmlOut);

			SaveCamData(xmlOut);

			scenario.CreateSettings().SaveToXml(xmlOut);
			//end of the camview node
			xmlOut.WriteEndElement();
		}
		/// <summary></summary>
		/// <param name="xmlIn"></param>
		private void LoadCamData(XmlNode xmlIn)
		{
			xmlIn = xmlIn["CamData"];
			if (xmlIn == null)
			{
				//if no camdata are present the entire tree should be cleared
				aaTree.RemoveEmptyLeafs();
				return;
			}
			XmlNodeList nodeList = xmlIn.SelectNodes("child::" + "Camera");

			provider.BeginRemoveReferences();
			SuspendLayout();
			List<string> servers = new List<string>();
			foreach (XmlNode node in nodeList)
			{
				try
				{
					CamControl newCam = CamControl.LoadFromXml(node["CamControl"], this);
					aaTree.GetLeafAt(node["Location"].InnerText).Child = newCam;
					cams.Add(newCam);
					string server = newCam.Server;
					if (!string.IsNullOrEmpty(server))
					{
						if (!servers.Contains(server))
							servers.Add(server);
					}
				}
				catch (Exception ee)
				{
#if DEBUG
					Debug.WriteLine(ee.ToString());
#endif
				}
			}
			aaTree.RemoveEmptyLeafs();
			if (_videoSegmentsWorker != null)
				_videoSegmentsWorker.ForceUpdate(servers);
			provider.EndRemoveReferences();
			ResumeLayout(false);
			PerformLayout();
		}
		/// <summary></summary>
		/// <param name="xmlIn"></param>
		public void LoadFromXml(XmlNode xmlIn)
		{
			if (xmlIn == null)
				return;

			xmlIn = xmlIn[PluginViewType];
			if (xmlIn != null)
			{
				settings.LoadFromXml(xmlIn, Host.DataProvider);

				XmlNode tmpNode = xmlIn["TimeLine"];
				if (tmpNode != null)
					timeLine.LoadFromXml(tmpNode);

				UpdateRibbonInfoCommands();

				aaTree.LoadFromXml(xmlIn);

				UsersCache.Load(xmlIn);
				LoadCamData(xmlIn);

				//update the properties of the scenario to the newly loaded values
				//and apply them
				scenarioTimer.Interval = settings.ruleDelay;
				scenario.ApplySettings(ScenarioSettings.LoadFromXml(xmlIn));

				//set the the selectAll related fields wether select all was on when exiting this view or not
				SetSelectAllButtonState(settings.selectAll);
				aaTree.UpdateSelectedLeafs(settings.selectAll);

				CamControl.SegmentRefreshMs = settings.lineRefreshMs;

				//Initialize the image skip options
				if (viewRibbon != null && viewRibbon.NextFrameItem != null && viewRibbon.PrevFrameItem != null)
				{
					//part for the repeat buttons used in the Qpanel
					int intValue = (int)(1000 / settings.skipSpeed);
					ClickRepeater.Instance.SetInterval(intValue);
				}
				else
				{
					//part for the original buttons used in the Manager
					btnPrevImage.SkipImageFps = btnNextImage.SkipImageFps = settings.skipSpeed;
				}

				foreach (CamControl cam in cams)
				{
					if (settings.keyFrameOnly == 1)
						cam.KeyFramesOnly = true;

					cam.VideoSegmentsChanged += OnVideoSegmentsChanged;
					cam.StateChanged += new CamChangeEventHandler(OnCamStateChanged);
					cam.CamPlayerModeChanged += new CamPlayerModeChangedHandler(OnCamPlayerModeChanged);
					cam.InternalZoomChanged += new CamChangeEventHandler(OnCamZoomChanged);
					cam.MouseUp += new MouseEventHandler(OnChildMouseUp);
					cam.KeyDown += new KeyEventHandler(OnChildKeyDown);
					cam.KeyUp += new KeyEventHandler(OnChildKeyUp);
					cam.LoginChanged += OnLoginChanged;
					cam.OnSelectCameraForJoystick += OnSelectCameraForJoystick;
					cam.EosReached += OnEosReached;
				}

				UpdateCamInfo();
				UpdateCamOrder();
				UpdateCommandLayout();

				UpdateLineDock(false);

				UpdateTreeInteraction();

				Rectangle tmpRect = aaTree.Bounds;
				if (axisCtrlBrd == null)
					InitAxisControlBoard();
				axisCtrlBrd.LoadMapping(this);

				if(settings.multiLineCollapsed)
					CollapseTimeLines(null, EventArgs.Empty);
                else
					DoLayout();
				UpdatePlayerContextVisibility();

				if (tmpRect == aaTree.Bounds)
					aaTree.DoResize();
			}
		}
		/// <summary></summary>
		/// <param name="id"></param>
		public void AddChannel(string id)
		{
			ChannelType type = ChannelParser.GetChannelType(id);
			if (type == PredefinedChannelType.CameraAnalog ||
				type == PredefinedChannelType.CameraDigital)
			{
				InternalAddChannels(new string[] { id }, false);
			}
		}
		/// <summary></summary>
		/// <param name="channels"></param>
		public void GetChannels(List<string> channels)
		{
			foreach (CamControl cam in cams)
				cam.GetChannels(channels);
		}
		public void ActivateJoystick(string id)
		{
			foreach (var v in cams)
				if (v.ChannelId == id)
				{
					ActivateJoystickOnCamera(v);
					return;
				}
		}
		/// <summary>
		/// Sets properties shown in the context of the document manager panel
		/// </summary>
		public event DynamicPropertiesEventHandler BeforePropertiesShown;

		/// <summary>
		/// Sets properties shown in the context of the document manager panel
		/// </summary>
		public event DynamicPropertiesEventHandler PropertiesShown;

		/// <summary></summary>
		public event DynamicPropertiesEventHandler PropertiesApplied;
		/// <summary></summary>
		/// <param name="parent"></param>
		public void ShowProperties(IWin32Window parent)
		{

			if (BeforePropertiesShown != null)
			{
				IViewPreferencesNode node = null;
				BeforePropertiesShown(node, this);
			}

			GenericViewProperties props = new GenericViewProperties();

			//Sync the logger window before showing the properties. This causes no deadlock/ infinite loop
			scenario.Logger.Flush();

			//settings and scenario only reference a copy of their original value,
			//only when the properties are applied (via the OnApplyProperties) method
			//will they be applied
			propSettings = settings.Clone(Provider);
			propScenario = scenario.CreateSettings();
            IViewPreferencesNode generalSettings = props.AddNode(Resources.CamView, Resources.cam_small, null, typeof(ControlGeneral), propSettings, false, hostType == HostType.Qpanel);

			if (PropertiesShown != null)
				PropertiesShown(generalSettings, this);
			if (hostType == HostType.Qpanel)
            {
                props.AddNode(Resources.Layouts, Resources.img_layout, generalSettings, typeof(ControlLayout), propScenario);
                //pass the 'host' obj so that we can obtain a reference to the channellist to verify if the user has assigned camera's in the rules.
                props.AddNode(Resources.Rules, Resources.img_scenario, generalSettings, typeof(ControlRules), host, propScenario);
            }
			if (hostType != HostType.Manager)
				generalSettings.Nodes.Add(new PrintPropertiesNode(aaTree.PrintSettings));
			props.Save += new EventHandler(OnApplyProperties);

			using (ViewPropertiesForm pfrm = new ViewPropertiesForm(props))
			{
				pfrm.Height = 650;
				pfrm.ShowDialog(parent);
			}
			props.Save -= new EventHandler(OnApplyProperties);
			
			propSettings = null;
			propScenario = null;
		}
		/// <summary>
		/// Apply the new (and parsed) settings and apply them to the scenarioplayer too.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnApplyProperties(object sender, EventArgs e)
		{
			settings = propSettings.Clone(Provider);
			
			scenario.ApplySettings(propScenario);
			scenarioTimer.Interval = settings.ruleDelay;

			//change the repeatbuttons' timing to the newly obtained settings
			if (viewRibbon != null && viewRibbon.NextFrameItem != null && viewRibbon.PrevFrameItem != null)
			{
				//The repeat buttons used in the QPanel
				int intValue = (int)(1000 / settings.skipSpeed);
				ClickRepeater.Instance.SetInterval(intValue);
			}
			else
			{
				//The original buttons used in the manager
				btnPrevImage.SkipImageFps = btnNextImage.SkipImageFps = settings.skipSpeed;
			}

			CamControl.SegmentRefreshMs = settings.lineRefreshMs;
			aaTree.ForcedSelectAll = settings.selectAll;

			UpdateCamInfo();
			UpdateCamKeyframes();
			UpdateLiveStreamMode();

			UpdateLineDock(false);

			UpdateCommandLayout();

			if (PropertiesApplied != null)
			{
				IViewPreferencesNode node = null;
				PropertiesApplied(node, this);
			}
			DoLayout();
		}
		/// <summary>
		/// Determines if it is allowed to display the timeline or not. In both cases
		/// there is an update in function of the <see cref="CamView.bLineDockedStateInSync"></see> variable
		/// </summary>
		/// <param name="bSuppressScenario">if <see langword="true"/> the scenario setting will be ignored</param>
		private void UpdateLineDock(bool bSuppressScenario)
		{
			//a scenario has priority over the settings.
			//when the scenario is enabled the user doesn't have to interact with the timeline.
			bool bLineDocked = (bSuppressScenario || !scenario.Enabled) && settings.lineDocked;

			if (bSuppressScenario && !bLineDockedStateInSync && !settings.lineDocked && scenario.Enabled)
			{
				bLineDocked = true;
				settings.lineDocked = true;
			}

			//UHD-2056: it was no longer possible to collapse the multiline at will.
			//This was caused by the fact that this method was invoked when the read rules, continuously changed the settings.lineDocked
			//to true. But this also happens when the user wants to collapse the multiline
			//The solution was to block all these calls and only allow SettingsDialog based property changes to modify the lineDocked state
			//This behaviour is mostly seen from inside UpdateCommandLayout
			bLineDockedStateInSync = bLineDocked == settings.lineDocked;

			lineTimeTimer.Enabled = bLineDocked;

			if (bLineDocked)
				StartRequestedJumpTo();
			else
				StopRequestedJumpTo();

			bool bWasVisible = timeLine.IsVisible;
			timeLine.IsVisible = bLineDocked;

			timeLine.AnchorMarkers = settings.anchorMarkers;
			if (bLineDocked)
				UpdateTimeLineData();
			
			SetLineDockItemState(bLineDocked);

		    if (bWasVisible != bLineDocked)
		        DoLayout();
		}
		private void UpdateLiveStreamMode()
		{
			foreach (CamControl cam in cams)
				cam.LiveStreamMode = settings.LiveStreamMode;
		}

		public bool GetServerNames(string[] ids, out List<string> servernames)
		{
			servernames = null;
			if (ids == null || ids.Length == 0)
				return false;

			IViewHost3 host3 = this.host as IViewHost3;
			if (host3 == null)
				return false;
			IChannelPropertiesProvider pprov = host3.GetService(typeof(IChannelPropertiesProvider)) as IChannelPropertiesProvider;
			if (pprov == null)
				return false;
			servernames = new List<string>();
			foreach (string id in ids)
			{
				ICameraChannel channel = pprov.GetChannel(id) as ICameraChannel;
				string servername = string.Empty;
				if (channel != null)
				{
					if (!servernames.Contains(servername = channel.VideoServer) &&
						!string.IsNullOrEmpty(servername))
					{
						servernames.Add(servername);
					}
				}
			}
			return servernames.Count > 0;
		}
		public Size PixelSize { get { return ClientSize; } }
		public void Print(Graphics printGfx, Rectangle printRect)
		{
			//create the brush used by the TreeControl and all it's leafs
			backBrush = new SolidBrush(aaTree.PrintSettings.BackColor);
			Pen pen = new Pen(aaTree.PrintSettings.ForeColor);
			Brush brush = new SolidBrush(aaTree.PrintSettings.ForeColor);
			//Clean printRect with the brush
			printGfx.FillRectangle(backBrush, printRect);


			foreach (CamControl cam in cams)
				cam.InitPrint(backBrush, brush, pen);

			//Set the clip so that the tree is printed not larger then printRect.
			printGfx.SetClip(printRect);

			aaTree.Print(printGfx, printRect);


			pen.Dispose();
			brush.Dispose();
			backBrush.Dispose();
			backBrush = null;
		}
		private void UpdateCamOrder()
		{
			camOrderIndices.Clear();
			List<Control> orderedControls = aaTree.OrderedControls;
			foreach (CamControl cam in cams)
				camOrderIndices.Add(orderedControls.IndexOf(cam));
		}
		private void aaTree_OrderChanged(object sender, EventArgs e)
		{
			UpdateCamOrder();

			if (settings.lineDocked)
				timeLine.LineOrder = camOrderIndices.ToArray();
		}
		private void UpdateTimeLineData()
		{
			if (InvokeRequired)
			{
				try
				{
					Invoke(new Action(UpdateTimeLineData));
				}
				catch (Exception e)
				{
					qualeliaLogger.Log(e, "CamView UpdateTimeLineData");
				}
				return;
			}

			LineData[] lineDatas = null;
			int[] orderIndices = null;
			if (timeLine.Collapsed)
			{
				if (videoSegmentsHelper != null)
				{
					//ensure real-times
					foreach (CamControl cam in cams)
						cam.UpdateLineData();

					GroupedLineData userdata, cameradata;
					userdata = cameradata = null;
					videoSegmentsHelper.GetGroupedVideoSegments(out userdata, out cameradata);
					if (userdata != null && cameradata != null)
						lineDatas = new LineData[2];
					else
						lineDatas = new LineData[1];
					orderIndices = new int[lineDatas.Length];
					int idx = 0;
					if (userdata != null)
					{
						lineDatas[idx] = userdata;
						orderIndices[idx] = idx;
						idx++;
					}
					if (cameradata != null)
					{
						lineDatas[idx] = cameradata;
						orderIndices[idx] = idx;
						idx++;
					}
					if (idx == 0)
					{
						lineDatas[0] = new LineData();
						orderIndices[0] = 0;
					}
				}
				else
				{
					throw new Exception("Unreferenced videoSegmentsHelper found");
				}
			}
			else
			{
				lineDatas = new LineData[cams.Count];
				for (int i = 0; i < cams.Count; i++)
				{
					lineDatas[i] = cams[i].UpdateLineData() ?? new LineData();
					lineDatas[i].IsSelected = selectedCams.Contains(cams[i]);
					lineDatas[i].IsMoving = cams[i].IsLiveMode || cams[i].ReplaySpeed != 0;
				}
				orderIndices = camOrderIndices.ToArray();
			}
			if (settings.lineDocked)
				timeLine.SetData(lineDatas, orderIndices);
		}
		/// <summary>If the timeline is docked update it's content</summary>
		public void lineRefresh_Clicked(object sender, EventArgs e)
		{
			UpdateTimeLineData();
		}
		private void lineTimeTimer_Tick(object sender, EventArgs e)
		{
			UpdateTimeData[] datas = new UpdateTimeData[cams.Count];
			for (int i = 0; i < cams.Count; i++)
				datas[i] = new UpdateTimeData(cams[i].CurrentTime, cams[i].ReplaySpeed != 0);
			if (settings.lineDocked)
				timeLine.SetTimeData(datas);
		}

		private void timeLine_MarkerTimeChanged(object sender, EventArgs e)
		{
			jumpToRequestDate = timeLine.SelectedMarkerTime;
			System.Threading.Interlocked.Exchange(ref bjumpToRequested, 1);

			//this makes sure that the timepicker in the QPanel is kept up to date
			if (viewRibbon != null)
			{
				if (viewRibbon.TimePickerItem != null)
					viewRibbon.TimePickerItem.SetValue(jumpToRequestDate);
			}
			//the timepicker control used in the Manager
			else
			{
				//update the timepicker if it still exists.
				pickerStrip.Control.EditValue = jumpToRequestDate;
			}
		}

		private void timeLine_CurrentMarkerMoved(bool onMouseUp)
		{
			Action<CamControl> camaction;
			if (onMouseUp)
				camaction = cam => cam.JumpTo(timeLine.SelectedMarkerTime, true);
			else
				camaction = cam => cam.Pause();
			AsyncInvokeForAllCamsWithoutHandling(camaction, SynchronizedCams, UpdateCommandLayout);
		}
		private void StartRequestedJumpTo()
		{
			if (tmrJumpToTimer != null)
				StopRequestedJumpTo();
			tmrJumpToTimer = new System.Timers.Timer(100);
			tmrJumpToTimer.Elapsed += RequestedJumpToRun;
			tmrJumpToTimer.Start();
		}
		private void StopRequestedJumpTo()
		{
			if (tmrJumpToTimer != null)
			{
				tmrJumpToTimer.Stop();
				tmrJumpToTimer.Elapsed -= RequestedJumpToRun;
				tmrJumpToTimer.Dispose();
				tmrJumpToTimer = null;

			}
		}
		private void RequestedJumpToRun(object sender, ElapsedEventArgs e)
		{
			if (Interlocked.CompareExchange(ref bjumpToRequested, 0, 1) == 1)
			{
				DateTime dt = jumpToRequestDate;
				AsyncInvokeForAllCamsWithoutHandling(cam => cam.JumpTo(dt, true), SynchronizedCams, null);
			}
		}
		private void timeLine_CollapseButtonClicked(bool isCollapsed)
		{
			if (!isCollapsed)
				CollapseTimeLines(null, null);
			else
				ExpandTimeLines(null, null);
			settings.multiLineCollapsed = timeLine.Collapsed;
		}
		private void OnVolatileMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			if (volatileMenu != null)
				volatileMenu.Closed -= OnVolatileMenuClosed;
			volatileMenuIsShown = false;
		}
		private void timeLine_OverMarkerContextMoved(bool showContext, Point location)
		{
			if (showContext)
			{
				if (volatileMenuIsShown)
					return;
				volatileMenuIsShown = true;
				if (volatileMenu != null)
					DisposeVolatileMenu();
				volatileMenu = new ContextMenuStrip();
				volatileMenu.Closed += OnVolatileMenuClosed;
				CreateVolatileMenu();
				ShowVolatileMenu(timeLine, location);
			}
			else
				DisposeVolatileMenu();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (!scenario.Enabled)
			{
				Rectangle rect = timeLine.Bounds;

				if (rect.Contains(e.Location))
				{
					if (timeLine.IsVisible)
					{
						timeLine.CenterZoom((double)e.X / Width, e.Delta < 0 ? 0.8 : 1.25);
						HandledMouseEventArgs he = e as HandledMouseEventArgs;
						if (he != null)
							he.Handled = true;
					}
				}
				else
				{
					// Move to the appropriate CAM
					Point screenPoint = PointToScreen(e.Location);
					foreach (CamControl cam in aaTree.OrderedControls)
					{
						if (cam.RectangleToScreen(cam.ClientRectangle).Contains(screenPoint))
						{
							Point clientPoint = cam.PointToClient(screenPoint);
							if (!cam.HandleMouseWheel(
								new MouseEventArgs(
									e.Button,
									e.Clicks,
									clientPoint.X,
									clientPoint.Y,
									e.Delta)))
							{
								break;
							}
							//Prevent scrolling on the parent of the camview, but an event may still be fired.
							//As such it isn't done by setting Handled on a HandledMouseWheel
							//Is a hack that still has some problems e.g. when the camview is not
							//parented but is a floating dockitem (that can then be moved via other sources)
							HandledMouseEventArgs he = e as HandledMouseEventArgs;
							if (he != null)
								he.Handled = true;
							break;
						}
					}
				}
				base.OnMouseWheel(e);
			}
		}

		private void OnVideoSegmentsChanged(object sender, EventArgs e)
		{
			if (IsDisposed)
				return;
			UpdateTimeLineData();
		}
		/// <summary></summary>
		/// <param name="isFreezed"></param>
		public void SetVideoSegmentsUpdateState(bool isFreezed)
		{
			if (_videoSegmentsWorker != null)
				_videoSegmentsWorker.FreezeDiagnosticsThread = isFreezed;
		}

		private void CameraSelectionChanged(int camindex)
		{
			if (cams != null && cams.Count > camindex)
			{
				AALeaf leaf = aaTree.GetLeafFromContol(cams[camindex]);
				if (leaf != null)
					aaTree.ChangeSelection(leaf);
				if (ToggleButtonIsChecked(btnSelectAll, (viewRibbon != null) ? viewRibbon.ForceSelectItem : null))
					BtnSelectAll_Click(null, null);
			}
		}

		private void UpdateTimeLineMode()
		{
			if (timeLine != null)
			{
				timeLine.IsLiveMode = cams.All(c => c.IsLiveMode);
			}
		}
		private void timeline_OnMarkedRegionVisibilityChanged(bool isVisible)
		{
			if (viewRibbon != null)
			{
				if (isVisible)
					viewRibbon.ShowMarkersTab();
				else
					viewRibbon.HideMarkersTab();
			}
		}
		/// <summary></summary>
		public event EventHandler BeginDrag;
		/// <summary></summary>
		public event EventHandler EndDrag;
		/// <summary>
		/// Freeze all cams and its streams on the parent when the parent is not visible (docked or maximized layout)
		/// </summary>
		public void Freeze()
		{
			List<CamControl> listFreezed = new List<CamControl>(SynchronizedCams);
			listFreezed.AddRange(UnselectedCams);
			foreach (CamControl cam in listFreezed)
				cam.Freeze = true;
		}
		/// <summary>
		/// Unfreeze all cams and its streams on the parent when it is visible (docked or maximized layout)
		/// </summary>
		public void Resume()
		{
			foreach (CamControl cam in cams.Where(c => c.Freeze))
				cam.Freeze = false;
		}

		private void timeline_OnPanMarkedRange(object sender, EventArgs e)
		{
			if (viewRibbon != null)
				viewRibbon.ShowMarkersTab();

		}

		private void timeLine_OnHeightChanged(object sender, EventArgs e)
		{
			DoLayout();
		}
		/// <summary>
		/// Sets the login for all the CamControls on the camview that are connected to the same server.
		/// Since it is the view will not respond to login events from a camera.
		/// </summary>
		/// <param name="server">The name of the server to set a manual login for</param>
		/// <param name="username">The login name for the server</param>
		/// <param name="password">The login password for the server</param>
		public void SetLogin(string server, string username, string password)
		{
			OnLoginChanged(this, new CCLoginEventArgs(server, username, password, true));
		}
		/// <summary>
		/// Sets the login for all the CamControls on the camview that are connected to the same server.
		/// Since it is the view will not respond to login events from a camera.
		/// </summary>
		/// <param name="server">The name of the server to set a manual login for</param>
		/// <param name="logindata">The login data for the server</param>
		public void SetLogin(string server, LoginData logindata)
		{
		    if (CheckPlayerVersion(new Version(4,0,0,0)))
		        SetLoginData(server, logindata);
		    else
				SetLogin(server, logindata == null ? string.Empty : logindata.UserName, logindata == null ? string.Empty : logindata.Pwd);
		}
        private void SetLoginData(string server, LoginData logindata)
		{
			OnLoginChanged(this, new CCLoginEventArgs(server, logindata));
		}
		/// <summary>
		/// Sets the state of the login handle app. If it is set to <see langword="true"/>
		/// then the CamViwe will respond to the LoginChanged events in the cams
		/// that are generated in the <see cref="CamControl"/>. Otherwise the loginevents
		/// will be ignored
		/// </summary>
		/// <param name="bHandleLogin"><see langword="true"/> to respond to login events in the cams</param>
		public void SetLoginChangeHandleState(bool bHandleLogin)
		{
			_handleLoginChange = bHandleLogin;
		}
		/// <summary>
		/// Function to execute server commands
		/// </summary>
		/// <param name="cmd">The command to execute</param>
		/// <param name="args">The arguments that are passed to the command</param>
		/// <returns>Some accomplished task is executed. Depending on the command it might be that it doen't
		/// return an object, e.g. the case with a request for updated properties as such the return value can be NULL</returns>
		public object ExecuteCommand(ICamView3Commands cmd, object args)
		{
			object retVal = null;
			switch (cmd)
			{
				case ICamView3Commands.ChangeLiveAll:
					bool bLiveOn = ((args is bool) && (bool)args);
					//if the bool could not be obtained, use the toggle state of the button
					if (!bLiveOn)
						bLiveOn = !ToggleButtonIsChecked(btnLiveAll, (viewRibbon != null) ? viewRibbon.LiveAllItem : null);
					ChangeLiveAll(bLiveOn);
					break;
				default:
					break;
			}
			return retVal;
		}
		/// <summary>
		/// Returns the first cameracontrol object.
		/// </summary>
		/// <returns></returns>
		public ICamControl GetFirstCameraControl()
		{
			var camlist = this.cams;
			if (camlist == null) return null;
			return camlist.FirstOrDefault();
		}

		/// <summary>
		/// The method that is invoked if one of the <see cref="CamControl"/> objects has their
		/// login details changed or when the establish a new login routine with a server that is different
		/// from the previously known upon initialization.
		/// The method logs it in a static cache, that also notifies all known cams about the newly know username
		/// and password when necessary.
		/// </summary>
		/// <param name="sender">The sender of the details, should be a type of <see cref="CamControl"/></param>
		/// <param name="e">Event arguments that contain the full loginname and associated password</param>
		public void OnLoginChanged(object sender, CCLoginEventArgs e)
		{
			UsersCache.UpdateCache(sender, e);
		}
		/// <summary>
		/// The method that is invoked if the static cache of all cameras has new information about
		/// a predefined login (used in the manager) or the a successfull login has been accomplished.
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">EventArgs that contain the server name and the user details</param>
		private void OnUsersCacheUpdated(object sender, CCLoginEventArgs e)
		{
			if (InvokeRequired)
			{
				try
				{
					Invoke(new Action<object, CCLoginEventArgs>(OnUsersCacheUpdated), sender, e);
				}
				catch (Exception ee)
				{
					qualeliaLogger.Log(ee, "CamView OnUsersCacheUpdated");
				}
				return;
			}

			if (!_handleLoginChange)
				return;


			//update all other cams
			foreach (CamControl cam in cams)
			{
				if (cam != sender && string.Compare(cam.Server, e.Server, true) == 0)
				{
					UserCacheEntryEx user = UsersCache.GetUser(e.Server) as UserCacheEntryEx;
					if (user == null)
						cam.SetLogin(e.UserName, e.Password);
					else
						cam.SetLogin(user.GetLoginData());
				}
			}
		}
		/// <summary>
		/// Function to obtain if a joystick is supported
		/// </summary>
		public bool SupportsJoystick
		{
			get
			{
				foreach (var camvar in cams)
					if (camvar.PtzSupported)
						return true;
				return false;
			}
		}
		/// <summary>
		/// Returns <see langword="true"/> if the joystick is active on any cam in the camview.
		/// </summary>
		public bool JoystickActive
		{
			get
			{
				foreach (var camvar in cams)
					if (camvar.JoystickActive)
						return true;
				return false;
			}
		}

		public void SetJoystickActive(bool bActive, bool bActivateLast)
		{
			if (bActive)
				SelectCameraForJoystick(!bActivateLast);
			else
			{
				foreach (var camvar in cams)
					camvar.JoystickActive = false;
			}
		}

		private void OnSelectCameraForJoystick(bool bNextCam)
		{
			SelectCameraForJoystick(bNextCam);
		}
	}
}
