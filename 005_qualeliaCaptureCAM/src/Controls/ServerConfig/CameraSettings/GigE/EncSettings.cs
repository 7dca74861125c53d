/*
 * Provides encoder settings panels for a GigE source. The Intel panel binds bit rate control,
 * Direct3D use, target usage and asynchronous depth to the source. The dummy panel has no rows and
 * always reports read-only. The Intel panel's read-only state comes from the source's
 * ConfigReadOnly flag and reaches the whole table through a binding to the panel itself.
 */
using System;
using System.Collections.Generic;
using qualelia.Capture.Encoders;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE
{
    /// <summary>
    /// Settings of the Intel hardware encoder: bit rate control, Direct3D, target usage and
    /// asynchronous depth.
    /// </summary>
    public class EncIntelSettings : BaseQualeliaDxControl, IEncSettingsControl
    {
        private readonly GigeVisionSource _config;

        public EncIntelSettings(GigeVisionSource vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced GigeVisionSource passed");
            _config = vm;
            Name = "EncIntelSettings";
            EditorTable table = new EditorTable();
            // The source's own object stands for its current choice.
            var choices = new List<BitrateControlTypeInfo>();
            // Only constant and variable bit rate are offered. If the source's current value
            // matches one of them, that same instance goes into the list so the choice editor can
            // select it. For example, a source holding Vbr gets its own object in the second slot
            // and a new Cbr object in the first.
            foreach (BitrateControlType type in new[] { BitrateControlType.Cbr, BitrateControlType.Vbr })
                choices.Add(vm.BitRateControl != null && vm.BitRateControl.Value == type ? vm.BitRateControl : new BitrateControlTypeInfo(type));
            table.AddChoice("BitRateControl", vm, "BitRateControl", choices);
            table.AddCheck("UseDirect3D", vm, "UseDirect3D");
            table.AddSpin("TargetUsage", vm, "TargetUsage", 0, int.MaxValue);
            table.AddSpin("AsyncDepth", vm, "AsyncDepth", 0, int.MaxValue);
            // Bound to this control rather than the source, so the table follows the ReadOnly
            // property below, which reads ConfigReadOnly.
            table.BindReadOnly(this, "ReadOnly");
            Controls.Add(table);
        }

        public bool ReadOnly => _config.ConfigReadOnly;
    }

    /// <summary>The dummy encoder has no settings.</summary>
    public class EncDummySettings : BaseQualeliaDxControl, IEncSettingsControl
    {
        public EncDummySettings()
        {
            Name = "EncDummySettings";
        }

        public bool ReadOnly => true;
    }
}
