using System;
using System.ServiceModel;

namespace qualelia.CaptureCAM.HMI
{
    /// <summary>The service of an HMI desktop agent: its desktop and cameras, and a screenshot of the desktop (an image file).</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM.HMI")]
    public interface IHMIService
    {
        [OperationContract]
        DesktopInfo GetDesktopInfo();

        [OperationContract]
        byte[] GetScreenshot();
    }

    /// <summary>Client of an HMI desktop agent at net.tcp://{host}:{port}/HMIService.</summary>
    public class CCHMIClient : ClientBase<IHMIService>, IHMIService, IDisposable
    {
        public const string ServiceName = "HMIService";

        public CCHMIClient(string host, int port)
            : base(CCServiceEndpoints.CreateBinding(), new EndpointAddress(GetUri(host, port)))
        {
        }

        public static Uri GetUri(string host, int port)
        {
            return new Uri(string.Format("net.tcp://{0}:{1}/{2}", host, port, ServiceName));
        }

        public DesktopInfo GetDesktopInfo()
        {
            return Channel.GetDesktopInfo();
        }

        public byte[] GetScreenshot()
        {
            return Channel.GetScreenshot();
        }

        public void Dispose()
        {
            this.SafeClose();
        }
    }
}
