/*
 * Runs the RTSP service: Start on a port returns a bool with ErrorMessage as text, cameras are
 * replaced through UpdateCameras, and sessions stop per camera.
 */
using System.Collections.Generic;
using qualelia.CaptureCAM;

namespace brisaRia.Interfaces
{
    public interface IRtspServer
    {
        string ErrorMessage { get; }
        uint LicensedSessionCount { get; }
        bool Start(int portNr, IValidationLogger validationLogger);
        void Stop();
        void UpdateCameras(IRtspReadyCamera[] cameras);
        void StopSessionsFor(string cameraName);
        List<ClientConnectionInfo> GetClientConnections();
    }
}
