/*
 * Edits the server's general settings (the remote configuration switch and the access-log options)
 * on a private GeneralServerConfig built in the constructor. The edits reach a target config only
 * when SaveSettings is called. Each setter ignores an unchanged value; otherwise it raises its
 * change notification and sets HasPendingChanges, which asks the owning ServerConfigViewmodel to
 * refresh its configuration tree. The access-log format is held apart from the config as an
 * AccessLogFormatInfo and is reduced to its Value only on save. ReadOnly joins the config's own
 * read-only flag with the owner's edit mode.
 */
using System;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;

[assembly:
    System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true,
        Exclude = true)]

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public class GeneralServerSettingsViewModel : BaseBindingObject, IDisposable
    {
        /// <summary>
        /// The working object every property reads and writes. It is built in the constructor
        /// rather than taken from the caller, so edits stay here until SaveSettings copies them
        /// out.
        /// </summary>
        private GeneralServerConfig _config;
        /// <summary>
        /// Held separately so the UI gets an item with a caption. The constructor replaces this
        /// DEFAULT value with one built from the config's stored format.
        /// </summary>
        private AccessLogFormatInfo _accessFormat = new AccessLogFormatInfo(AccessLogFormat.DEFAULT);
        private ServerConfigViewmodel serverConfig;

        /// <summary>
        /// False only while no config is set. After construction _config is never null, so this
        /// mirrors the config's ReadOnly flag.
        /// </summary>
        public bool ConfigReadOnly { get { return (_config != null) && _config.ReadOnly; } }

        /// <summary>
        /// Dereferences serverConfig, which Dispose sets to null, so it holds only before Dispose.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(qualelia.CaptureCAM.Utility.Controls.BoolInverter))]
        public bool ReadOnly { get { return ConfigReadOnly || !serverConfig.IsEditMode; } }

        public bool EnableRemoteConfig
        {
            get { return _config.EnableRemoteConfiguration; }
            set
            {
                if (_config.EnableRemoteConfiguration != value)
                {
                    _config.EnableRemoteConfiguration = value;
                    RaisePropertyChanged("EnableRemoteConfig");
                    HasPendingChanges = true;
                }
            }
        }

        public AccessLogFormatInfo AccessFormat
        {
            get { return _accessFormat; }
            set
            {
                if (_accessFormat == value)
                    return;
                _accessFormat = value;
                RaisePropertyChanged("AccessFormat");
                HasPendingChanges = true;
            }
        }

        public int RetentionPeriod
        {
            get { return _config.AccessLogConfiguration.RetentionPeriod; }
            set
            {
                if (_config.AccessLogConfiguration.RetentionPeriod == value)
                    return;
                _config.AccessLogConfiguration.RetentionPeriod = value;
                RaisePropertyChanged("RetentionPeriod");
                HasPendingChanges = true;
            }
        }

        public bool UseAlternativePath
        {
            get { return _config.AccessLogConfiguration.UseAlternativePath; }
            set
            {
                if (_config.AccessLogConfiguration.UseAlternativePath == value)
                    return;
                _config.AccessLogConfiguration.UseAlternativePath = value;
                RaisePropertyChanged("UseAlternativePath");
                HasPendingChanges = true;
            }
        }

        public string AlternativePath
        {
            get { return _config.AccessLogConfiguration.AlternativePath; }
            set
            {
                if (_config.AccessLogConfiguration.AlternativePath == value)
                    return;
                _config.AccessLogConfiguration.AlternativePath = value;
                RaisePropertyChanged("AlternativePath");
                HasPendingChanges = true;
            }
        }

        public string Username
        {
            get { return _config.AccessLogConfiguration.Username; }
            set
            {
                if (_config.AccessLogConfiguration.Username == value)
                    return;
                _config.AccessLogConfiguration.Username = value;
                RaisePropertyChanged("Username");
                HasPendingChanges = true;
            }
        }

        public string Password
        {
            get { return _config.AccessLogConfiguration.Password; }
            set
            {
                if (_config.AccessLogConfiguration.Password == value)
                    return;
                _config.AccessLogConfiguration.Password = value;
                RaisePropertyChanged("Password");

                HasPendingChanges = true;
            }
        }

        private bool _hasPendingChanges;
        /// <summary>
        /// Only a real flip of the flag notifies and refreshes the owner's tree, so a series of
        /// edits triggers one refresh. Setting it back to false also refreshes. Once Dispose has
        /// cleared serverConfig, the refresh is skipped.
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

        /// <summary>
        /// configVm is required because ReadOnly and the pending-change refresh both go through it.
        /// A null config yields a default GeneralServerConfig instead of failing, so later reads of
        /// _config need no null checks.
        /// </summary>
        public GeneralServerSettingsViewModel(GeneralServerConfig config, ServerConfigViewmodel configVm)
        {
            if (configVm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewmodel passed");
            }

            serverConfig = configVm;

            _config = (config == null) ? new GeneralServerConfig() : new GeneralServerConfig(config);
            // Runs after _config is built, so the format comes from the working config and not
            // from the field's DEFAULT initializer.
            _accessFormat = new AccessLogFormatInfo(_config.AccessLogConfiguration.Format);
        }

        /// <summary>
        /// Copies every edited value into the caller's config and ignores a null target. It does
        /// not reset HasPendingChanges, so clearing the flag is left to the caller.
        /// </summary>
        public void SaveSettings(GeneralServerConfig config)
        {
            if (config == null)
                return;
            config.EnableRemoteConfiguration = this.EnableRemoteConfig;
            // This is the only place the separately held format reaches a config.
            config.AccessLogConfiguration.Format = this.AccessFormat.Value;
            config.AccessLogConfiguration.RetentionPeriod = this.RetentionPeriod;
            config.AccessLogConfiguration.UseAlternativePath = this.UseAlternativePath;
            config.AccessLogConfiguration.AlternativePath = this.AlternativePath;
            config.AccessLogConfiguration.Username = this.Username;
            config.AccessLogConfiguration.Password = this.Password;
        }

        /// <summary>
        /// Only drops the owner reference, which also stops HasPendingChanges from calling
        /// UpdateConfigTree.
        /// </summary>
        public void Dispose()
        {
            serverConfig = null;
        }
    }

    /// <summary>
    /// Pairs an AccessLogFormat value with its display caption from the resources.
    /// </summary>
    public class AccessLogFormatInfo : EnumInfo<AccessLogFormat>
    {
        public AccessLogFormatInfo(AccessLogFormat value) : base(value)
        {
            // DEFAULT and CSV get their own captions. Any other enum value also shows the Default
            // caption.
            if (value == AccessLogFormat.DEFAULT)
                this.caption = Properties.Resources.AccessLogFormat_Default;
            else if (value == AccessLogFormat.CSV)
                this.caption = Properties.Resources.AccessLogFormat_CSV;
            else
                this.caption = Properties.Resources.AccessLogFormat_Default;
        }
    }
}
