using System;
using qualelia.Capture.Encoders;
using qualelia.CaptureCAM;
using qualelia.Logging;
using Cvb;
using static GlobalFunctions;

namespace qualelia.Capture.GigE
{
    public unsafe partial class CCVBGrabber
    {
        /// <summary>
        /// States of the copy buffer (bufState): NOT_INIT, INIT_IN_PROGRESS while AllocBuffers
        /// runs, INIT once allocated, DEINIT while FreeBuffers runs.
        /// </summary>
        private enum EBufStates
        {
            NOT_INIT = 0,
            INIT_IN_PROGRESS = 1,
            INIT = 2,
            DEINIT = 3,
        }

        /// <summary>
        /// Acquisition changes raised through StatusChanged, which the grabber process reports as
        /// its GrabberProcessStatus.
        /// </summary>
        private enum ECamStates
        {
            CAM_NOT_ACQUIRING = GrabberProcessStatus.Ready,
            CAM_ACQUIRING = GrabberProcessStatus.Running,
        }

        /// <summary>Frames per second measured on the camera at the last Initialize; 0 before.</summary>
        private double frameRate;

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
        /// Stops a running acquisition, applies the configuration, sets up the copy buffer, measures
        /// the frame rate and sets up encoder and the shared memory link; Start then grabs and
        /// encodes.
        /// </summary>
        public bool Initialize(CGigECamSourceConfig camConfig, IWCFValidationCallback cb)
        {
            Stop();

            if (!InternalValidate(camConfig, true))
                return false;

            DeleteEncoder();
            DeinitSharedResources();

            double fps = DetermineFramerate();
            if (fps > 0)
                frameRate = fps;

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
        /// (the luma plane) for mono formats, else four bytes a pixel (B, G, R, A), through shared
        /// memory.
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

        /// <summary>
        /// Copies the grabbed image into copyBuffer: a single plane line by line (width bytes a
        /// line), three planes as B, G, R, A pixels. False when there is no buffer or image.
        /// </summary>
        private bool CopyIMGToBuffer()
        {
            if (copyBuffer == null || !Image.IsImage(img))
                return false;
            long width = Image.ImageWidth(img), height = Image.ImageHeight(img);
            long numBands = Image.ImageDimension(img);
            byte* dst = (byte*)copyBuffer;
            if (numBands == 1)
            {
                IntPtr ptr = IntPtr.Zero;
                long pitchX = -1, pitchY = -1;
                if (!Utilities.GetLinearAccess(img, 0, ref ptr, ref pitchX, ref pitchY))
                    return false;
                byte* src = (byte*)ptr;
                for (long y = 0; y < height; y++)
                    for (long x = 0; x < width; x++)
                        *dst++ = src[y * pitchY + x * pitchX];
                return true;
            }
            if (numBands != 3)
                return false;
            byte*[] planes = new byte*[3];
            long[] pitchXs = new long[3], pitchYs = new long[3];
            for (int i = 0; i < 3; i++)
            {
                IntPtr ptr = IntPtr.Zero;
                if (!Utilities.GetLinearAccess(img, i, ref ptr, ref pitchXs[i], ref pitchYs[i]))
                    return false;
                planes[i] = (byte*)ptr;
            }
            for (long y = 0; y < height; y++)
                for (long x = 0; x < width; x++)
                {
                    *dst++ = planes[2][y * pitchYs[2] + x * pitchXs[2]];
                    *dst++ = planes[1][y * pitchYs[1] + x * pitchXs[1]];
                    *dst++ = planes[0][y * pitchYs[0] + x * pitchXs[0]];
                    *dst++ = 0xFF;
                }
            return true;
        }
    }
}
