// The viewer's plugin entry (qualelia.View.velveNor): a host creates it by its own name
// ("MANAGER"), hands itself over with SetHost and asks for views by type name ("CamView").
// Written from its callers in 005 and 013.
using System;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    public class CamViewPlugin
    {
        private const string BaseKey = "Software\\qualelia\\garreNix-CAM\\CamView\\";

        private readonly HostType hostType;
        private IViewHost host;

        /// <summary>
        /// The user's settings of the last created plugin (save folder, overlay font and colours...).
        /// </summary>
        public static Profiler Profiler { get; private set; } = new Profiler(BaseKey + "MANAGER");

        public CamViewPlugin(string hostName)
        {
            HostType type;
            hostType = Enum.TryParse(hostName, true, out type) ? type : HostType.Qpanel;
            Profiler = new Profiler(BaseKey + hostName);
            // The views' players need the player library set up, once a process, as the ActiveX host (004) sets it up for its own.
            if (qualelia.CaptureCAM.CCPlayer.ServerVersionCacheLock == null)
                qualelia.CaptureCAM.CCPlayer.Initialize(false, null, true, "");
        }

        public void SetHost(IViewHost host)
        {
            this.host = host;
        }

        public IView CreateView(string viewType)
        {
            if (viewType == "CamView")
                return new CamView(host, hostType);
            return null;
        }
    }
}
