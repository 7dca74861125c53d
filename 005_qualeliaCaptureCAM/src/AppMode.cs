/*
 * Names the application's top-level modes, with None = -1 meaning no mode selected.
 */
namespace qualelia.CaptureCAM
{
    public enum AppMode
    { 
        None = -1, 
        LiveView = 0,
        ServerConfiguration = 1,
    }
}
