/*
 * Choice of client connection figure to list: none, total connections or total throughput.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections
{

    public enum ClientInfoListFormats
    {
        None = 0,
        TotalConnections,
        TotalThroughPut
    }
}
