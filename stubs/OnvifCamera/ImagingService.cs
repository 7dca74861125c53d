// Stands in for an ONVIF camera: the imaging service, the focus mode of the video source.
using System.ServiceModel;
using qualelia.OnvifLib.OnvifWSDL.Imaging;

namespace OnvifCamera
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ImagingService : ImagingPort
    {
        private const string VideoSourceToken = "VideoSource_1";

        private readonly OnvifCamera camera;
        private AutoFocusMode focusMode = AutoFocusMode.MANUAL;

        public ImagingService(OnvifCamera camera)
        {
            this.camera = camera;
        }

        public AutoFocusMode FocusMode
        {
            get { lock (camera.StateLock) return focusMode; }
        }

        /// <summary>Answered without authentication, as a device does.</summary>
        public ImagingServiceCapabilities GetServiceCapabilities()
        {
            return new ImagingServiceCapabilities { ImageStabilization = false };
        }

        public ImagingSettings20 GetImagingSettings(string VideoSourceToken)
        {
            camera.Authorize();
            CheckSource(VideoSourceToken);
            lock (camera.StateLock)
                return new ImagingSettings20 { Focus = new FocusConfiguration20 { AutoFocusMode = focusMode } };
        }

        /// <summary>
        /// Only the focus mode is kept and ForcePersistence is ignored, where a device also applies
        /// the other settings it is sent.
        /// </summary>
        public void SetImagingSettings(string VideoSourceToken, ImagingSettings20 ImagingSettings, bool ForcePersistence)
        {
            camera.Authorize();
            CheckSource(VideoSourceToken);
            if (ImagingSettings != null && ImagingSettings.Focus != null)
                lock (camera.StateLock)
                    focusMode = ImagingSettings.Focus.AutoFocusMode;
        }

        private void CheckSource(string videoSourceToken)
        {
            if (videoSourceToken != VideoSourceToken)
                throw camera.SenderFault("NoSource", "The requested VideoSource does not exist.");
        }
    }
}
