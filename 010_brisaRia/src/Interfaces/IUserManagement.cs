using System;

namespace brisaRia.Interfaces
{
    /// <summary>The host's users and their rights per camera.</summary>
    public interface IUserManagement
    {
        /// <summary>When false, no authentication is asked and every client may replay.</summary>
        bool IsEnabled { get; }
        event Action ActivationChanged;
        event Action<string> UserRightsChanged;
        bool TryGetUser(string username, string cameraId, out string password, out bool canLive, out uint replayRights);
    }
}
