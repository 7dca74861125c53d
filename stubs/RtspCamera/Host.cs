// Stand-in for the recording server's user management, licence registrator and loggers, as
// brisaRia's host hands them to the RTSP server.
using System;
using System.Collections.Generic;
using brisaRia.Interfaces;
using qualelia.Logging;

namespace RtspCamera
{
    /// <summary>A user store with one user and the same rights on every camera.</summary>
    public class UserStore : IUserManagement
    {
        readonly string _username;
        readonly string _password;
        readonly bool _canLive;
        readonly uint _replayRights;

        public UserStore(string username, string password, bool canLive, uint replayRights)
        {
            _username = username;
            _password = password;
            _canLive = canLive;
            _replayRights = replayRights;
        }

        public bool IsEnabled => true;

        public event Action ActivationChanged;
        public event Action<string> UserRightsChanged;

        public bool TryGetUser(string username, string cameraId, out string password, out bool canLive, out uint replayRights)
        {
            password = null;
            canLive = false;
            replayRights = 0;
            if (!string.Equals(username, _username, StringComparison.OrdinalIgnoreCase))
                return false;
            password = _password;
            canLive = _canLive;
            replayRights = _replayRights;
            return true;
        }
    }

    /// <summary>The licence of live sessions: there is none, so every live session is refused.</summary>
    public class LiveRegistrator : ILiveRegistrator
    {
        public bool RegisterLiveSession()
        {
            return false;
        }

        public void UnregisterLiveSession()
        {
        }
    }

    /// <summary>Writes access and validation messages to the console.</summary>
    public class ConsoleLogger : IAccessLogger, IValidationLogger
    {
        public void Log(Level level, string source, List<Tuple<string, string>> attributes)
        {
            var parts = new List<string>();
            foreach (var a in attributes)
                parts.Add(a.Item1 + "=" + a.Item2);
            Console.WriteLine("[{0}] {1}: {2}", level, source, string.Join(", ", parts));
        }

        public void Log(Level level, string message)
        {
            Console.WriteLine("[{0}] {1}", level, message);
        }
    }
}
