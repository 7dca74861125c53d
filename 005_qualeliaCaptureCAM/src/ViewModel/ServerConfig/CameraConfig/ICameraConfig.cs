/*
 * Camera configuration contract: lists source categories, moves to the previous, next or first
 * category through a callback, refreshes after apply and tracks whether it is shown.
 */
using System;
using System.ComponentModel;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public interface ICameraConfig : IDisposable, INotifyPropertyChanged
    {
        CameraSourceCategory[] Categories { get; }

        // not multithread friendly, ugly but effective
        bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback);
        bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback);
        void ShowFirstCategory();

        void RefreshAfterApply();

        void ShownStateChanged(bool isShown);
    }
}
