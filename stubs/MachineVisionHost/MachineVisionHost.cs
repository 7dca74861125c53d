// Stands in for a machine vision host (the program that runs image-processing programs and sends their
// video outputs to the recording server): serves IMVisionWCFInfoService on
// net.tcp://127.0.0.1:<port>/MVisionInfo. Its programs are kept in memory, each with one video output
// module streaming on its own port; the host is Loaded while it has programs. No WS-Discovery announcement.
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using qualelia.Capture.MachineVision;
using qualelia.CaptureCAM;

namespace MachineVisionHost
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class MachineVisionHost : IMVisionWCFInfoService, IDisposable
    {
        private ServiceHost host;

        public int Port { get; private set; }
        public List<MVProgramInfo> Programs { get; private set; }

        public MachineVisionHost(int port)
        {
            Port = port;
            Programs = new List<MVProgramInfo>();
        }

        /// <summary>Loads a program with one video output of that size at 25 fps (GOP of one second).</summary>
        public MVProgramInfo LoadProgram(string name, int width, int height)
        {
            var program = new MVProgramInfo { Name = name, ProgramId = (uint)Programs.Count + 1 };
            program.VideoOutputModules.Add(new MVVideoOutModuleInfo
            {
                Name = name + " video",
                ModuleNr = 1,
                Width = width,
                Height = height,
                Framerate = 25,
                GOPSize = 25,
                VideoPort = Port + Programs.Count + 1,
            });
            Programs.Add(program);
            return program;
        }

        public void Start()
        {
            host = new ServiceHost(this, new Uri(string.Format(MVisionWCFParams.InfoURI, "127.0.0.1", Port)));
            // as the recording-server stand-in listens: Mono's listener and throttle otherwise leave a later client hanging
            host.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceThrottlingBehavior { MaxConcurrentSessions = 1000, MaxConcurrentCalls = 1000, MaxConcurrentInstances = 1000 });
            host.AddServiceEndpoint(typeof(IMVisionWCFInfoService), RecordingServer.OneWriterBindingElement.Wrap(CCServiceEndpoints.CreateBinding()), string.Empty);
            host.Open();
        }

        public MVInfo GetAllHalconProgramsInfo()
        {
            return new MVInfo
            {
                Hostname = Dns.GetHostName(),
                Version = typeof(MachineVisionHost).Assembly.GetName().Version,
                Status = Programs.Count > 0 ? MVGeneralStatus.Loaded : MVGeneralStatus.Unloaded,
                HalconPrograms = new List<MVProgramInfo>(Programs),
            };
        }

        public void Dispose()
        {
            if (host != null)
                host.Close();
        }
    }
}
