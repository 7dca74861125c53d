/*
 * Backs the time-synchronization page of the server configuration by editing three settings
 * (enabled flag, adapter and domain) and showing live PTP diagnostics. On construction it copies
 * the settings from a PTPConfig and asks the server synchronously for its adapter list, so that a
 * display name can be mapped to and from its NDIS name. It then passes the server a timesync
 * diagnose request with itself as the response handler. Each response goes through
 * HandleDiagnoseInfo to UpdateInfo, which moves onto the parent control's thread and refreshes the
 * status fields. Edits set HasPendingChanges, which refreshes the parent config tree; SaveSettings
 * writes the edits back and Dispose unregisters the requests.
 */
using System;
using System.Collections.Generic;
using qualelia.CaptureCAM.Utility;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public class TimeSynchronizationViewModel : BaseBindingObject, IDisposable, IDiagnoseResponseHandler
    {
        /// <summary>
        /// This control is used only to move UpdateInfo onto its thread; it is null until Parent is
        /// set and again after Dispose.
        /// </summary>
        private System.Windows.Forms.Control parent;
        private ServerConfigViewmodel serverConfig;
        private LiveView.CCServer server;
        /// <summary>
        /// This is the settings source read at construction; the constructor replaces a null
        /// argument with a fresh PTPConfig, so ConfigReadOnly can read it.
        /// </summary>
        private PTPConfig config;
        /// <summary>
        /// Adapter list returned by the server; the code treats Names and NdisNames as
        /// index-aligned, so position i in AdapterNames translates to NdisNames[i]. It stays null
        /// if the server returned no NdisAdaptersList.
        /// </summary>
        private NdisAdaptersList adapters;

        public Controls.ServerConfig.TimeSynchronizationControl Parent
        {
            set
            {
                parent = value;
            }
        }

        public bool ConfigReadOnly
        {
            get { return config.ReadOnly; }
        }
        /// <summary>
        /// Editing is blocked when the stored config is read-only or when the parent view model is
        /// not in edit mode.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.ConfigReadOnly || !this.serverConfig.IsEditMode;
            }
        }

        private bool _enabled;
        /// <summary>
        /// Assigning a different value raises change notification and marks pending changes, while
        /// assigning the same value does nothing. The constructor writes the backing fields
        /// directly, so loading does not flag changes.
        /// </summary>
        public bool EnabledPTP
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged("EnabledPTP");
                    HasPendingChanges = true;
                }
            }
        }

        private string _interfaceName;
        public string InterfaceName
        {
            get
            {
                return _interfaceName;
            }
            set
            {
                if (_interfaceName != value)
                {
                    _interfaceName = value;
                    RaisePropertyChanged("InterfaceName");
                    HasPendingChanges = true;
                }
            }
        }

        private int _domain;
        public int Domain
        {
            get
            {
                return _domain;
            }
            set
            {
                if (_domain != value)
                {
                    _domain = value;
                    RaisePropertyChanged("Domain");
                    HasPendingChanges = true;
                }
            }
        }

        private bool _hasPendingChanges;
        /// <summary>
        /// Changing the flag also asks the parent view model to rebuild its config tree so the
        /// pending state shows there; serverConfig is null after Dispose, hence the check.
        /// </summary>
        public bool HasPendingChanges
        {
            get
            {
                return this._hasPendingChanges;
            }
            set
            {
                if (this._hasPendingChanges != value)
                {
                    this._hasPendingChanges = value;
                    RaisePropertyChanged("HasPendingChanges");
                    if (this.serverConfig != null)
                        this.serverConfig.UpdateConfigTree();
                }
            }
        }

        /// <summary>
        /// Display names offered for selection; InitAdapters always assigns it, leaving it empty
        /// when no adapters were returned.
        /// </summary>
        public List<string> AdapterNames;

        #region PTP Status

        /// <summary>
        /// The diagnostic fields below are filled only by UpdateInfo and, unlike the settings,
        /// never touch HasPendingChanges.
        /// </summary>
        private string _ptpStatus;
        public string PTPStatus
        {
            get
            {
                return _ptpStatus;
            }
            set
            {
                if (_ptpStatus != value)
                {
                    _ptpStatus = value;
                    RaisePropertyChanged("PTPStatus");
                }
            }
        }

        private string _currMaster;
        public string CurrentMaster
        {
            get
            {
                return _currMaster;
            }
            set
            {
                if (_currMaster != value)
                {
                    _currMaster = value;
                    RaisePropertyChanged("CurrentMaster");
                }
            }
        }

        private string _systemOffset;
        public string SystemOffset
        {
            get
            {
                return _systemOffset;
            }
            set
            {
                if (_systemOffset != value)
                {
                    _systemOffset = value;
                    RaisePropertyChanged("SystemOffset");
                }
            }
        }

        private string _freqAdj;
        public string FreqAdj
        {
            get
            {
                return _freqAdj;
            }
            set
            {
                if (_freqAdj != value)
                {
                    _freqAdj = value;
                    RaisePropertyChanged("FreqAdj");
                }
            }
        }


        private int _counterSync;
        public int CounterSync
        {
            get
            {
                return _counterSync;
            }
            set
            {
                if (_counterSync != value)
                {
                    _counterSync = value;
                    RaisePropertyChanged("CounterSync");
                }
            }
        }

        private int _counterFollowUp;
        public int CounterFollowUp
        {
            get
            {
                return _counterFollowUp;
            }
            set
            {
                if (_counterFollowUp != value)
                {
                    _counterFollowUp = value;
                    RaisePropertyChanged("CounterFollowUp");
                }
            }
        }

        private int _counterDelayReq;
        public int CounterDelayReq
        {
            get
            {
                return _counterDelayReq;
            }
            set
            {
                if (_counterDelayReq != value)
                {
                    _counterDelayReq = value;
                    RaisePropertyChanged("CounterDelayReq");
                }
            }
        }

        private int _counterDelayResp;
        public int CounterDelayResp
        {
            get
            {
                return _counterDelayResp;
            }
            set
            {
                if (_counterDelayResp != value)
                {
                    _counterDelayResp = value;
                    RaisePropertyChanged("CounterDelayResp");
                }
            }
        }

        private int _counterManagement;
        public int CounterManagement
        {
            get
            {
                return _counterManagement;
            }
            set
            {
                if (_counterManagement != value)
                {
                    _counterManagement = value;
                    RaisePropertyChanged("CounterManagement");
                }
            }
        }

        private int _counterAnnounce;
        public int CounterAnnounce
        {
            get
            {
                return _counterAnnounce;
            }
            set
            {
                if (_counterAnnounce != value)
                {
                    _counterAnnounce = value;
                    RaisePropertyChanged("CounterAnnounce");
                }
            }
        }

        private int _counterPeer;
        public int CounterPeer
        {
            get
            {
                return _counterPeer;
            }
            set
            {
                if (_counterPeer != value)
                {
                    _counterPeer = value;
                    RaisePropertyChanged("CounterPeer");
                }
            }
        }

        #endregion

        #region construction
        public TimeSynchronizationViewModel(PTPConfig ptpConfig, ServerConfigViewmodel configVm)
        {
            // A null configVm is rejected because the live server, the edit mode and the tree
            // refresh all come from it.
            if (configVm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewmodel passed");
            }

            if (ptpConfig == null)
                config = new PTPConfig();
            else
                config = ptpConfig;
            serverConfig = configVm;
            server = serverConfig.LiveServerVm;

            // This must run after server is assigned, since it queries the server, and before the
            // interface name is resolved from the adapter lists.
            InitAdapters();

            _enabled = config.Enabled;

            _interfaceName = "";
            // This picks the display name at the same index as the configured NDIS name: with
            // NdisNames [A, B] and a config name of B, index 1 selects AdapterNames[1]. An unknown
            // name falls back to the first adapter, and no adapters leaves the name empty.
            if (AdapterNames != null && AdapterNames.Count > 0)
            {
                int index = adapters.NdisNames.IndexOf(config.NdisName);
                _interfaceName = index != -1 ? AdapterNames[index] : AdapterNames[0];
            }

            // The domain is copied directly like the other settings; responses to the diagnose
            // request registered next arrive in HandleDiagnoseInfo.
            _domain = config.PTPDomain;

            //add diagnose request
            server.SetRequests(new DiagnoseRequest[] {
                                new DiagnoseRequest(CCDiagnoseType.CC_DIAG_TIMESYNC, -1)
                                },
                                1000, this);
        }

        private void InitAdapters()
        {
            // Wait blocks the constructing thread until the server answers. Only the first result
            // item is used, and it must be an NdisAdaptersList, or adapters stays null.
            var task = server.DoRequest(new DiagnoseRequest(CCDiagnoseType.CC_DIAG_GET_ADAPTERS, -1));
            task.Wait();
            var values = task.Result;
            if (values != null && values.Count > 0)
            {
                adapters = values[0] as NdisAdaptersList;
            }
            //use list of display names
            AdapterNames = adapters != null ? new List<string>(adapters.Names) : new List<string>();
        }

        public void Dispose()
        {
            // This unregisters this object's diagnose requests from the server before dropping the
            // references to the parent view model and the control.
            server.ClearRequests(this);
            serverConfig = null;
            parent = null;
        }
        #endregion

        /// <summary>
        /// Writes the edited values into the given config, translating the selected display name
        /// back to its NDIS name by list position. An empty NdisName is written when there are no
        /// adapters, and a null target is ignored.
        /// </summary>
        public void SaveSettings(PTPConfig ptpConfig)
        {
            if (ptpConfig == null)
                return;
            
            ptpConfig.Enabled = _enabled;
            string s = "";
            if (AdapterNames != null && AdapterNames.Count > 0)
            {
                s = adapters.NdisNames[AdapterNames.IndexOf(_interfaceName)];
            }
            ptpConfig.NdisName = s;
            ptpConfig.PTPDomain = _domain;
        }

        #region diag responses
        /// <summary>
        /// Only the first result item is considered. A missing or empty result, or a first item
        /// that is not a TimeSyncInfo (the as cast yields null), clears the display through
        /// UpdateInfo(null).
        /// </summary>
        public void HandleDiagnoseInfo(string serverName, int requestId, List<object> res)
        {
            if (res != null && res.Count > 0)
            {
                TimeSyncInfo info = res[0] as TimeSyncInfo;
                UpdateInfo(info);
                return;
            }
            UpdateInfo(null);
        }

        private void UpdateInfo(TimeSyncInfo info)
        {
            // Responses may arrive off the UI thread; in that case the call is re-posted
            // asynchronously to the control's thread and returns, so change notifications are
            // raised there. Before Parent is set it runs on the calling thread.
            if (parent != null && parent.InvokeRequired)
            {
                parent.BeginInvoke(new Action<TimeSyncInfo>(UpdateInfo), info);
                return;
            }

            // Anything other than PTPDiag source diagnostics resets every field to its placeholder
            // value and zeroes the counters.
            if (info == null || info.SourceDiag == null || !(info.SourceDiag is PTPDiag))
            {
                PTPStatus = "";
                CurrentMaster = "??";
                SystemOffset = "";
                FreqAdj = "";
                CounterSync = 0;
                CounterFollowUp = 0;
                CounterDelayReq = 0;
                CounterDelayResp = 0;
                CounterManagement = 0;
                CounterAnnounce = 0;
                CounterPeer = 0;

                return;
            }
            
            PTPDiag diag = info.SourceDiag as PTPDiag;
            // Master, offset and frequency are shown only when the port state equals 8; any other
            // state shows N/A for them, while the status and counters below still update.
            if (diag.PortState == 8)
            {
                try
                {
                    // This takes the best foreign master's address bytes; an index out of range or
                    // a short array throws into the catch below, which shows !! markers instead.
                    byte[] addr = diag.ForeignMasterAddress[diag.BestForeignMasterIndex];
                    if (addr != null)
                    {
                        // When the last address byte is 1, the master is shown blank; otherwise
                        // the first four bytes are read with BitConverter into a UInt32 and
                        // formatted as an IPAddress.
                        if (addr[addr.Length - 1] == 1)
                        {
                            CurrentMaster = "";
                        }
                        else
                        {
                            IPAddress ip = new IPAddress(BitConverter.ToUInt32(addr, 0));
                            CurrentMaster = ip.ToString();
                        }
                        // The offset is shown with three decimals in ms, so 0.12345 becomes 0.123
                        // ms, and the adjustment is rounded to whole ppm; the decimal separator
                        // follows the current culture.
                        SystemOffset = info.OffsetFromSource.ToString("f3") + " ms";
                        FreqAdj = info.SysClockAdjustment.ToString("f0") + " ppm";
                    }
                }
                catch (Exception exc)
                {
                    qualelia.Logging.qualeliaLogger.DebugFormat("TimeSynchronizationViewModel UpdateInfo failed: {0}", exc);
                    CurrentMaster = "!!";
                    SystemOffset = "!!";
                    FreqAdj = "!!";
                }
            }
            else
            {
                CurrentMaster = "N/A";
                SystemOffset = "N/A";
                FreqAdj = "N/A";
            }

            PTPStatus = diag.Status;
            CounterSync = diag.SyncMsgCounter;
            CounterFollowUp = diag.FollowupMsgCounter;
            CounterDelayReq = diag.DelayReqMsgCounter;
            CounterDelayResp = diag.DelayRespMsgCounter;
            CounterManagement = diag.ManagementMsgCounter;
            CounterAnnounce = diag.AnnounceMsgCounter;
            // The peer counter is the sum of the three peer-delay counters, so 4 requests, 4
            // responses and 3 follow-ups show as 11.
            CounterPeer = diag.PeerDelayReqMsgCounter + diag.PeerDelayRespFollowupMsgCounter + diag.PeerDelayRespMsgCounter;

        }
        #endregion

 
    }
}
