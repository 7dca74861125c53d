using System;
using System.Collections.Generic;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    /// <summary>
    /// Page of the general server settings: remote configuration, access log format and
    /// retention, and the alternative path with its account.
    /// </summary>
    public class GeneralSettingsControl : BaseQualeliaDxControl, IEditable
    {
        private GeneralServerSettingsViewModel vm;
        private EditorTable table;

        public bool ReadOnly => vm.ConfigReadOnly;

        public GeneralSettingsControl(GeneralServerSettingsViewModel vm, IServerBrowser browser)
        {
            if (vm == null)
                throw new Exception("Unreferenced GeneralServerSettingsViewModel passed");
            this.vm = vm;
            Name = "GeneralSettingsControl";
            table = new EditorTable();
            table.AddCheck("EnableRemoteConfig", vm, "EnableRemoteConfig");
            // The view model compares formats by reference, so its own object stands for its format.
            var formats = new List<AccessLogFormatInfo>();
            foreach (AccessLogFormat format in Enum.GetValues(typeof(AccessLogFormat)))
                formats.Add(format.Equals(vm.AccessFormat.Value) ? vm.AccessFormat : new AccessLogFormatInfo(format));
            table.AddChoice("AccessFormat", vm, "AccessFormat", formats);
            table.AddSpin("RetentionPeriod", vm, "RetentionPeriod", 0, int.MaxValue);
            table.AddCheck("UseAlternativePath", vm, "UseAlternativePath");
            table.AddText("AlternativePath", vm, "AlternativePath");
            table.AddText("Username", vm, "Username");
            table.AddPassword("Password", vm, "Password");
            table.BindReadOnly(vm, "ReadOnly");
            Controls.Add(table);
        }
    }
}
