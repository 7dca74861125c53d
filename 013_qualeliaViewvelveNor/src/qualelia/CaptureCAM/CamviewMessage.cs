// Kinds of report the camera view asks its host to show (qualelia.CaptureCAM; used by 005 and 013).
namespace qualelia.CaptureCAM
{
    public enum CamviewMessage
    {
        Message,
    }
}
