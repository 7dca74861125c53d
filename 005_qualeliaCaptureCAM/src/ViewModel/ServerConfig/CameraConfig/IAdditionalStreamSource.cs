/*
 * Contract for a camera configuration part that offers extra streams: whether they are allowed and
 * how many, their config controls and disposal, loading from and writing to a CameraConfig, a
 * default live port, and attaching or removing a change tracker.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    interface IAdditionalStreamSource
    {
        bool ReadOnly { get; }

        bool AllowAdditionalStreaming { get; }

        Control[] AdditionalStreamConfigControls { get;}

        int MaxAllowed { get; }

        void DisposeAdditionalStreamControls();

        void RefreshEnabledBindings();

        void InitDefaultLivePortNr(int port);

        void UpdateAdditionalStreamSettings(qualelia.CaptureCAM.CameraConfig camConfig);

        void InitConfig(qualelia.CaptureCAM.CameraConfig config);

        void AttachChangeTracker(PropertyChangedEventHandler tracker);

        void RemoveChangeTracker(PropertyChangedEventHandler tracker);
    }
}
