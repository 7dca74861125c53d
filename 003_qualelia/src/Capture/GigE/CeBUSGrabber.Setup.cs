using System;
using System.Collections.Generic;
using System.Threading;
using qualelia.Capture.Encoders;
using qualelia.CaptureCAM;
using qualelia.Logging;
using PvDotNet;
using static GlobalFunctions;

namespace qualelia.Capture.GigE
{
    public partial class CeBUSGrabber
    {
        /// <summary>
        /// Acquisition states (iStatus) and the status changes raised through StatusChanged, which
        /// the grabber process reports as its GrabberProcessStatus.
        /// </summary>
        private enum Status
        {
            StoppedChanged = GrabberProcessStatus.Ready,
            StartedChanged = GrabberProcessStatus.Running,
            Stopped = 10,
            Starting = 11,
            Running = 12,
            Stopping = 13,
        }

        /// <summary>
        /// Connects to the camera (by its IP address) that the device record describes; a camera
        /// that can't be reached leaves the grabber not Available.
        /// </summary>
        public CeBUSGrabber(GigEStats deviceInfo)
        {
            camVendor = deviceInfo.CameraVendor;
            camModel = deviceInfo.CameraModel;
            camName = deviceInfo.CameraUsername;
            camIPStr = deviceInfo.IPAddress;
            camMACStr = deviceInfo.MACAddress;
            captureCamName = deviceInfo.CaptureCamName;
            NICName = deviceInfo.NetworkAdapter;
            bIsSlave = deviceInfo.IsSlave;

            evFreeBuffers = new ManualResetEvent(true);
            evInitBuffers = new ManualResetEvent(true);
            bufferFailures = new Dictionary<int, uint>();
            operationalResults = new Dictionary<int, uint>();
            converter = new PvBufferConverter();

            PvDeviceGEV dev = new PvDeviceGEV();
            try
            {
                dev.Connect(camIPStr);
                device = dev;
                device.OnLinkDisconnected += this.OnLinkDisconnected;
                bConnected = true;
            }
            catch (Exception ex)
            {
                dev.Dispose();
                bConnected = false;
                qualeliaLogger.LogFormat(Level.Exception, "Could not connect to device {0}: {1}", camMACStr, GetExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Checks the configuration against the camera and the encoder it asks for; messages go to
        /// cb, the reason of a failure to ValidationError.
        /// </summary>
        public bool Validate(CGigECamSourceConfig camConfig, IWCFValidationCallback cb)
        {
            if (!InternalValidate(camConfig, false))
                return false;

            string errorMsg = string.Empty;
            CEncoder enc = CEncoderManager.Instance.CreateEncoder(camConfig.EncConfig.EncType, this, ref errorMsg);
            if (enc == null)
            {
                validationError = errorMsg;
                return false;
            }
            try
            {
                if (!enc.Validate(EncoderConfigFor(camConfig), cb, ref errorMsg))
                {
                    validationError = errorMsg;
                    return false;
                }
            }
            finally
            {
                CEncoderManager.Instance.DeleteEncoder(enc);
            }
            return true;
        }

        /// <summary>
        /// Stops a running acquisition, sets up buffers, encoder and the shared memory link for the
        /// configuration; Start then grabs and encodes.
        /// </summary>
        public bool Initialize(CGigECamSourceConfig camConfig, IWCFValidationCallback cb)
        {
            while (!Stop(false))
            {
                // Wait until acquisition thread has finished
            }

            if (!InternalValidate(camConfig, true))
                return false;

            DeleteEncoder();
            DeinitSharedResources();

            string errorMsg = string.Empty;
            EncoderConfig encConfig = EncoderConfigFor(camConfig);
            CEncoder enc = CEncoderManager.Instance.CreateEncoder(encConfig.EncType, this, ref errorMsg);
            if (enc == null)
            {
                validationError = errorMsg;
                return false;
            }
            encoder = enc;
            if (!enc.Validate(encConfig, cb, ref errorMsg) || !enc.Initialize(encConfig, cb))
            {
                validationError = string.IsNullOrEmpty(errorMsg) ? string.Format("Encoder initialization failed for device {0}", camMACStr) : errorMsg;
                DeleteEncoder();
                return false;
            }
            runningConfig.EncConfig = encConfig;

            if (!InitSharedResources())
            {
                DeleteEncoder();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The encoder settings for the frames this grabber delivers: the camera's size, 8-bit gray
        /// (the luma plane) or BGRa8 (four bytes a pixel), through shared memory.
        /// </summary>
        private EncoderConfig EncoderConfigFor(CGigECamSourceConfig camConfig)
        {
            EncoderConfig encConfig = new EncoderConfig(camConfig.EncConfig);
            encConfig.Width = runningConfig.Width;
            encConfig.Height = runningConfig.Height;
            bool color = runningConfig.MonoBits == 0;
            encConfig.Color = color;
            encConfig.InputFourCC = color ? FourCC.RGBA : FourCC.NV12;
            encConfig.BayerCtrlFlag = runningConfig.EncConfig.BayerCtrlFlag;
            encConfig.GopSize = camConfig.GopSize;
            if (frameRate > 0)
                encConfig.Framerate = (int)Math.Round(frameRate);
            encConfig.UseSharedMemory = true;
            return encConfig;
        }
    }
}
