/*
 * Edits the PDA communication settings: the listen port, whether data goes over TCP, and a table
 * of 64 input signals, each held by at most one camera. PDACommViewModel loads these from a
 * PdaCommConfig, or builds defaults from the cameras currently in the configuration. It tracks
 * edits through HasPendingChanges, which asks the owning ServerConfigViewmodel to refresh its
 * configuration tree, and writes them back in SaveSettings. PDASignalAssignment owns the signal
 * table behind a lock; cameras are added, moved and removed through it. It raises
 * AssignmentsChanged for display updates and OnPendingChanges when the cameras on the signals
 * change, and it follows camera renames by subscribing to each added CameraConfigViewModel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Reflection;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.Logging;
using qualelia.Utility;
using System;

[assembly:
    Obfuscation(Feature = "renaming", ApplyToMembers = true,
        Exclude = true)]

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    [Obfuscation]
    public class PDACommViewModel : BaseBindingObject, IDisposable
    {
        PdaCommConfig config;
        #region Properties

        /// <summary>
        /// While true, the port and TCP setters still notify but do not mark pending changes. Only
        /// InitSettings sets it.
        /// </summary>
        private bool bSuppressTrackingChanges = false;
        private ServerConfigViewmodel serverConfig;
        public ServerConfigViewmodel ServerConfigVm
        {
            get { return serverConfig; }
        }

        private PDASignalAssignment signalAssignments = null;

        /// <summary>
        /// No null check is needed, because the constructor always assigns config.
        /// </summary>
        public bool ConfigReadOnly { get { return config.ReadOnly; } }

        /// <summary>
        /// Tolerates a null serverConfig, so after Dispose it depends only on the config flag.
        /// </summary>
        [TypeConverter(typeof (qualelia.CaptureCAM.Utility.Controls.BoolInverter))]
        public bool ReadOnly { get { return this.ConfigReadOnly || (serverConfig != null && !serverConfig.IsEditMode); } }

        public PDASignalAssignment SignalAssignments { get { return signalAssignments; } }

        /// <summary>
        /// Set once in the constructor. When true, the signal table is not wired to pending-change
        /// tracking.
        /// </summary>
        public bool HideSignalAssignments { get; private set; }

        #region data port

        public const string ControlPortNrPropName = "ControlPortNr";
        private int _controlPortNr;

        public int ControlPortNr
        {
            get { return _controlPortNr; }
            set
            {
                if (_controlPortNr != value)
                {
                    _controlPortNr = value;
                    RaisePropertyChanged(ControlPortNrPropName);
                    if(!bSuppressTrackingChanges)
                        HasPendingChanges = true;
                }
            }
        }
        public const string UseTcpPropName = "UseTcp";
        private bool _useTcp;

        public bool UseTcp
        {
            get { return _useTcp; }
            set
            {
                if (_useTcp != value)
                {
                    _useTcp = value;
                    RaisePropertyChanged(UseTcpPropName);
                    if (!bSuppressTrackingChanges)
                        HasPendingChanges = true;
                }
            }
        }
        #endregion

        #region HasPendingChanges

        public const string HasPendingChangesPropName = "HasPendingChanges";
        private bool _hasPendingChanges;
        public bool HasPendingChanges
        {
            get { return _hasPendingChanges; }
            set
            {
                if (_hasPendingChanges != value)
                {
                    _hasPendingChanges = value;
                    RaisePropertyChanged(HasPendingChangesPropName);

                    if (serverConfig != null)
                        serverConfig.UpdateConfigTree();
                }
            }
        }

        #endregion

        #endregion

        #region construction

        public PDACommViewModel(PdaCommConfig pdaCommConfig, ServerConfigViewmodel configVm)
        {
            if (configVm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewmodel passed");
            }

            serverConfig = configVm;

            signalAssignments = new PDASignalAssignment();
            // The table is hidden when the live server reports no capabilities or lacks the
            // SAC_IN_SIGNALS capability.
            HideSignalAssignments = configVm.LiveServerVm.Capabilities == null || !configVm.LiveServerVm.Capabilities[(int)LiveView.ServerCapability.SAC_IN_SIGNALS];
            // Table edits count as pending changes only while the table is shown.
            if (!HideSignalAssignments)
                signalAssignments.OnPendingChanges += OnSignalAssignmentsChanged;

            if (pdaCommConfig == null)
            {
                config = new PdaCommConfig();
                // For the default config, camera ids that parse as integers get default signal
                // slots and the rest are skipped. For example, ids "3", "x" and "7" give [3, 7].
                // With no camera list, the new config's own signal assignments are used.
                var cams = configVm.CurrentCamerasInConfig;
                if (cams != null)
                {
                    var ids = new List<int>();
                    foreach (var cam in cams)
                    {
                        int id = -1;
                        if (int.TryParse(cam.Id, out id))
                            ids.Add(id);
                    }
                    config.SignalAssignments = PdaSignalConfig.CreateDefaultConfig(ids);
                }
            }
            else
            {
                config = pdaCommConfig;
            }

            // Load ignores null, so a missing assignment table leaves all 64 slots empty.
            signalAssignments.Load(config.SignalAssignments);
            // Backing fields are set directly, so construction does not mark pending changes.
            _controlPortNr = config.ListenPortNr;
            _useTcp = config.UseTcpForData;
        }

        /// <summary>
        /// Re-applies the config values to the bound properties, so the UI sees the notifications
        /// without edits being flagged. With a spin editor, the port first passes through
        /// CheckSpinValue. The finally block restores tracking even if that call throws.
        /// </summary>
        public void InitSettings(SpinEdit seCommPort)
        {
            bSuppressTrackingChanges = true;
            try
            {
                ControlPortNr = (seCommPort != null) ? config.ListenPortNr.CheckSpinValue(seCommPort) : config.ListenPortNr;
                UseTcp = config.UseTcpForData;
            }
            finally
            {
                bSuppressTrackingChanges = false;
            }
        }

        #endregion

        /// <summary>
        /// The parameter shadows the field, so the values go to the caller's object. The signal
        /// table is written as a fresh snapshot from Save.
        /// </summary>
        public void SaveSettings(PdaCommConfig config)
        {
            if (config == null)
                return;

            config.ListenPortNr = ControlPortNr;
            config.UseTcpForData = UseTcp;
            config.SignalAssignments =  signalAssignments.Save();
        }

        /// <summary>
        /// Unsubscribes before disposing the table; disposing it also detaches the table from every
        /// camera view model it tracked.
        /// </summary>
        public void Dispose()
        {
            serverConfig = null;
            if (signalAssignments != null)
            {
                signalAssignments.OnPendingChanges -= OnSignalAssignmentsChanged;
                signalAssignments.Dispose();
                signalAssignments = null;
            }
        }

        private void OnSignalAssignmentsChanged()
        {
            HasPendingChanges = true;
        }
    }

    /// <summary>
    /// Maps signal numbers 0 to 63 (the array index) to camera entries, where a null slot means no
    /// camera. Every write to the array happens under changeLock, and the events are raised after
    /// the lock is released.
    /// </summary>
    public class PDASignalAssignment : IDisposable
    {
        private object changeLock;
        private PDASignalCamID[] assignments;
        private List<CameraConfigViewModel> viewmodels;

        /// <summary>
        /// A public delegate field, invoked after table changes including Load, moves and renames.
        /// </summary>
        public Action AssignmentsChanged;

        /// <summary>
        /// Invoked when the camera IDs that Save would write change through Move, SafeAdd or
        /// Remove. Load and renames do not invoke it.
        /// </summary>
        public Action OnPendingChanges;

        /// <summary>
        /// Returns a copy, so callers can scan it without holding the lock.
        /// </summary>
        public PDASignalCamID[] Assignments
        {
            get
            {
                var copy = new PDASignalCamID[64];
                lock (changeLock)
                {
                    Array.Copy(assignments, copy, 64);
                }
                return copy;
            }
        }

        public PDASignalAssignment()
        {
            changeLock = new object();
            assignments = new PDASignalCamID[64];
            viewmodels = new List<CameraConfigViewModel>();
        }

        /// <summary>
        /// Expects at least 64 entries in config.Assignments, with -1 marking an empty signal.
        /// Entries get a placeholder name until SafeAdd or a rename supplies the real one. Only
        /// AssignmentsChanged is raised, so loading is not a pending edit.
        /// </summary>
        public void Load(PdaSignalConfig config)
        {
            if (config == null)
                return;

            var ids = config.Assignments;

            lock (changeLock)
            {
                Array.Clear(assignments, 0, 64);
                for (int i = 0; i < 64; ++i)
                {
                    if(ids[i] != -1)
                        assignments[i] = new PDASignalCamID(ids[i],"??");
                }
            }

            AssignmentsChanged?.Invoke();
        }

        /// <summary>
        /// The inverse of Load: each empty slot becomes -1 and each filled slot its camera ID.
        /// Names are not saved.
        /// </summary>
        public PdaSignalConfig Save()
        {
            var result = new PdaSignalConfig();
            var ids = new int[64];
            lock (changeLock)
            {
                for (int i = 0; i < 64; ++i)
                {
                    ids[i] = assignments[i]==null ? -1 : assignments[i].ID;
                }
            }
            result.Assignments = ids;
            return result;
        }

        /// <summary>
        /// Unsubscribes from every tracked view model, so their events no longer call into this
        /// table.
        /// </summary>
        public void Dispose()
        {
            lock (changeLock)
            {
                Array.Clear(assignments, 0, 64);
                foreach (var vm in viewmodels)
                    vm.PropertyChanged -= OnVMPropertyChanged;
                viewmodels.Clear();
            }
        }

        /// <summary>
        /// Returns the first slot that holds the ID, or -1. It reads through Assignments, which
        /// takes changeLock; callers already inside the lock can still call it because C# locks are
        /// reentrant on the same thread.
        /// </summary>
        private int Find(int id)
        {
            var copy = Assignments;
            int i = 0;
            while (i < 64)
            {
                if (copy[i] != null && id == copy[i].ID)
                    break;

                ++i;
            }

            if (i >= 64)
                return -1;
            return i;
        }

        /// <summary>
        /// Swaps the camera with whatever holds the target slot. For example, moving camera 12 from
        /// signal 2 to signal 5, where camera 7 sits, leaves 12 on 5 and 7 on 2; if signal 5 was
        /// empty, signal 2 becomes empty. Unknown cameras, null input and targets outside 0 to 63
        /// are ignored.
        /// </summary>
        public void Move(PDASignalCamID cam, int newSignalNr)
        {
            if(cam==null || newSignalNr < 0 || newSignalNr > 63)
                return;
            lock (changeLock)
            {
                int old = Find(cam.ID);
                if(old==-1 || old==newSignalNr)
                    return;

                PDASignalCamID swap = assignments[newSignalNr];
                assignments[newSignalNr] = cam;
                assignments[old] = swap;
            }
            AssignmentsChanged?.Invoke();
            OnPendingChanges?.Invoke();
        }

        /// <summary>
        /// First removes any earlier entry for the camera without raising events, then subscribes
        /// again. A camera that already had a signal keeps it with a refreshed name and causes no
        /// pending change. A new camera takes the lowest free signal. When all 64 signals are
        /// taken, the subscription is undone, an error is logged and no event is raised.
        /// </summary>
        public void SafeAdd(CameraConfigViewModel vm)
        {
            if (vm == null)
                return;

            bool bChange = false;
            lock (changeLock)
            {
                int res = Remove(vm,false);

                vm.PropertyChanged += OnVMPropertyChanged;
                viewmodels.Add(vm);

                var id = new PDASignalCamID(vm.CamIdAsInt, vm.CameraName);

                if (res == -1)
                {
                    int i = 0;
                    while (i < 64)
                    {
                        if (assignments[i] == null)
                            break;
                        ++i;
                    }
                    if (i >= 64)
                    {
                        vm.PropertyChanged -= OnVMPropertyChanged;
                        viewmodels.Remove(vm);
                        qualeliaLogger.LogFormat(Level.Exception,"PDASignalAssignment SafeAdd: trying to assign more than {0} cameras", 64);
                        return;
                    }

                    assignments[i] = id;

                    bChange = true;
                }
                else
                {
                    assignments[res] = id;
                    
                }
            }
            AssignmentsChanged?.Invoke();
            if (bChange)
                OnPendingChanges?.Invoke();
        }

        /// <summary>
        /// Matches the tracked view model by CameraId, so a different instance for the same camera
        /// is also detached. It then frees the signal found by the camera's integer id. Returns the
        /// freed signal number or -1. With bRefresh false no events fire, and SafeAdd relies on
        /// this.
        /// </summary>
        public int Remove(CameraConfigViewModel vm, bool bRefresh = true)
        {
            if (vm == null)
                return -1;

            bool bChange = false;
            int res = -1;
            lock (changeLock)
            {
                var old = viewmodels.Find(cam => cam.CameraId == vm.CameraId);
                if (old != null)
                {
                    viewmodels.Remove(old);
                    old.PropertyChanged -= OnVMPropertyChanged;
                }
                    
                res = Find(vm.CamIdAsInt);
                if (res != -1)
                {
                    assignments[res] = null;
                    bChange = true;
                }
            }
            if (bRefresh)
            {
                AssignmentsChanged?.Invoke();
                if (bChange)
                    OnPendingChanges?.Invoke();
            }

            return res;
        }

        /// <summary>
        /// Only CameraName changes matter. The new name is copied into the camera's slot and only
        /// AssignmentsChanged is raised, because Save stores no names.
        /// </summary>
        private void OnVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CameraConfigViewModel vm = sender as CameraConfigViewModel;
            if (vm == null)
                return;

            if (e.PropertyName != nameof(CameraConfigViewModel.CameraName))
                return;

            lock (changeLock)
            {
                int res = Find(vm.CamIdAsInt);
                if (res == -1)
                    return;

                assignments[res].Name = vm.CameraName;
            }
            AssignmentsChanged?.Invoke();
        }
    }
    /// <summary>
    /// ID is fixed at construction, while Name is updated in place when the camera is renamed.
    /// </summary>
    public class PDASignalCamID
    {
        public int ID { get; private set; }
        public string Name { get; set; }

        public PDASignalCamID(int id, string name)
        {
            ID = id;
            Name = name;
        }
    }
}
