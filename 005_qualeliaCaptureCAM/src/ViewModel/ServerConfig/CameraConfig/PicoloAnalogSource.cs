/*
 * Copies a Picolo analog camera's connector, average bit rate, GOP size and video standard between
 * its PicoloDiligentSourceConfig and the view model's properties. Init loads them after the base
 * Init, and UpdateSettings writes them back before calling the base UpdateSettings.
 */
using qualelia.Utility;
using System.Windows.Forms;
using System.Reflection;
using qualelia.CaptureCAM.Util;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [Obfuscation]
    public class PicoloAnalogSource : BaseAnalogSource
    {
        public PicoloAnalogSource(CameraSourceConfig camSourceConfig) : base(camSourceConfig, typeof(PicoloDiligentSourceConfig))
        {
        }

        public override void Init(Control configControl, bool bIsNew)
        {
            base.Init(configControl, bIsNew);

            var picControl = configControl as Controls.ServerConfig.CameraSettings.PicoloAnalogControl;

            // With any other control type, only the base initialisation applies.
            if (picControl == null) return;

            // Throws InvalidCastException unless CamSourceConfig is a PicoloDiligentSourceConfig.
            var dilSettings = (PicoloDiligentSourceConfig)CamSourceConfig;

            Connector = dilSettings.Connector.CheckSpinValue(picControl.ConnectorControl);
            // The view model holds the rate in thousands: a stored 2000000 shows as 2000, and
            // UpdateSettings multiplies it back to 2000000.
            AvgBitRate = (dilSettings.AverageBitRate / 1000).CheckSpinValue(picControl.AvgRateControl);
            // The cast selects the GopSize declared on CameraSourceConfig rather than any
            // same-named member hidden in the derived type.
            GopSize = ((CameraSourceConfig)dilSettings).GopSize.CheckSpinValue(picControl.GopSizeControl);
            Standard = dilSettings.VideoStandard;
        }

        public override void UpdateSettings()
        {
            PicoloDiligentSourceConfig dilSettings = (PicoloDiligentSourceConfig)CamSourceConfig;
            dilSettings.Connector = Connector;
            // Reverses the division by 1000 in Init.
            dilSettings.AverageBitRate = AvgBitRate * 1000;
            ((CameraSourceConfig)dilSettings).GopSize = GopSize;
            dilSettings.VideoStandard = Standard;
            base.UpdateSettings();
        }


    }
}
