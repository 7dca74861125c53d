// PLACEHOLDER, to be replaced: CameraSourceConfig names CGigECamSourceConfig as a known type, and 005
// casts a CameraSourceConfig to it, so the real class (written by the 001/003 helper in
// qualelia/CaptureCAM/CGigECamSourceConfig.cs) derives from CameraSourceConfig. When it lands, delete this file.
namespace qualelia.CaptureCAM
{
    public class CGigECamSourceConfig : CameraSourceConfig
    {
    }
}
