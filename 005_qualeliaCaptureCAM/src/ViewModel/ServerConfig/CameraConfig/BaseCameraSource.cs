/*
 * Base view model for one camera source's settings. It wraps a CameraSourceConfig and exposes
 * bindable bit rate, GOP size, frame rate and PTZ flags that raise change notifications. Init and
 * UpdateSettings copy the PTZ flags between the config and the view model. The constructor makes
 * CamSourceConfig an instance of the requested config type, creating a new one when the given one
 * is missing or of another type. The owning CameraConfigViewModel is set later through CamConfigVm
 * and is used for the server-wide frame-rate total, the edit-mode read-only state, the camera name
 * and the cached PTZ preset helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [Obfuscation(Exclude=true)]
    public abstract class BaseCameraSource : BaseBindingObject
    {
        /// <summary>
        /// Assigning a non-null view model stores it and then calls the CamConfigVmUpdated hook;
        /// assigning null only clears the field.
        /// </summary>
        public CameraConfigViewModel CamConfigVm
        {
            get { return _camConfigVm; }
            set 
            { 
                _camConfigVm = value;
                if (value != null)
                    CamConfigVmUpdated();
            }
        }
        private CameraConfigViewModel _camConfigVm;

        public CameraSourceConfig CamSourceConfig { get; private set; }

        /// <summary>
        /// Lets outside code raise a change notification for any property name, for example when a
        /// value changed without going through its setter.
        /// </summary>
        public void RefreshBinding(string propname)
        {
            RaisePropertyChanged(propname);
        }

        #region specific camera properties
        /// <summary>
        /// These names are passed to RaisePropertyChanged and must match the property names
        /// exactly, since bindings look properties up by name.
        /// </summary>
        public const string AvgBitRatePropName = "AvgBitRate";
        public const string GopSizePropName = "GopSize";
        public const string SupportPTZPropName = "SupportPTZ";
        public const string EnablePTZPropName = "EnablePTZ";
        public const string EnablePTZinPDAPropName = "EnablePTZinPDA";
        public const string FrameRatePropName = "FrameRate";
        public const string FrameDurationInMsecsPropName = "FrameDurationInMsecs";
        public const string FrameDurationsInTicksPropName = "FrameDurationsInTicks";
        
        int _avgBitRate;
        public int AvgBitRate
        {
            get { return _avgBitRate; }
            set
            {
                if (_avgBitRate != value)
                {
                    _avgBitRate = value;
                    RaisePropertyChanged(AvgBitRatePropName);
                }
            }
        }

        int _gopSize;
        public int GopSize
        {
            get { return _gopSize; }
            set
            {
                if (_gopSize != value)
                {
                    _gopSize = value;
                    RaisePropertyChanged(GopSizePropName);
                }
            }
        }

        private bool _supportPTZ;
        [TypeConverter(typeof(PTZEnabledToFeedbackConverter))]
        public bool SupportPTZ
        {
            get { return _supportPTZ; }
            set
            {
                if (_supportPTZ != value)
                {
                    _supportPTZ = value;
                    RaisePropertyChanged(SupportPTZPropName);
                    // Turning PTZ support off also clears both enable flags through their own
                    // setters, so each raises its own notification. Turning it back on leaves them
                    // false.
                    if (!value)
                    {
                        EnablePTZ = false;
                        EnablePTZinPDA = false;
                    }
                }
            }
        }

        private bool _enablePTZ;

        public bool EnablePTZ
        {
            get { return _enablePTZ; }
            set
            {
                if (_enablePTZ != value)
                {
                    _enablePTZ = value;
                    RaisePropertyChanged(EnablePTZPropName);
                }
            }
        }

        private bool _enablePTZinPDA;

        public bool EnablePTZinPDA
        {
            get { return _enablePTZinPDA; }
            set
            {
                if (_enablePTZinPDA != value)
                {
                    _enablePTZinPDA = value;
                    RaisePropertyChanged(EnablePTZinPDAPropName);
                }
            }
        }

        int _frameRate;
        public int FrameRate
        {
            get { return _frameRate; }
            set
            {
                if (_frameRate != value)
                {
                    _frameRate = value;
                    // FrameDurationInMsecs and FrameDurationsInTicks are computed from FrameRate,
                    // so their notifications are raised together with it.
                    RaisePropertyChanged(FrameRatePropName);
                    RaisePropertyChanged(FrameDurationInMsecsPropName);
                    RaisePropertyChanged(FrameDurationsInTicksPropName);
                    // Assumes CamConfigVm and its ServerConfigVm are set whenever the frame rate
                    // actually changes, because the total is recalculated through them.
                    CamConfigVm.ServerConfigVm.CalculateTotalFrameRate();
                }

            }
        }

        public double FrameDurationInMsecs
        {
            get
            {
                // A rate of zero or less gives 0 instead of a division by zero or a negative
                // duration. For example, 25 fps gives 1000 / 25 = 40 ms.
                if (FrameRate <= 0)
                    return 0;
                else
                    return 1000.0 / FrameRate;
            }
        }

        /// <summary>
        /// Uses 10,000,000 ticks per second, the 100-nanosecond TimeSpan tick, so 25 fps gives
        /// 400,000 ticks. The setter inverts this with integer division: 333,333 ticks gives 30
        /// fps, and any value above 10,000,000 gives 0.
        /// </summary>
        public long FrameDurationsInTicks
        {
            get
            {
                if (FrameRate <= 0)
                    return 0;
                else
                    return 10000000 / FrameRate;
            }
            set
            {
                if (value <= 0)
                    FrameRate = 0;
                else
                    FrameRate = (int)(10000000 / value);
            }
        }


        /// <summary>
        /// Read-only flag of the wrapped config itself. CamSourceConfig is set by the constructor,
        /// either to the given object or to a newly created one.
        /// </summary>
        public bool ConfigReadOnly
        {
            get { return CamSourceConfig.ReadOnly; }
        }

        [TypeConverter(typeof(BoolInverter))]
        public bool ReadOnly
        {
            // True when the config is read-only, or when a server view model is reachable and not
            // in edit mode. With no CamConfigVm or ServerConfigVm, only the config's own flag
            // counts.
            get { return ConfigReadOnly || (CamConfigVm != null && CamConfigVm.ServerConfigVm != null && !CamConfigVm.ServerConfigVm.IsEditMode); }
        }

        #endregion specific camera properties

        protected CameraSourceConfig Docheck()
        {
            return null;
        }

        /// <summary>
        /// Copies the PTZ settings from the config into the view model; the config stores
        /// DisablePTZ as the inverse of EnablePTZ. configControl and bIsNew are not used at this
        /// level.
        /// </summary>
        public virtual void Init(Control configControl, bool bIsNew)
        {
            var config = CamSourceConfig;
            if (config != null)
            {
                EnablePTZ = !config.DisablePTZ;
                EnablePTZinPDA = config.EnablePDAControlPTZ;
            }
        }

        /// <summary>
        /// Reverse of Init: writes the PTZ flags back into the config, inverting EnablePTZ into
        /// DisablePTZ.
        /// </summary>
        public virtual void UpdateSettings()
        {
            var config = CamSourceConfig;
            if (config != null)
            {
                config.DisablePTZ = !EnablePTZ;
                config.EnablePDAControlPTZ = EnablePTZinPDA;
            }
        }

        /// <summary>
        /// Hook for derived classes, called from the CamConfigVm setter each time a non-null view
        /// model is assigned.
        /// </summary>
        public virtual void CamConfigVmUpdated()
        {
        }

        public virtual bool SettingsContentChanged()
        {
            return false;
        }

        /// <summary>
        /// The desired type must be CameraSourceConfig or derive from it, otherwise an exception is
        /// thrown, with an empty type name when tpDesired is null. A config that is null or not
        /// assignable to that type is replaced by a new instance created through its parameterless
        /// constructor.
        /// </summary>
        protected BaseCameraSource(CameraSourceConfig camSourceConfig, Type tpDesired)
        {
            if (tpDesired == null || !typeof(CameraSourceConfig).IsAssignableFrom(tpDesired))
                throw new Exception(string.Format("BaseCameraSource : Unsupported type : {0}", tpDesired != null ? tpDesired.Name : string.Empty));
            if (camSourceConfig == null || !tpDesired.IsAssignableFrom(camSourceConfig.GetType()))
                CamSourceConfig = (CameraSourceConfig)Activator.CreateInstance(tpDesired);
            else
                CamSourceConfig = camSourceConfig;
        }

        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                return base.PropertyNamesToDiscard;
            }
        }

        #region ptz

        PtzPresetConfig _ptzConfig;
        /// <summary>
        /// Creates the PTZ preset helper once and caches it; later calls return the cached helper
        /// even if CamConfigVm has changed since. Returns false with a null result only when
        /// nothing is cached and no CamConfigVm is set.
        /// </summary>
        public bool TryCreatePtzConfig(out PtzPresetConfig ptzConfig)
        {
            ptzConfig = _ptzConfig;
            if (ptzConfig != null)
                return true;
            if (CamConfigVm == null)
            {
                ptzConfig = null;
                return false;
            }
            _ptzConfig = new PtzPresetConfig(CamConfigVm);
            ptzConfig = _ptzConfig;
            return true;
        }

        /// <summary>
        /// Disposes and forgets the cached helper, so the next TryCreatePtzConfig builds a new one
        /// from the current CamConfigVm.
        /// </summary>
        public void DisposePtzConfig()
        {
            if (_ptzConfig != null)
            {
                _ptzConfig.Dispose();
                _ptzConfig = null;
            }
        }

        /// <summary>
        /// If the helper cannot be built, a plain Exception is thrown. A failed move throws
        /// PTZException carrying the error text returned by GotoHome.
        /// </summary>
        public void GotoHomePosition()
        {
            PtzPresetConfig ptzConfig;
            if (!TryCreatePtzConfig(out ptzConfig))
                throw new Exception("Unable to create PtzPresetConfig");

            string errorMsg = string.Empty;
            if (!ptzConfig.GotoHome(out errorMsg))
                throw new ServerConfigViewmodel.PTZException(errorMsg);
        }

        /// <summary>
        /// Same pattern as GotoHomePosition, but stores the current position as the home position.
        /// </summary>
        public void SaveCurrToHomePosition()
        {
            PtzPresetConfig ptzConfig;
            if (!TryCreatePtzConfig(out ptzConfig))
                throw new Exception("Unable to create PtzPresetConfig");

            string errorMsg = string.Empty;
            if (!ptzConfig.SaveCurrToHome(out errorMsg))
                throw new ServerConfigViewmodel.PTZException(errorMsg);
        }

        #endregion ptz

        /// <summary>
        /// Fails with a null name only when no CamConfigVm has been assigned yet.
        /// </summary>
        public bool TryGetName(out string name)
        {
            if (CamConfigVm == null)
            {
                name = null;
                return false;
            }
            name = CamConfigVm.CameraName;
            return true;
        }

        /// <summary>
        /// Binds each editor's ReadOnly to this object's ReadOnly in one direction;
        /// DataSourceUpdateMode.Never keeps the editor from writing the value back. A null array or
        /// null entries are skipped.
        /// </summary>
        public void BindEditMode(params BaseEdit[] editors)
        {
            if (editors == null)
                return;
            foreach (BaseEdit editor in editors)
            {
                if (editor != null)
                    editor.DataBindings.Add(@"ReadOnly", this, @"ReadOnly", false, DataSourceUpdateMode.Never);
            }
        }
    }
}
