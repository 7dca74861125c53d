/*
 * Builds the page for an analog camera on a UxH264 board. It binds board, connector, video
 * standard, compression mode, bit rates, quality, GOP size and frame rate divider to the source.
 * Five of its spin editors are exposed as public properties. The average bit rate and quality
 * bounds come from two public static arrays.
 */
using System;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    /// <summary>
    /// Page of an analog camera on a UxH264 board: board, connector, standard and compression.
    /// </summary>
    public class UxH264AnalogControl : PlainCameraConfigControl
    {
        /// <summary>Minimum, maximum and step of the average bit rate (VBR) and of the quality (CPQ).</summary>
        public static readonly int[] MinMaxIncrementVBR = new int[] { 0, int.MaxValue, 1 };
        /// <summary>
        /// The constructor reads only elements 0 and 1 of each array as minimum and maximum.
        /// </summary>
        public static readonly int[] MinMaxIncrementCPQ = new int[] { 0, int.MaxValue, 1 };

        private UxH264AnalogSource _config;

        public override bool ReadOnly => _config.ConfigReadOnly;
        public SpinEdit BoardControl { get; private set; }
        public SpinEdit ConnectorControl { get; private set; }
        public SpinEdit GopSizeControl { get; private set; }
        public SpinEdit FrameRateDivControl { get; private set; }
        public SpinEdit MaxBitrateControl { get; private set; }

        public UxH264AnalogControl(UxH264AnalogSource vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced UxH264AnalogSource passed");
            _config = vm;
            // Board, connector, GOP size and frame rate divider start at 1; bit rates and quality
            // may be 0.
            BoardControl = Table.AddSpin("Board", vm, "Board", 1, int.MaxValue);
            ConnectorControl = Table.AddSpin("Connector", vm, "Connector", 1, int.MaxValue);
            // Each choice list holds all values of one of the base class's nested enums.
            Table.AddChoice("Standard", vm, "Standard", BaseAnalogSource.GetEnumValues<BaseAnalogSource.VideoStandards>());
            Table.AddChoice("BitRateControl", vm, "BitRateControl", BaseAnalogSource.GetEnumValues<BaseAnalogSource.CompressionModes>());
            Table.AddSpin("AvgBitRate", vm, "AvgBitRate", MinMaxIncrementVBR[0], MinMaxIncrementVBR[1]);
            Table.AddSpin("VideoQuality", vm, "VideoQuality", MinMaxIncrementCPQ[0], MinMaxIncrementCPQ[1]);
            MaxBitrateControl = Table.AddSpin("MaxBitRate", vm, "MaxBitRate", 0, int.MaxValue);
            GopSizeControl = Table.AddSpin("GopSize", vm, "GopSize", 1, int.MaxValue);
            FrameRateDivControl = Table.AddSpin("FrameRateDivider", vm, "FrameRateDivider", 1, int.MaxValue);
            Table.BindReadOnly(vm, "ReadOnly");
        }
    }
}
