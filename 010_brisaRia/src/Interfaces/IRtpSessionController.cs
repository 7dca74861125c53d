/*
 * Routes RTSP requests to sessions, using the users, live licence slots and access logger given to
 * Initialize; clears sessions per camera or all, and lists client connections.
 */
using System.Collections.Generic;
using qualelia.CaptureCAM;

namespace brisaRia.Interfaces
{
    public interface IRtpSessionController
    {
        uint LicensedSessionCount { get; }
        void Initialize(IUserManagement userManagement, ILiveRegistrator liveRegistrator, IAccessLogger accessLogger);
        IRtspResponse HandleRequest(IRtspRequest request);
        void ClearSessionsFor(string cameraName);
        void ClearAllSessions();
        List<ClientConnectionInfo> GetClientConnections();
    }
}
