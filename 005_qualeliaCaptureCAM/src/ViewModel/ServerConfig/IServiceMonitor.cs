/*
 * Callbacks for service status changes (new state, old state, access denied), monitor start and
 * logged-in user changes.
 */
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public interface IServiceMonitor
    {
        void OnUpdateServiceState(CCServiceStatus newStatus, CCServiceStatus oldStatus, bool accessDenied);
        void OnStartServiceMonitor();
        void OnLoggedInUserChanged(string user);
    }
}
