/*
 * Read-only and validity flags for encoder and GigE settings controls; the GigE variant also
 * reports property changes.
 */
using System.ComponentModel;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE
{
    public interface IEncSettingsControl
    {
        bool ReadOnly { get; }
    }

    public interface IGigESettingsControl : INotifyPropertyChanged
    {
        bool ReadOnly { get; }
        bool IsValid { get; }
    }
}
