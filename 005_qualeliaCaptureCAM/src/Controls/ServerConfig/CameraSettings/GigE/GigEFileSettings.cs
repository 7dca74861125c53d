/*
 * Provides GigE camera settings panels that edit a GigeVisionSource through an editor table. A
 * shared abstract base adds rows for the device number, the data format, the camera-file host and
 * the time-out. It also adds a button that loads the data format from a file using the SDK each
 * subclass passes (MIL or CVB). A separate panel edits the multicast settings of an eBUS slave.
 * Every panel takes its read-only state from the source's ConfigReadOnly and always reports itself
 * valid.
 */
using System;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE
{
    /// <summary>
    /// Settings of a GigE camera grabbed through a board SDK (Matrox, CVB): the device number,
    /// the camera file (on this computer or on the server) and the frame time-out.
    /// </summary>
    public abstract class GigEFileSettings : BaseQualeliaDxControl, IGigESettingsControl
    {
        protected readonly GigeVisionSource _config;
        protected readonly EditorTable Table = new EditorTable();

        /// <summary>
        /// The sdk value is captured by the load button's handler and passed to
        /// LoadDataFormatFromFile on each click.
        /// </summary>
        protected GigEFileSettings(GigeVisionSource vm, GigESDK sdk)
        {
            if (vm == null)
                throw new Exception("Unreferenced GigeVisionSource passed");
            _config = vm;
            // Name takes the concrete subclass's type name, so the MIL and CVB panels get distinct
            // names.
            Name = GetType().Name;
            Table.AddSpin("DeviceNr", vm, "DeviceNr", 0, int.MaxValue);
            Table.AddText("LoadDataFormat", vm, "LoadDataFormat");
            // The host-is-local check is visible only while the source's DcfFileHostCanBeRemote is
            // true. The binding only reads from the source and never writes back.
            Table.AddCheck("DcfFileHostIsLocal", vm, "DcfFileHostIsLocal").DataBindings.Add("Visible", vm, "DcfFileHostCanBeRemote", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Table.AddCheck("WithTimeout", vm, "WithTimeout");
            // The time-out range comes from the two-element TimeoutLimits array: the first element
            // is the minimum and the second the maximum. The editor steps in tenths.
            var seTimeout = Table.AddSpin("FrameTimeout", vm, "FrameTimeout", (decimal)GigeVisionSource.TimeoutLimits[0], (decimal)GigeVisionSource.TimeoutLimits[1]);
            seTimeout.Properties.Increment = 0.1m;
            // The time-out editor is enabled only while WithTimeout is checked.
            seTimeout.DataBindings.Add("Enabled", vm, "WithTimeout", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Table.BindReadOnly(vm, "ReadOnly");
            Table.AddInfo("DcfFileHost", vm, "DcfFileHost");
            Table.AddButton("LoadDataFormatFromFile", (s, e) =>
            {
                // Clicks do nothing while the source's ReadOnly is set.
                if (!_config.ReadOnly)
                    _config.LoadDataFormatFromFile(sdk);
            });
            Controls.Add(Table);
        }

        public bool ReadOnly { get { return _config.ConfigReadOnly; } }

        public bool IsValid { get { return true; } }
    }

    public class GigEMatroxSettings : GigEFileSettings
    {
        public GigEMatroxSettings(GigeVisionSource vm) : base(vm, GigESDK.MIL) { }
    }

    public class GigECVBSettings : GigEFileSettings
    {
        public GigECVBSettings(GigeVisionSource vm) : base(vm, GigESDK.CVB) { }
    }

    /// <summary>
    /// Settings of an eBUS camera that another grabber controls: the multicast stream it joins.
    /// </summary>
    public class GigEeBUSSlaveSettings : BaseQualeliaDxControl, IGigESettingsControl
    {
        private readonly GigeVisionSource _config;

        public GigEeBUSSlaveSettings(GigeVisionSource vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced GigeVisionSource passed");
            _config = vm;
            Name = "GigEeBUSSlaveSettings";
            EditorTable table = new EditorTable();
            table.AddCheck("UseDynamicMulticastSettings", vm, "UseDynamicMulticastSettings");
            table.AddText("MulticastIPAddress", vm, "MulticastIPAddress");
            // Accepts the full 16-bit port range, 0 to 65535.
            table.AddSpin("MulticastPort", vm, "MulticastPort", 0, 65535);
            table.BindReadOnly(vm, "ReadOnly");
            Controls.Add(table);
        }

        public bool ReadOnly { get { return _config.ConfigReadOnly; } }

        public bool IsValid { get { return true; } }
    }
}
