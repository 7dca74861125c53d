/*
 * Holds the encoder settings of one camera as a data contract, so each DataMember property travels
 * with the camera configuration. The parameterless constructor gives a new configuration its
 * defaults, and the copy constructor makes a separate copy. Since every property is an enum, an
 * int or a bool, the copy shares nothing with its source.
 */
using System;
using System.Runtime.Serialization;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Settings of one camera's encoder, carried in the camera configuration (CGigECamSourceConfig)
    /// from the configuration screens through the server to the grabber.
    /// </summary>
    [DataContract]
    public class EncoderConfig
    {
        /// <summary>
        /// Width, Height, GopSize, Impl, UseDirect3D, NvidiaDeviceId and NvidiaCustomizedPreset are
        /// not set here and stay zero or false. DataContractSerializer does not run this
        /// constructor when it deserializes, so a member missing from incoming data gets zero or
        /// false, not these defaults.
        /// </summary>
        public EncoderConfig()
        {
            EncType = EncoderType.None;
            InputFourCC = FourCC.NV12;
            BitrateControl = BitrateControlType.ConstBitrate;
            Bitrate = 2000;
            Framerate = 25;
            Color = true;
            UseSharedMemory = true;
            TargetUsage = 7;
            AsyncDepth = 4;
            NvidiaPreset = NvPreset.Default;
            NvidiaMaxBitrate = 10000;
            BayerCtrlFlag = BayerGrid.NoBayer;
        }

        /// <summary>
        /// Copies all nineteen properties one by one. A property added to the class must be added
        /// here too, or copies get zero or false for it. A null other throws.
        /// </summary>
        public EncoderConfig(EncoderConfig other)
        {
            EncType = other.EncType;
            Width = other.Width;
            Height = other.Height;
            InputFourCC = other.InputFourCC;
            BitrateControl = other.BitrateControl;
            Bitrate = other.Bitrate;
            Framerate = other.Framerate;
            GopSize = other.GopSize;
            Color = other.Color;
            UseSharedMemory = other.UseSharedMemory;
            Impl = other.Impl;
            TargetUsage = other.TargetUsage;
            AsyncDepth = other.AsyncDepth;
            UseDirect3D = other.UseDirect3D;
            NvidiaDeviceId = other.NvidiaDeviceId;
            NvidiaPreset = other.NvidiaPreset;
            NvidiaCustomizedPreset = other.NvidiaCustomizedPreset;
            NvidiaMaxBitrate = other.NvidiaMaxBitrate;
            BayerCtrlFlag = other.BayerCtrlFlag;
        }

        [DataMember] public EncoderType EncType { get; set; }
        [DataMember] public int Width { get; set; }
        [DataMember] public int Height { get; set; }
        [DataMember] public FourCC InputFourCC { get; set; }
        [DataMember] public BitrateControlType BitrateControl { get; set; }
        /// <summary>kbit/s</summary>
        [DataMember] public int Bitrate { get; set; }
        [DataMember] public int Framerate { get; set; }
        [DataMember] public int GopSize { get; set; }
        [DataMember] public bool Color { get; set; }
        [DataMember] public bool UseSharedMemory { get; set; }
        [DataMember] public SdkImplementation Impl { get; set; }
        [DataMember] public int TargetUsage { get; set; }
        [DataMember] public int AsyncDepth { get; set; }
        [DataMember] public bool UseDirect3D { get; set; }
        [DataMember] public int NvidiaDeviceId { get; set; }
        [DataMember] public NvPreset NvidiaPreset { get; set; }
        [DataMember] public bool NvidiaCustomizedPreset { get; set; }
        [DataMember] public int NvidiaMaxBitrate { get; set; }
        [DataMember] public BayerGrid BayerCtrlFlag { get; set; }
    }
}
