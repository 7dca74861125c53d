using System;
using System.Runtime.InteropServices;

using qualelia.Capture;
using qualelia.Capture.Utility;
using qualelia.Logging;
using System.Security.Permissions;

using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Base for all encoder back-ends. It owns the output device and the current configuration,
    /// which Initialize replaces.
    /// </summary>
    public abstract class CEncoder
    {
        protected IEncOutputDevice outputDevice;
        protected EncoderConfig config;
        public CEncoder(IEncOutputDevice ccam)
        {
            outputDevice = ccam;
            // Starts with a default configuration so EncType and Config are usable before the
            // first Initialize.
            config = new EncoderConfig();
        }
        
        public EncoderType EncType
        {
            get { return config.EncType; }
        }
        
        public EncoderConfig Config
        {
            get { return config; }
        }
        
        public abstract bool IsHWEncoder { [return: MarshalAs(UnmanagedType.U1)] get; }
        /* Validates the configuration for this encoder.
         * @return true if the configuration is valid; false otherwise.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Validate(EncoderConfig encConfig, IWCFValidationCallback cb, ref string errormsg);
        /* Initializes the encoding process.
         * The call Initialize/Deinitialize can be called repeatedly to reconfigure the encoding process.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Initialize(EncoderConfig encConfig, IWCFValidationCallback cb);
        /* Encodes one frame
         * @param pBuffer    a pointer to the beginning of an encoder input frame.
         * @param timeStamp  a timestamp to be applied to the encoded frame.
         * @return  true if encoding success; false otherwise, e.g. an encoder error.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool EncodeFrame(void* pBuffer, UInt64 timeStamp, void* pNV12BufferUV);
        /* Flushes all buffered encoder frames to the output sinks.
         * @return true if successful; false if an error occurred.
         */
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool FlushBuffers(ref string errorMsg);
        /* Deinitializes the encoder.
         */
        public abstract void Deinitialize();
        
        /// <summary>
        /// Sends a message to the remote client when there is one, otherwise to the log. Exceptions
        /// thrown by the callback are swallowed, so a broken client connection never aborts
        /// encoding setup.
        /// </summary>
        public static void ReportSafe(IWCFValidationCallback callback, WCFValidationMessageType level, string message)
        {
            if (callback != null)
            {
                try
                {
                    callback.Report(level, message);
                }
                catch (Exception) { }
            }
            else
            {
                // An Error-level message is logged at the Exception level. A level not listed here
                // is dropped without logging.
                switch (level)
                {
                    case WCFValidationMessageType.Info:
                        qualeliaLogger.Log(Level.Info, message); break;
                    case WCFValidationMessageType.Warning:
                        qualeliaLogger.Log(Level.Warning, message); break;
                    case WCFValidationMessageType.Error:
                        qualeliaLogger.Log(Level.Exception, message); break;
                }
            }
        }
    }
}
