// Stands in for an ONVIF camera: the device management service (device information, date and time, network
// protocols, capabilities).
using System.ServiceModel;
using qualelia.OnvifLib.OnvifWSDL.DeviceManagement;

namespace OnvifCamera
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class DeviceService : Device
    {
        private readonly OnvifCamera camera;

        public DeviceService(OnvifCamera camera)
        {
            this.camera = camera;
        }

        /// <summary>Answered without authentication, as a device does (the client needs it for its token).</summary>
        public SystemDateTime GetSystemDateAndTime()
        {
            // Clock type, time zone and daylight saving are fixed here, where a device reports its
            // own configured settings.
            System.DateTime now = System.DateTime.UtcNow;
            return new SystemDateTime
            {
                DateTimeType = SetDateTimeType.Manual,
                DaylightSavings = false,
                TimeZone = new TimeZone { TZ = "UTC0" },
                UTCDateTime = new DateTime1
                {
                    Time = new Time { Hour = now.Hour, Minute = now.Minute, Second = now.Second },
                    Date = new Date { Year = now.Year, Month = now.Month, Day = now.Day }
                }
            };
        }

        public string GetDeviceInformation(out string Model, out string FirmwareVersion, out string SerialNumber, out string HardwareId)
        {
            // Every value returned here is fixed, where a device reports its own manufacturer,
            // model, firmware, serial number and hardware id.
            camera.Authorize();
            Model = "Stand-in ONVIF camera";
            FirmwareVersion = "1.0";
            SerialNumber = "SN0001";
            HardwareId = "HW1";
            return "qualelia test";
        }

        public GetNetworkProtocolsResponse GetNetworkProtocols(GetNetworkProtocolsRequest request)
        {
            camera.Authorize();
            return new GetNetworkProtocolsResponse
            {
                NetworkProtocols = new[]
                {
                    new NetworkProtocol { Name = NetworkProtocolType.HTTP, Enabled = true, Port = new[] { camera.HttpPort } },
                    new NetworkProtocol { Name = NetworkProtocolType.RTSP, Enabled = true, Port = new[] { camera.RtspPort } }
                }
            };
        }

        public GetCapabilitiesResponse GetCapabilities(GetCapabilitiesRequest request)
        {
            camera.Authorize();
            // request.Category is ignored and only the imaging, media and PTZ sections are filled,
            // where a device answers with the category asked for.
            return new GetCapabilitiesResponse
            {
                Capabilities = new Capabilities
                {
                    Imaging = new ImagingCapabilities { XAddr = camera.ImagingXAddr },
                    Media = new MediaCapabilities { XAddr = camera.MediaXAddr },
                    PTZ = new PTZCapabilities { XAddr = camera.PTZXAddr }
                }
            };
        }
    }
}
