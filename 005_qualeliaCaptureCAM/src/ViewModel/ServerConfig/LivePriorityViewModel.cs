/*
 * Edits the live-view client priority rules: a switch that enables per-client rules and a list of
 * SACPriorityLicenseVM items, each wrapping a clone of a license from the config. The view model
 * listens to each rule's Name and Priority changes and turns them into HasPendingChanges, which
 * asks the owning ServerConfigViewmodel to refresh its configuration tree. CreateClientRule
 * proposes a rule named after a client not yet covered, choosing from the current client
 * connections plus the names already in the config. SaveSettings replaces the target's license
 * list with clones of the edited rules, and Dispose detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections;
using qualelia.CaptureCAM.ViewModel.ServerConfig.SAC;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public class LivePriorityViewModel : BaseBindingObject, IDisposable
    {
        ServerConfigViewmodel serverConfig;
        SACPriorityConfig config;

        #region Errors

        /// <summary>
        /// True when any rule reports an error type other than None. An empty list gives false.
        /// </summary>
        public bool HasInvalidRules
        {
            get {
                foreach (SACPriorityLicenseVM vm in PriorityClients) {
                    if (vm.ErrorType != SACErrorType.None)
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region EnableClientPriorities

        public const string enableClientPrioritiesPropName = "EnableClientPriorities";

        private bool _enableClientPriorities = false;
        /// <summary>
        /// Candidate client names, rebuilt by InitClientNames in the constructor and on each
        /// CreateClientRule call.
        /// </summary>
        public List<string> ClientNames { get; private set; }

        #endregion

        public bool ConfigReadOnly
        {
            get
            {
                return ((config != null) && config.ReadOnly);
            }
        }

        [System.ComponentModel.TypeConverter(typeof(qualelia.CaptureCAM.Utility.Controls.BoolInverter))]
        public bool ReadOnly { get { return ConfigReadOnly || !serverConfig.IsEditMode; } }

        public bool EnableClientPriorities
        {
            get { return _enableClientPriorities; }
            set
            {
                if (_enableClientPriorities != value)
                {
                    _enableClientPriorities = value;
                    RaisePropertyChanged(enableClientPrioritiesPropName);

                    HasPendingChanges = true;
                }
            }
        }
        /// <summary>
        /// Holds clones, so edits here never touch config.Licenses until SaveSettings writes them
        /// to a target.
        /// </summary>
        public BindingList<SACPriorityLicenseVM> PriorityClients { get; private set; }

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

        #region Constructors

        /// <summary>
        /// A non-null sacConfig is kept by reference. It is only read here and by InitClientNames.
        /// </summary>
        public LivePriorityViewModel(SACPriorityConfig sacConfig, ServerConfigViewmodel serverConfigVm)
        {
            if (serverConfigVm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewmodel passed");
            }

            serverConfig = serverConfigVm;

            if (sacConfig == null)
            {
                config = new SACPriorityConfig();
            }
            else
            {
                config = sacConfig;
            }

            // Must run after serverConfig is set, because it reads the owner's client connections.
            InitClientNames();

            PriorityClients = new BindingList<SACPriorityLicenseVM>();
            foreach (SACLicense license in config.Licenses)
            {
                var vm = new SACPriorityLicenseVM((SACPriorityLicense)license.Clone());
                vm.PropertyChanged += OnPropertyChanged;
                PriorityClients.Add(vm);
            }
            // Assigned to the field directly, so loading does not set HasPendingChanges.
            _enableClientPriorities = config.EnableSingleRules;
        }

        #endregion

        /// <summary>
        /// Detaches only the rules currently in PriorityClients.
        /// </summary>
        public void Dispose()
        {
            foreach (SACPriorityLicenseVM vm in PriorityClients)
            {
                vm.PropertyChanged -= OnPropertyChanged;
            }
            
            serverConfig = null;
        }

        #region save configs

        /// <summary>
        /// Clearing first means rules removed from PriorityClients also disappear from the target.
        /// Each saved license is a fresh clone, so later edits in this view do not reach the saved
        /// config.
        /// </summary>
        public void SaveSettings(SACPriorityConfig sacConfig)
        {
            if (sacConfig == null)
                return;

            sacConfig.EnableSingleRules = EnableClientPriorities;
            sacConfig.Licenses.Clear();
            foreach (SACPriorityLicenseVM vm in PriorityClients)
                sacConfig.Licenses.Add((SACLicense)vm.License.Clone());
        }

        #endregion

        /// <summary>
        /// Picks the first name, in sorted order, that no rule uses yet. For example, with names
        /// [A, B, C] and rules for A and B, the new rule gets C. If every name is taken, the name
        /// stays as the new license sets it. The rule is returned, not added to PriorityClients,
        /// but it is already subscribed and has already marked pending changes.
        /// </summary>
        public SACPriorityLicenseVM CreateClientRule()
        {
            // The clients connected now: the page may have loaded before the server first listed them.
            InitClientNames();
            var priorityLicense = new SACPriorityLicense();
            foreach (string name in ClientNames)
            {
                if (PriorityClients.FirstOrDefault(l => l.Name == name) == null)
                {
                    priorityLicense.Name = name;
                    break;
                }
            }

            var newVm = new SACPriorityLicenseVM(priorityLicense);
            newVm.PropertyChanged += OnPropertyChanged;
            HasPendingChanges = true;
            return newVm;
        }

        private void InitClientNames()
        {
            // A fresh list replaces the previous one on each call.
            ClientNames = new List<string>();
            foreach (ClientInfo info in serverConfig.ClientConnections)
            {
                if (!string.IsNullOrEmpty(info.ClientName))
                {
                    string name = info.ClientName.Split('\\')[0];
                    if (!ClientNames.Contains(name))
                        ClientNames.Add(name);
                }

            }

            // Names from the loaded config are added even when that client is not connected, so
            // existing rules keep a matching entry.
            foreach (SACLicense licence in config.Licenses)
            {
                if(!ClientNames.Contains(licence.Name))
                    ClientNames.Add(licence.Name);
            }

            ClientNames.Sort();
        }

        /// <summary>
        /// ToList takes a snapshot first, because removing from the BindingList while enumerating
        /// the Where query would break the enumeration. HasPendingChanges is not set here.
        /// </summary>
        public void RemoveInvalidRules()
        {
            var invalidRules = PriorityClients.Where(x => x.ErrorType != SACErrorType.None).ToList();
            foreach (SACPriorityLicenseVM vm in invalidRules)
                PriorityClients.Remove(vm);
        }

        #region EventHandlers

        /// <summary>
        /// Only Name and Priority changes count as edits. Any other notification from a rule is
        /// ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
                HasPendingChanges = true;
            else if (e.PropertyName == "Priority")
                HasPendingChanges = true;
        }

        #endregion
    }
}
