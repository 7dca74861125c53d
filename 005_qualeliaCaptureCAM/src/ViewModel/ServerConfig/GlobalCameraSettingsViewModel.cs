/*
 * Edits the global camera setting DefaultRootPath on a private GeneralCameraConfig built in the
 * constructor, and writes it to a target config in SaveSettings. A changed value raises its
 * notification and sets HasPendingChanges, which asks the owning ServerConfigViewmodel to refresh
 * its configuration tree. ReadOnly joins the config's flag with the owner's edit mode.
 */
using System;
using System.Reflection;
using qualelia.CaptureCAM.Utility;

[assembly:
    Obfuscation(Feature = "renaming", ApplyToMembers = true,
        Exclude = true)]

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public class GlobalCameraSettingsViewModel : BaseBindingObject, IDisposable
    {
        private GeneralCameraConfig _config;
        private ServerConfigViewmodel serverConfig;

        public bool ConfigReadOnly { get { return (_config != null) && _config.ReadOnly; } }

        /// <summary>
        /// Dereferences serverConfig, which Dispose clears, so it holds only before Dispose.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(qualelia.CaptureCAM.Utility.Controls.BoolInverter))]
        public bool ReadOnly { get { return ConfigReadOnly || !serverConfig.IsEditMode; } }

        #region RawFileHandling
        public string DefaultRootPath
        {
            get { return _config.DefaultRootPath; }
            set
            {
                // Compares by string content, so assigning an equal path leaves HasPendingChanges
                // untouched.
                if (!_config.DefaultRootPath.Equals(value)) {
                    _config.DefaultRootPath = value;
                    RaisePropertyChanged("DefaultRootPath");

                    HasPendingChanges = true;
                }
            }
        }
        #endregion

        #region HasPendingChanges property
        private bool _hasPendingChanges;
        /// <summary>
        /// Only a real flip of the flag notifies and refreshes the owner's tree. The refresh is
        /// skipped once Dispose has cleared serverConfig.
        /// </summary>
        public bool HasPendingChanges
        {
            get { return _hasPendingChanges; }
            set
            {
                if (_hasPendingChanges == value)
                    return;
                _hasPendingChanges = value;
                RaisePropertyChanged("HasPendingChanges");
                if (serverConfig != null)
                    serverConfig.UpdateConfigTree();
            }
        }
        #endregion

        #region Constructor
        public GlobalCameraSettingsViewModel(GeneralCameraConfig config, ServerConfigViewmodel configVm)
        {
            if (configVm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewmodel passed");
            }

            serverConfig = configVm;

            // A null config gives a default GeneralCameraConfig, so later reads of _config need no
            // null checks.
            _config = (config == null) ? new GeneralCameraConfig() : new GeneralCameraConfig(config);

        }

        /// <summary>
        /// Ignores a null target and leaves HasPendingChanges as it is.
        /// </summary>
        public void SaveSettings(GeneralCameraConfig config)
        {
            if (config == null)
                return;

            config.DefaultRootPath = this.DefaultRootPath;
        }

        /// <summary>
        /// Only drops the owner reference, which stops the tree refresh from HasPendingChanges.
        /// </summary>
        public void Dispose()
        {
            serverConfig = null;
        }
        #endregion
    }
}
