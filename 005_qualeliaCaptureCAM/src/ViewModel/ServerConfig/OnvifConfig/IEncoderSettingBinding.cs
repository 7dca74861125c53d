/*
 * Binds an encoder setting, identified by a Guid, to a write-only view control that has help text.
 */
using System;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    public interface IEncoderSettingBinding
    {
        Guid Id { get; }
        Control View { set; }
        string HelpText { get; }
    }
}
