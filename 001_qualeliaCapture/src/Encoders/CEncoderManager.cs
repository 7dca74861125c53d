/*
 * Creates encoders by type around an output device through one lazily created shared manager,
 * tears them down, and reports the native NVIDIA version. DeleteEncoder deinitializes each encoder
 * before disposing it.
 */
using System;
using qualelia.Capture.Utility;

namespace qualelia.Capture.Encoders
{
    public partial class CEncoderManager
    {
        private static CEncoderManager singleton = null;
        
        private CEncoderManager()
        {
        }

        public static CEncoderManager Instance
        {
            get
            {
                if (singleton == null)
                    singleton = new CEncoderManager();
                return singleton;
            }
        }

        /// <summary>
        /// Returns null with a localized errorMsg when the device is null or the type has no case.
        /// On success errorMsg is left as the caller passed it.
        /// </summary>
        public CEncoder CreateEncoder(EncoderType encType, IEncOutputDevice ccam, ref string errorMsg )
        {
            if (ccam == null)
            {
                errorMsg = Localizer.GetString("Enc_Error_InvalidCamSource");
                return null;
            }

            switch (encType)
            {
                case EncoderType.Intel:
                    return new CIntelEncoder(ccam);
                case EncoderType.Dummy:
                    return new CDummyEncoder(ccam);
                case EncoderType.Nvidia:
                    return new CNvidiaEncoder(ccam);
            }

            errorMsg = Localizer.GetString("Enc_Error_InvalidEncType");
            return null;
        }

        public void DeleteEncoder(CEncoder encoder)
        {
            if (encoder != null)
            {
                // Deinitialize runs before Dispose. An encoder that does not implement IDisposable
                // is only deinitialized.
                encoder.Deinitialize();
                (encoder as IDisposable)?.Dispose();
            }
        }

        public int GetNvVersion()
        {
            return NvUtil.Version;
        }
    }
}
