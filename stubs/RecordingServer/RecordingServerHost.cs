// Stands in for the recording server: the WCF services (net.tcp, port 14809) that the Manager, the
// viewer and the player call. It keeps its state in memory, reports no licence, refuses live
// sessions, and records the commands it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.ServiceReference;
using qualelia.CaptureCAM.Streaming;

namespace RecordingServer
{
    /// <summary>A command as the server received it.</summary>
    public class ReceivedCommand
    {
        public int CommandId;
        public string CameraId;
        public string UserName;
        public string Argument;
        public long Begin;
        public long End;
    }

    /// <summary>The server's state: run state, configuration, users, session, received commands, PTZ of the cameras and the SNMP agent.</summary>
    public class RecordingServerState
    {
        public const int ServerVersion = 0x04000000; // 4.0.0

        public readonly object Lock = new object();
        public ServerRunState RunState = ServerRunState.ServerRunning;
        public VideoServerConfiguration Configuration = VideoServerConfiguration.CreateDefaultConfiguration(true);
        /// <summary>The users, groups and rights of the user management; at first only admin with an empty password (management off).</summary>
        public CCSecurityManager Security = CCSecurityManager.LoadFromXml("<Users />");
        public readonly UserPasswords Users;
        public readonly List<ReceivedCommand> Commands = new List<ReceivedCommand>();
        public readonly Dictionary<string, CameraPtzState> Ptz = new Dictionary<string, CameraPtzState>();
        public Guid ConfigSessionId = Guid.Empty;
        /// <summary>The client holding the configuration session, as it names itself (MACHINE\user), its address and port, and since when.</summary>
        public string ConfigSessionUser;
        public string ConfigSessionAddress;
        public DateTime ConfigSessionStart;
        public string ConfigSessionOwner;
        public ICCConfigSessionCallback ConfigSessionCallback;
        public RecordingStreams Streams;
        public SnmpAgent Snmp;

        public RecordingServerState()
        {
            Users = new UserPasswords(this);
            Security.Add(new CCUser("admin", string.Empty, true));
            // Storage is browsed on this machine: new cameras' folders go under one of its folders.
            Configuration.GlobalCameraSettings.DefaultRootPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "VideoStorage")).FullName;
        }

        /// <summary>User management is on once admin has a password.</summary>
        public bool IsUserManagementOn
        {
            get
            {
                CCUser admin = FindUser("admin");
                return admin != null && !string.IsNullOrEmpty(admin.Password);
            }
        }

        /// <summary>The user (not group) of that name, a domain user as domain\name.</summary>
        public CCUser FindUser(string userName)
        {
            lock (Lock)
                return Security.LocalUsers.Concat(Security.DomainUsers)
                    .FirstOrDefault(u => string.Equals(u.ToString(), userName, StringComparison.OrdinalIgnoreCase));
        }

        public bool CheckLogin(string userName, string password)
        {
            CCUser user = userName == null ? null : FindUser(userName);
            return user != null && user.SecurityScope != Scope.Domain && user.Password == (password ?? string.Empty);
        }

        /// <summary>A known user holding the right for the camera; with user management off any login will do.</summary>
        public bool HasRight(string userName, string password, string cameraId, uint right)
        {
            return CheckLogin(userName, password) && (!IsUserManagementOn || FindUser(userName).IsAllowed(cameraId, right));
        }

        /// <summary>Cameras can't record without a licence; a camera whose source settings don't disable PTZ reports PTZ (bit 0).</summary>
        public CameraStatus GetCameraStatus(CameraConfig camera)
        {
            return new CameraStatus
            {
                Id = camera.Id,
                Name = camera.Name,
                State = camera.Enabled ? CameraState.LicenseNotAvailable : CameraState.Disabled,
                Capabilities = camera.Source != null && !camera.Source.DisablePTZ ? 1 : 0,
                Format = Streams != null && Streams.Recordings.ContainsKey(camera.Id) ? Streams.Format : new VideoFormat(), // the recorded stream's, else nothing captured
                AltLiveStreams = new AltLiveStreamStatus[0],
            };
        }
    }

    /// <summary>The passwords of the users by name (a new name adds a local user).</summary>
    public class UserPasswords
    {
        private readonly RecordingServerState state;

        public UserPasswords(RecordingServerState state)
        {
            this.state = state;
        }

        public string this[string userName]
        {
            get
            {
                CCUser user = state.FindUser(userName);
                if (user == null)
                    throw new KeyNotFoundException(userName);
                return user.Password;
            }
            set
            {
                lock (state.Lock)
                {
                    CCUser user = state.FindUser(userName);
                    if (user == null)
                        state.Security.Add(new CCUser(userName, value, false));
                    else
                        user.Password = value ?? string.Empty;
                }
            }
        }

        public bool ContainsKey(string userName)
        {
            return state.FindUser(userName) != null;
        }
    }

    /// <summary>Hosts every service on net.tcp://{address}:14809.</summary>
    public class RecordingServerHost : IDisposable
    {
        private readonly ServiceHost host;
        private readonly System.ServiceModel.NetTcpBinding binding = CCServiceEndpoints.CreateBinding();
        private readonly System.ServiceModel.Channels.Binding listenBinding;

        public RecordingServerState State { get; private set; }

        public RecordingServerHost(string address)
        {
            State = new RecordingServerState();
            State.Streams = new RecordingStreams(State, address);
            State.Snmp = new SnmpAgent(address);
            // One host for all services: under Mono each host opens its own listener on the port.
            host = new ServiceHost(new RecordingService(State));
            // A recording server serves many clients at once: Mono's default throttle accepts no more than 10 sessions an endpoint.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1000, MaxConcurrentCalls = 1000, MaxConcurrentInstances = 1000 });
            binding.HostNameComparisonMode = HostNameComparisonMode.Exact;
            listenBinding = OneWriterBindingElement.Wrap(binding);
            var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug != null)
                debug.IncludeExceptionDetailInFaults = true;
            Add<ICCCommand>(address, CCServiceEndpoints.Command);
            Add<ICCDiagnostics>(address, CCServiceEndpoints.Diagnostics);
            Add<ICCDiagnoseProvider>(address, CCServiceEndpoints.DiagnoseProvider);
            Add<ICCServerBrowse>(address, CCServiceEndpoints.ServerBrowse);
            Add<ICCFileRetrieve>(address, CCServiceEndpoints.FileRetrieve);
            Add<ICCStreaming2>(address, CCServiceEndpoints.Streaming);
            Add<ICCManagement>(address, CCServiceEndpoints.Management);
            Add<ICCConfigSession>(address, CCServiceEndpoints.ConfigSession);
            Add<ICCUserManagement>(address, CCServiceEndpoints.UserManagement);
            Add<ICCPTZ>(address, CCServiceEndpoints.PTZ);
        }

        private void Add<TContract>(string address, string name)
        {
            // All endpoints listen on one address (Mono opens a listener per listen address); the
            // messages find their service by the address they are sent to.
            host.AddServiceEndpoint(typeof(TContract), listenBinding, CCServiceEndpoints.GetUri(address, name),
                new Uri(string.Format("net.tcp://{0}:{1}/", address, CCServiceEndpoints.PortNr)));
        }

        public void Open()
        {
            WaitForPort(CCServiceEndpoints.PortNr);
            host.Open();
            State.Streams.Open();
        }

        /// <summary>
        /// Mono's listeners don't reuse an address: connections of a host closed just before stay in
        /// TIME_WAIT on the port for up to a minute, so wait until it can be bound.
        /// </summary>
        static void WaitForPort(int port)
        {
            for (int i = 0; ; i++)
            {
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
                try
                {
                    probe.Start();
                    probe.Stop();
                    return;
                }
                catch (System.Net.Sockets.SocketException) when (i < 90)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        public void Dispose()
        {
            State.Streams.Dispose();
            State.Snmp.Dispose();
            try
            {
                host.Close(TimeSpan.FromSeconds(2));
            }
            catch (Exception)
            {
                host.Abort();
            }
        }

        public static int Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            using (var server = new RecordingServerHost(address))
            {
                server.Open();
                Console.WriteLine("Recording server stand-in on net.tcp://{0}:{1}/ (no licence). Enter ends it.", address, CCServiceEndpoints.PortNr);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
