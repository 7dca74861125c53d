/*
 * Models one optional extra live stream of a camera for the server configuration UI, with change
 * notifications for data binding. The stream state covers whether it is active, whether its live
 * port is fixed, and which port it uses. A source is built from a CameraConfigViewModel, a serial
 * number and an optional AlternativeLiveSourceConfig. InitPortConfig then loads the active state
 * and port from that config, and InitLivePort derives a default port from the main live port.
 * EnablePortNr is computed from IsActive and WithFixedLivePortNr, so both setters also announce
 * it. AxisAdditionalSource adds resolution and frame rate, filled from an AxisSourceConfig by
 * InitConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.AccessControl;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Util;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Properties;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public abstract class AdditionalSource : BaseBindingObject
    {
        public const string IsActivePropName = "IsActive";
        public const string WithFixedLivePortNrPropName = "WithFixedLivePortNr";
        public const string LivePortNrPropName = "LivePortNr";
        public const string EnablePortNrPropName = "EnablePortNr";

        /// <summary>
        /// Starts true and is reported through SuppressPropertyChangedHandling. InitLivePort,
        /// InitPortConfig and RefreshEnabledBindings each set it true around their own property
        /// changes and leave it false when they return.
        /// </summary>
        private bool _suppressPropertyChangedHandling = true;
        public override bool SuppressPropertyChangedHandling => _suppressPropertyChangedHandling;

        private int _mainLivePortNr;
        private AlternativeLiveSourceConfig _config;
        protected CameraSourceConfig CamSourceConfig => _config?.CamSource;

        private bool _isActive;
        private bool _withFixedLivePortNr;
        private int _livePortNr;

        public CameraConfigViewModel CameraVm { get; private set; }
        public int SerialNr { get; private set; }
        public bool PortIsInitialized { get; private set; }

        /// <summary>
        /// config may be null, meaning the source has no stored settings; InitPortConfig then makes
        /// the source inactive.
        /// </summary>
        public AdditionalSource(CameraConfigViewModel camVm, int serialNr, AlternativeLiveSourceConfig config)
        {
            CameraVm = camVm;
            SerialNr = serialNr;

            _config = config;
            PortIsInitialized = false;
        }

        /// <summary>
        /// False when there is no config; otherwise true if either the alternative source config or
        /// its camera source is read-only.
        /// </summary>
        public bool ConfigReadOnly => _config != null  && (_config.ReadOnly || (_config.CamSource != null && _config.CamSource.ReadOnly));

        [TypeConverter(typeof(BoolInverter))]
        public bool ReadOnly => ConfigReadOnly || !CameraVm.ServerConfigVm.IsEditMode;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    // EnablePortNr depends on IsActive, so it is announced as well.
                    // IsActiveChanged runs after both notifications, so a subclass sees the new
                    // value.
                    RaisePropertyChanged(IsActivePropName);
                    RaisePropertyChanged(EnablePortNrPropName);
                    IsActiveChanged();
                }
            }
        }
        protected virtual void IsActiveChanged()
        {
            
        }

        public bool WithFixedLivePortNr
        {
            get { return _withFixedLivePortNr; }
            set
            {
                if (_withFixedLivePortNr != value)
                {
                    _withFixedLivePortNr = value;
                    RaisePropertyChanged(WithFixedLivePortNrPropName);
                    RaisePropertyChanged(EnablePortNrPropName);
                }
            }
        }

        public int LivePortNr
        {
            get { return _livePortNr; }
            set
            {
                if (_livePortNr != value)
                {
                    _livePortNr = value;
                    RaisePropertyChanged(LivePortNrPropName);
                }
            }
        }

        /// <summary>
        /// Has no field or setter: for example, an active source without a fixed port gives false.
        /// </summary>
        public bool EnablePortNr
        {
            get { return IsActive && WithFixedLivePortNr; }
        }

        /// <summary>
        /// Re-raises the IsActive and EnablePortNr notifications under suppression, so bound
        /// controls re-read their enabled state while no value changes.
        /// </summary>
        public void RefreshEnabledBindings()
        {
            _suppressPropertyChangedHandling = true;
            RaisePropertyChanged(IsActivePropName);
            RaisePropertyChanged(EnablePortNrPropName);
            _suppressPropertyChangedHandling = false;
        }

        /// <summary>
        /// The default port is port + 1000 × SerialNr, lowered in steps of 300 until it is below
        /// 65535. Example: port 8000 and serial 2 give 10000. Port 60000 and serial 6 give 66000,
        /// then 65700, then 65400.
        /// </summary>
        public void InitLivePort(int port)
        {
            _suppressPropertyChangedHandling = true;
            _mainLivePortNr = port;
            int newLivePortNr = port + 1000*SerialNr;
            while (newLivePortNr >= 65535)
                newLivePortNr -= 300;
            LivePortNr = newLivePortNr;
            _suppressPropertyChangedHandling = false;
        }

        public void InitPortConfig(SpinEdit sePortNr)
        {
            _suppressPropertyChangedHandling = true;
            if (_config != null)
            {
                PortIsInitialized = true;
                IsActive = true;
                // The sign of PortNr encodes the fixed flag: a positive value is a fixed port, and
                // zero or negative means not fixed, with the magnitude as the port. Example: 8500
                // gives fixed 8500, -8500 gives not fixed with 8500, and 0 gives not fixed with 0.
                // The value passes through CheckSpinValue with the given editor in both cases.
                var portNr = _config.PortNr;
                if (portNr > 0)
                {
                    WithFixedLivePortNr = true;
                    LivePortNr = portNr.CheckSpinValue(sePortNr);
                }
                else
                {
                    WithFixedLivePortNr = false;
                    LivePortNr = (portNr*-1).CheckSpinValue(sePortNr);
                }
            }
            else
            {
                // Without a config the port fields are left untouched and PortIsInitialized stays
                // false.
                IsActive = false;
            }
            _suppressPropertyChangedHandling = false;
        }

        /// <summary>
        /// EnablePortNr is derived, so it is appended to the base list. A new list is created when
        /// the base returns null.
        /// </summary>
        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                var list = base.PropertyNamesToDiscard;
                if (list == null)
                    list = new List<string>() ;
                list.Add(EnablePortNrPropName);
                return list;
            }
        }
    }

    public class AxisAdditionalSource : AdditionalSource
    {
        public const string ResolutionPropName = "Resolution";
        public const string ResolutionListPropName = "ResolutionList";
        public const string FrameRatePropName = "FrameRate";

        private string _resolution;
        private List<string> _resolutionList;
        private int _frameRate;

        public string Resolution
        {
            get { return _resolution; }
            set
            {
                if (_resolution != value)
                {
                    _resolution = value;
                    RaisePropertyChanged(ResolutionPropName);
                }
            }
        }

        public List<string> ResolutionList
        {
            get { return _resolutionList; }
            set
            {
                if (_resolutionList != value)
                {
                    _resolutionList = value;
                    RaisePropertyChanged(ResolutionListPropName);
                }
            }
        }

        public int FrameRate
        {
            get { return _frameRate; }
            set
            {
                if (_frameRate != value)
                {
                    _frameRate = value;
                    RaisePropertyChanged(FrameRatePropName);
                }
            }
        }

        /// <summary>
        /// FrameRate keeps defaultFrameRate unless InitConfig finds an AxisSourceConfig; Resolution
        /// stays null until then.
        /// </summary>
        public AxisAdditionalSource(CameraConfigViewModel camVm, int defaultFrameRate, int serialNr,
            AlternativeLiveSourceConfig config) : base(camVm, serialNr, config)
        {
            FrameRate = defaultFrameRate;
        }

        /// <summary>
        /// Does nothing when the camera source is missing or is not an AxisSourceConfig. Otherwise
        /// it copies the resolution, and the frame rate after passing it through CheckSpinValue
        /// with the editor.
        /// </summary>
        public void InitConfig(SpinEdit seFrameRate)
        {
            var axisCamSourceConfig = CamSourceConfig as AxisSourceConfig;
            if (axisCamSourceConfig != null)
            {
                Resolution = axisCamSourceConfig.Resolution;
                FrameRate = axisCamSourceConfig.FramesPerSec.CheckSpinValue(seFrameRate);
            }
        }

        /// <summary>
        /// Splits Resolution at the first lowercase "x", so "1280x720" gives 1280 and 720. Null or
        /// empty text, no "x", or an "x" at the start gives 0 × 0. Text ending in "x" gives height
        /// 0, and a part that does not parse as an int yields 0.
        /// </summary>
        public void GetResolution(out int width, out int height)
        {
            if (string.IsNullOrEmpty(_resolution))
            {
                width = 0;
                height = 0;
                return;
            }

            int idx = _resolution.IndexOf("x");
            if (idx > 0)
            {
                int.TryParse(_resolution.Substring(0, idx), out width);
                if (_resolution.Length > idx + 1)
                {
                    int.TryParse(_resolution.Substring(idx + 1), out height);
                }
                else
                {
                    height = 0;
                }
            }
            else
            {
                width = 0;
                height = 0;
            }
        }

        /// <summary>
        /// Appends ResolutionList on top of the base list, so both it and EnablePortNr are
        /// discarded.
        /// </summary>
        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                var list = base.PropertyNamesToDiscard;
                if (list == null)
                    list = new List<string>();
                list.Add(ResolutionListPropName);
                return list;
            }
        }
    }
}
