/*
 * Holds one camera's storage settings as bindable values: path, volume, protected share, file
 * size, retention days and their units. Init copies them out of a camera storage configuration,
 * and UpdateSettings writes them back. Setting the path starts an asynchronous query of free space
 * and video directory size through the server browser. The result lands in CounterData and drives
 * the stacked storage bars. Changes to volume, protected share or file size refresh those
 * counters, and changes of unit convert the current amount between GB, TB and percent using the
 * same counters. A browse-state integer changed through Interlocked stops a new browse from
 * starting while one is still loading.
 */
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Controls.Converters;
using static qualelia.CaptureCAM.Controls.General.StackedBarsControl;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage;
using qualelia.CaptureCAM.ServiceReference;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    /// <summary>
    /// View model for one camera's storage page; each setter stores its value only when it differs
    /// and announces it through RaisePropertyChanged, using the matching PropName constant.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class StorageConfig : BaseBindingObject
    {
        // ReSharper disable once InconsistentNaming
        public enum StorageBarTotalIndex
        {
            /// <summary>
            /// Slots of the total-space bar; their numeric values are the loop indexes used by
            /// InitStorageTotalBarConfiguration, so they must stay contiguous from 0.
            /// </summary>
            Used = 0,
            UsedByThisCam = 1,
            Free = 2,

            // ReSharper disable once InconsistentNaming
            EndOfEnum = 3,
        }

        // ReSharper disable once InconsistentNaming
        public enum StorageBarProtectedIndex
        {
            /// <summary>
            /// Slots of the protected-share bar, walked the same way by
            /// InitStorageProtectedBarConfiguration up to EndOfEnum.
            /// </summary>
            Unprotected = 0,
            Protected = 1,

            // ReSharper disable once InconsistentNaming
            EndOfEnum = 2,
        }

        /// <summary>
        /// Caches counter data by the root of a storage location, so free space for a root is
        /// fetched once; entries are added and never removed, and later browses under the same root
        /// reuse and update the cached object.
        /// </summary>
        private readonly Dictionary<string, StorageCounterData> rootCounterCache = new Dictionary<string, StorageCounterData>();

        /// <summary>
        /// Starts as an empty counter object so CounterData has a value before the first browse
        /// finishes; a successful browse replaces it.
        /// </summary>
        private StorageCounterData _counterData = new StorageCounterData();

        #region Storage Bars Settings

        /// <summary>
        /// Static tables shared by all instances give the fill color, label color and label text
        /// for each total-bar slot; a slot missing from any one of the three tables gets no bar.
        /// </summary>
        private static Dictionary<StorageBarTotalIndex, Color> storageBarTotalColors = new Dictionary<StorageBarTotalIndex, Color>()
            {
                { StorageBarTotalIndex.Used, FormSkinManager.QualeliaColors.Red },
                { StorageBarTotalIndex.UsedByThisCam, Color.Yellow },
                { StorageBarTotalIndex.Free, Color.White },
            };

        private static Dictionary<StorageBarTotalIndex, Color> storageBarTotalTextColors = new Dictionary<StorageBarTotalIndex, Color>()
            {
                { StorageBarTotalIndex.Used, FormSkinManager.QualeliaColors.Red },
                { StorageBarTotalIndex.UsedByThisCam, FormSkinManager.DefaultColors.ForeGroundDark },
                { StorageBarTotalIndex.Free, FormSkinManager.DefaultColors.ForeGroundDark },
            };

        private static Dictionary<StorageBarTotalIndex, string> storageBarTotalTexts = new Dictionary<StorageBarTotalIndex, string>()
            {
                { StorageBarTotalIndex.Used, Properties.Resources.CameraConfiguration_StorageUsedSpace },
                { StorageBarTotalIndex.UsedByThisCam, Properties.Resources.CameraConfiguration_StorageUsedCamSpace },
                { StorageBarTotalIndex.Free, Properties.Resources.CameraConfiguration_StorageFreeSpace },
            };

        /// <summary>
        /// Protected-bar tables have no text-color table; the fill color is reused for the label.
        /// </summary>
        private static Dictionary<StorageBarProtectedIndex, Color> storageBarProtectedColors = new Dictionary<StorageBarProtectedIndex, Color>()
            {
                { StorageBarProtectedIndex.Unprotected, FormSkinManager.QualeliaColors.Orange},
                { StorageBarProtectedIndex.Protected, FormSkinManager.QualeliaColors.Green },
            };

        private static Dictionary<StorageBarProtectedIndex, string> storageBarProtectedTexts = new Dictionary<StorageBarProtectedIndex, string>()
            {
                { StorageBarProtectedIndex.Unprotected, Properties.Resources.CameraStatus_LegendContinuousVideo},
                { StorageBarProtectedIndex.Protected, Properties.Resources.CameraStatus_LegendProtectedVideo },
            };

        /// <summary>
        /// Built lazily by the Init*BarConfiguration methods; while null, GetBar returns null and
        /// UpdateBar does nothing.
        /// </summary>
        private Dictionary<StorageBarTotalIndex, CBar> storageBarTotalCollection;
        private Dictionary<StorageBarProtectedIndex, CBar> storageBarProtectedCollection;

        /// <summary>
        /// Builds the total-space bars once from the static tables and returns them as a list for
        /// the stacked bar control.
        /// </summary>
        public List<CBar> InitStorageTotalBarConfiguration()
        {
            // Later calls return the same CBar instances in a new list, so values set through
            // UpdateBar reach whichever control received the first list.
            if (storageBarTotalCollection != null)
                return storageBarTotalCollection.Values.ToList();

            storageBarTotalCollection = new Dictionary<StorageBarTotalIndex, CBar>();

            // EndOfEnum doubles as the slot count, 3 here, so i walks Used, UsedByThisCam and Free
            // in that order.
            var iTotalBarCount = (int)StorageBarTotalIndex.EndOfEnum;

            for (var i = 0; i < iTotalBarCount; i++)
            {
                var index = (StorageBarTotalIndex)i;

                // A bar is added only when color, text color and text are all found for the slot.
                if (storageBarTotalColors.TryGetValue(index, out Color barColor) &&
                    storageBarTotalTextColors.TryGetValue(index, out Color barTextColor) &&
                    storageBarTotalTexts.TryGetValue(index, out string text))
                {
                    storageBarTotalCollection.Add(index, new CBar(barColor, barTextColor, text));
                }
            }

            return storageBarTotalCollection.Values.ToList();
        }

        /// <summary>
        /// Same lazy build as the total bars, for the two protected-share slots.
        /// </summary>
        public List<CBar> InitStorageProtectedBarConfiguration()
        {
            if (storageBarProtectedCollection != null)
                return storageBarProtectedCollection.Values.ToList();

            storageBarProtectedCollection = new Dictionary<StorageBarProtectedIndex, CBar>();

            var iBarCount = (int)StorageBarProtectedIndex.EndOfEnum;

            for (var i = 0; i < iBarCount; i++)
            {
                var index = (StorageBarProtectedIndex)i;

                if (storageBarProtectedColors.TryGetValue(index, out Color barColor) &&
                    storageBarProtectedTexts.TryGetValue(index, out string text))
                {
                    // The one color from the table serves as both bar and text color.
                    storageBarProtectedCollection.Add(index, new CBar(barColor, barColor, text));
                }
            }
            return storageBarProtectedCollection.Values.ToList();
        }

        public CBar GetBar(StorageBarTotalIndex index)
        {
            CBar bar = null;
            // Returns null both before the bars are built and when the slot has no bar.
            return storageBarTotalCollection == null ? null : !storageBarTotalCollection.TryGetValue(index, out bar) ? null : bar;
        }

        public CBar GetBar(StorageBarProtectedIndex index)
        {
            CBar bar = null;
            return storageBarProtectedCollection == null ? null : !storageBarProtectedCollection.TryGetValue(index, out bar) ? null : bar;
        }

        /// <summary>
        /// Sets the bar's value, or does nothing when the bar does not exist yet.
        /// </summary>
        public void UpdateBar(StorageBarTotalIndex index, double value)
        {
            var bar = GetBar(index);
            if (bar != null)
                bar.Value = value;
        }

        public void UpdateBar(StorageBarProtectedIndex index, double value)
        {
            var bar = GetBar(index);
            if (bar != null)
                bar.Value = value;
        }

        #endregion

        #region Storage Configuration properties

        public ICameraStorageConfig CamStorageConfig => camStorageConfig;

        /// <summary>
        /// Configuration being edited; the constructor always sets it, creating a default object
        /// when none is passed in.
        /// </summary>
        private ICameraStorageConfig camStorageConfig;

        /// <summary>
        /// Chooses the configuration type created by the constructor and whether units can be
        /// chosen.
        /// </summary>
        public bool IsV4 { get; private set; }

        public CameraConfigViewModel CameraVm { get; private set; }

        #region Binding properties

        public const string StoragePathPropName = "StoragePath";

        // This binding property changes as soon as we are valid, regardless of wether there is a browse error with regards to available space
        // or not.
        public const string StoragePathIsValidPropName = "StoragePathIsValid";
        public const string VolumePropName = "Volume";
        public const string ProtectedPropName = "Protected";
        public const string FileSizePropName = "FileSize";
        public const string WithMaxDaysPropName = "WithMaxDays";
        public const string MaxDaysPropName = "MaxDays";
        public const string VolumeUnitPropName = "VolumeUnit";
        public const string ProtectedUnitPropName = "ProtectedUnit";

        private string _storagePath;

        /// <summary>
        /// Changing the path announces StoragePathIsValid as well, then starts a browse of the new
        /// location.
        /// </summary>
        public string StoragePath
        {
            get { return _storagePath; }
            set
            {
                if (_storagePath != value)
                {
                    _storagePath = value;
                    RaisePropertyChanged(StoragePathPropName);
                    RaisePropertyChanged(StoragePathIsValidPropName);

                    // The props are used in RecalculateCounters, so be sure to update the props before issuing the task.
                    var task = new Task(async () => await UpdateStorageCountersAsync(_storagePath));
                    // RunSynchronously starts the async lambda on the calling thread; a Task built
                    // from an async lambda counts as finished at the lambda's first incomplete
                    // await, so the setter returns without waiting for the browse.
                    task.RunSynchronously();
                }
            }
        }

        private string _pathError;
        /// <summary>
        /// Feeds only StoragePathIsValid; a change here starts no browse.
        /// </summary>
        public string PathError
        {
            get { return _pathError; }
            set
            {
                if (_pathError != value)
                {
                    _pathError = value;
                    RaisePropertyChanged(StoragePathIsValidPropName);
                }
            }
        }

        /// <summary>
        /// Example: path "D:\Video" with a null or empty PathError is valid; an empty path is
        /// invalid whatever the error.
        /// </summary>
        public bool StoragePathIsValid => !string.IsNullOrEmpty(StoragePath) && string.IsNullOrEmpty(PathError);

        private double _volume;

        /// <summary>
        /// Changing the volume first narrows the protected range, because the protected ceiling is
        /// derived from Volume, and then refreshes the counters.
        /// </summary>
        public double Volume
        {
            get { return _volume; }
            set
            {
                if (_volume != value)
                {
                    _volume = value;
                    RaisePropertyChanged(VolumePropName);

                    // CalcMaxValue(false) reads the new Volume, so the protected range tracks the
                    // volume just set.
                    var max = CalcMaxValue(false);
                    GetMinMax(protectedStorageUnit, false, max, out double[] minmax);
                    ProtectedRange = minmax;

                    var task = new Task(async () => await RecalculateCounters());
                    task.RunSynchronously();
                }
            }
        }

        private double _protected;

        /// <summary>
        /// Each change refreshes the counters, as with Volume, but the volume range is left alone.
        /// </summary>
        public double Protected
        {
            get { return _protected; }
            set
            {
                if (_protected != value)
                {
                    _protected = value;
                    RaisePropertyChanged(ProtectedPropName);

                    var task = new Task(async () => await RecalculateCounters());
                    task.RunSynchronously();
                }
            }
        }

        private int _fileSize;
        /// <summary>
        /// Value is 1024 times smaller than the configuration's FileSize: Init divides by 1024 and
        /// UpdateSettings multiplies back.
        /// </summary>
        public int FileSize
        {
            get { return _fileSize; }
            set
            {
                if (_fileSize != value)
                {
                    _fileSize = value;
                    RaisePropertyChanged(FileSizePropName);

                    var task = new Task(async () => await RecalculateCounters());
                    task.RunSynchronously();
                }
            }
        }

        private bool _withMaxDays;
        /// <summary>
        /// The on/off state is kept in the sign of _maxDays rather than in a separate stored value.
        /// </summary>
        public bool WithMaxDays
        {
            get { return _withMaxDays; }
            set
            {
                if (_withMaxDays != value)
                {
                    _withMaxDays = value;
                    RaisePropertyChanged(WithMaxDaysPropName);

                    // Example: _maxDays 30, switching off gives MaxDays = 30 * -1, so _maxDays
                    // becomes -30 while the MaxDays getter still shows 30; switching on again
                    // restores 30.
                    MaxDays = MaxDays * (_withMaxDays ? 1 : -1);
                }
            }
        }

        private int _maxDays;
        /// <summary>
        /// A positive value means retention by days is on, and a negative one keeps the day count
        /// while it is off; UpdateSettings writes this signed value.
        /// </summary>
        public int MaxDays
        {
            // The getter hides the sign, so bindings always see a non-negative count.
            get { return Math.Abs(_maxDays); }
            set
            {
                if (_maxDays != value)
                {
                    _maxDays = value;
                    RaisePropertyChanged(MaxDaysPropName);

                    // Derives the flag from the sign; when the flag already matches, its setter
                    // does nothing, so the two properties do not call each other endlessly. With
                    // _maxDays at 0 the flag becomes false.
                    WithMaxDays = _maxDays > 0;
                }
            }
        }

        private string _cameraName;
        [System.ComponentModel.TypeConverter(typeof(ValidFileNameConverter))]
        public string CameraName
        {
            get
            {
                return _cameraName;
            }
            set
            {
                if (_cameraName != value)
                {
                    _cameraName = value;
                    RaisePropertyChanged("CameraName");
                }
            }
        }

        /// <summary>
        /// Unit names offered by the configuration; CanChooseUnit is true only for the V4
        /// configuration.
        /// </summary>
        public List<string> StorageUnits { get; private set; }
        public bool CanChooseUnit { get; private set; }

        /// <summary>
        /// Unit that Volume is currently expressed in; UpdateUnit changes it through a ref
        /// parameter.
        /// </summary>
        private StorageDataUnit volumeStorageUnit;
        private string _volumeUnit;
        /// <summary>
        /// Changing the unit text converts the current volume into the new unit and clamps it to
        /// the new range. While bSuppressUnitUpdate is set, the unit and range still change but
        /// Volume keeps its number.
        /// </summary>
        public string VolumeUnit
        {
            get { return _volumeUnit; }
            set
            {
                if (_volumeUnit != value)
                {
                    _volumeUnit = value;
                    RaisePropertyChanged(VolumeUnitPropName);

                    // Passes the field by ref, so volumeStorageUnit already holds the new unit
                    // when UpdateUnit computes the new ceiling.
                    var newValue = UpdateUnit(ref volumeStorageUnit, true, value, Volume);
                    if (!bSuppressUnitUpdate)
                        Volume = newValue;
                }
            }
        }

        private double[] _volumeRange;
        public const string VolumeRangePropName = "VolumeRange";
        public double[] VolumeRange
        {
            get { return _volumeRange; }
            set
            {
                if (_volumeRange != value)
                {
                    _volumeRange = value;
                    RaisePropertyChanged(VolumeRangePropName);
                }
            }
        }

        /// <summary>
        /// Unit that Protected is currently expressed in, handled the same way as
        /// volumeStorageUnit.
        /// </summary>
        private StorageDataUnit protectedStorageUnit;
        private string _protectedUnit;
        public string ProtectedUnit
        {
            get { return _protectedUnit; }
            set
            {
                if (_protectedUnit != value)
                {
                    _protectedUnit = value;
                    RaisePropertyChanged(ProtectedUnitPropName);

                    // Works like VolumeUnit, but for the protected amount, whose ceiling depends
                    // on Volume and its unit.
                    var newValue = UpdateUnit(ref protectedStorageUnit, false, value, Protected);
                    if (!bSuppressUnitUpdate)
                        Protected = newValue;
                }
            }
        }

        private double[] _protectedRange;
        public const string ProtectedRangePropName = "ProtectedRange";
        /// <summary>
        /// Min and max pair, in that order; SetUnits copies it into the protected spin editor.
        /// </summary>
        public double[] ProtectedRange
        {
            get { return _protectedRange; }
            set
            {
                if (_protectedRange != value)
                {
                    _protectedRange = value;
                    RaisePropertyChanged(ProtectedRangePropName);
                }
            }
        }

        #endregion

        #endregion

        #region Storage Browser properties

        /// <summary>
        /// States of the browse: none yet, loading, loaded, or ended with an error. iBrowseState is
        /// read and written only through Interlocked.
        /// </summary>
        private const int BROWSE_STATE_UNLOADED = 0x00;
        private const int BROWSE_STATE_LOADING = 0x01;
        private const int BROWSE_STATE_LOADED = 0x02;
        private const int BROWSE_STATE_ERROR = 0x03;
        private IServerBrowser browser;
        private int iBrowseState = BROWSE_STATE_UNLOADED;

        /// <summary>
        /// True only while a browse is in progress; listeners are notified around each browse and
        /// whenever the error message changes.
        /// </summary>
        public bool IsLoadingBrowsingInfo => iBrowseState == BROWSE_STATE_LOADING;

        public const string IsLoadingBrowsingInfoPropName = "IsLoadingBrowsingInfo";

        private string _loadingErrorMessage;
        /// <summary>
        /// Empty after a successful browse; the browse or root-not-found message otherwise.
        /// DoUpdateStorageCountersAsync uses it to choose between the loaded and error states.
        /// </summary>
        public string LoadingErrorMessage
        {
            get { return _loadingErrorMessage; }
            set
            {
                if (_loadingErrorMessage != value)
                {
                    _loadingErrorMessage = value;
                    RaisePropertyChanged(LoadingErrorMessagePropName);
                    RaisePropertyChanged(IsLoadingBrowsingInfoPropName);
                }
            }
        }

        public const string LoadingErrorMessagePropName = "LoadingErrorMessage";

        #endregion

        #region Storage Manager properties

        private bool _enableStorage;
        public bool EnableStorage
        {
            get { return _enableStorage; }
            set
            {
                if (_enableStorage != value)
                {
                    _enableStorage = value;
                    RaisePropertyChanged(EnableStoragePropName);
                }
            }
        }

        public const string EnableStoragePropName = "EnableStorage";

        /// <summary>
        /// The setter always raises notifications, even when the same object is assigned again.
        /// </summary>
        public StorageCounterData CounterData
        {
            get
            {
                return _counterData;
            }
            set
            {
                _counterData = value;
                RaisePropertyChanged(CounterDataPropName);
                RaisePropertyChanged(IsLoadingBrowsingInfoPropName);
            }
        }

        public const string CounterDataPropName = "CounterData";

        #endregion

        #region View Model + Binding

        /// <summary>
        /// Throws a NullReferenceException only if camStorageConfig were null, which the
        /// constructor never allows.
        /// </summary>
        public bool ConfigReadOnly => camStorageConfig.ReadOnly;

        [System.ComponentModel.TypeConverter(typeof(BoolInverter))]
        public bool ReadOnly => ConfigReadOnly || (CameraVm != null && CameraVm.ServerConfigVm != null && !CameraVm.ServerConfigVm.IsEditMode);

        #endregion

        #region Constructor

        /// <summary>
        /// Wraps the given configuration, or a new V4 or legacy one when srcConfig is null. Values
        /// are not loaded here; Init must follow.
        /// </summary>
        public StorageConfig(ICameraStorageConfig srcConfig, IServerBrowser serverBrowser, bool isV4, CameraConfigViewModel cameraVm, bool bStorageEnabled)
        {
            CameraVm = cameraVm;
            if (srcConfig == null)
            {
                if (isV4)
                    camStorageConfig = new CameraStorageConfigV4();
                else
                    camStorageConfig = new CameraStorageConfig();
            }
            else
            {
                camStorageConfig = srcConfig;
            }

            IsV4 = isV4;
            browser = serverBrowser;
            // Units come from the wrapped configuration, so V4 and legacy objects may offer
            // different lists.
            StorageUnits = camStorageConfig.GetUnits();
            CanChooseUnit = isV4;
            EnableStorage = bStorageEnabled;
        }

        #endregion

        #region Interface

        /// <summary>
        /// Loads values from the configuration. Setting Volume here already recalculates the
        /// protected range and counters before the protected amount is loaded, and Protected is
        /// then clamped to a range with an int.MaxValue ceiling.
        /// </summary>
        public void Init(string camName, bool isNewCamera)
        {
            double volume = camStorageConfig.GetVolume(ref volumeStorageUnit);
            double protect = camStorageConfig.GetProtected(ref protectedStorageUnit);

            // The int.MaxValue ceiling stands until a unit change or a Volume change replaces it
            // with a disk-based one.
            GetMinMax(volumeStorageUnit, true, int.MaxValue, out double[] minmax);
            Volume = volume.CheckSpinValue(minmax);
            VolumeRange = minmax;

            GetMinMax(protectedStorageUnit, false, int.MaxValue, out double[] _protectedminmax);
            Protected = protect.CheckSpinValue(_protectedminmax);
            ProtectedRange = _protectedminmax;

            // The configuration holds the file size 1024 times larger, so 102400 there shows as
            // 100 here.
            FileSize = (camStorageConfig.FileSize / 1024).CheckSpinValue(StorageConfigControl.MinMaxFileSize);
            MaxDays = (camStorageConfig.MaxDays).CheckSpinValue(StorageConfigControl.MinMaxMaxDays);

            //Don't use time stamp as default directory for new cameras. Instead set the old value back after CameraName is set.
            string storagePath = StoragePath;
            // For a new camera the path read just before this assignment is put back, so any path
            // change made by handlers of the CameraName change is undone. Existing cameras take
            // the stored directory instead.
            CameraName = camName;

            if (isNewCamera)
                StoragePath = storagePath;
            else
                StoragePath = camStorageConfig.Directory;
        }

        /// <summary>
        /// Gives the allowed range for a unit as {min, max} with the caller's max. GB starts at 10
        /// for both amounts; TB starts at 1 for volume and 0 for protected. Percent and any other
        /// unit take the fixed percentage ranges from StorageConfigControl and ignore max.
        /// </summary>
        private void GetMinMax(StorageDataUnit unit, bool forVolume, double max, out double[] minmax)
        {
            switch (unit)
            {
                case StorageDataUnit.GB:
                    if (forVolume)
                    {
                        minmax = new double[] { 10, max };
                    }
                    else
                    {
                        minmax = new double[] { 10, max };
                    }
                    break;
                case StorageDataUnit.TB:
                    if (forVolume)
                    {
                        minmax = new double[] { 1, max };
                    }
                    else
                    {
                        minmax = new double[] { 0, max };
                    }
                    break;
                default:
                    if (forVolume)
                    {
                        minmax = StorageConfigControl.MinMaxVolPct;
                    }
                    else
                    {
                        minmax = StorageConfigControl.MinMaxProtPct;
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes every edited value back into the configuration, with units, and returns early
        /// only if no configuration exists.
        /// </summary>
        public void UpdateSettings()
        {
            if (camStorageConfig == null)
                return;

            camStorageConfig.Directory = StoragePath;
            camStorageConfig.SetVolume(Volume, volumeStorageUnit);
            camStorageConfig.SetProtected(Protected, protectedStorageUnit);
            camStorageConfig.FileSize = FileSize * 1024;
            // Writes the signed field, not the MaxDays property, so a switched-off retention goes
            // back as a negative count.
            camStorageConfig.MaxDays = _maxDays;
        }

        /// <summary>
        /// Copies the current ranges into the two spin editors, then applies the configuration's
        /// unit texts. Both unit setters are suppressed, so they refresh units and ranges without
        /// converting amounts the editors already show.
        /// </summary>
        public void SetUnits(SpinEdit seVolume, SpinEdit seProtected)
        {
            if (VolumeRange != null)
            {
                seVolume.Properties.MinValue = (decimal)VolumeRange[0];
                seVolume.Properties.MaxValue = (decimal)VolumeRange[1];
            }
            if (ProtectedRange != null)
            {
                seProtected.Properties.MinValue = (decimal)ProtectedRange[0];
                seProtected.Properties.MaxValue = (decimal)ProtectedRange[1];
            }

            bSuppressUnitUpdate = true;
            try
            {
                VolumeUnit = camStorageConfig.GetUnitText(volumeStorageUnit);
                ProtectedUnit = camStorageConfig.GetUnitText(protectedStorageUnit);
            }
            finally
            {
                // Reset in finally so a failing unit setter cannot leave later unit changes
                // suppressed.
                bSuppressUnitUpdate = false;
            }
        }


        /// <summary>
        /// Returns a new list on each call with these derived or browse-related names plus any
        /// names from the base class.
        /// </summary>
        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                var names = new List<string> {StoragePathIsValidPropName, "CameraName", VolumeRangePropName,
                    ProtectedRangePropName, IsLoadingBrowsingInfoPropName, LoadingErrorMessagePropName,
                    EnableStoragePropName, CounterDataPropName };
                if (base.PropertyNamesToDiscard != null)
                    names.AddRange(base.PropertyNamesToDiscard);
                return names;
            }
        }
        #endregion

        #region Storage Counters Calculation

        /// <summary>
        /// Entry point for path-driven browses: it claims the loading state, and returns at once
        /// when a browse is already loading.
        /// </summary>
        private async Task UpdateStorageCountersAsync(string location)
        {
            // The exchange leaves the state at loading in both cases, so only the running browse
            // moves it on.
            if (Interlocked.Exchange(ref iBrowseState, BROWSE_STATE_LOADING) == BROWSE_STATE_LOADING)
                return;

            await DoUpdateStorageCountersAsync(location);
        }

        /// <summary>
        /// Browses the location and publishes the result, then sets the final state. With an empty
        /// location nothing is browsed, and the state follows whatever LoadingErrorMessage already
        /// held.
        /// </summary>
        private async Task DoUpdateStorageCountersAsync(string location)
        {
            RaisePropertyChanged(IsLoadingBrowsingInfoPropName);
            if (!string.IsNullOrEmpty(location))
            {
                // ConfigureAwait(true) resumes on the captured context, so the property changes
                // below are raised there.
                StorageCounterData values = await CalculateStorageCountersAsync(location).ConfigureAwait(true);
                if (!values.BrowseSuccess)
                {
                    LoadingErrorMessage = values.BrowseError;
                }
                else if (!values.LocationIsValid)
                {
                    LoadingErrorMessage = Properties.Resources.StorageConfig_RootNotFound;
                }
                else
                {
                    LoadingErrorMessage = String.Empty;
                    // The last argument is true only when the browser reports the query capability
                    // at index ServercapQuery.
                    values.UpdateDisplayValues(Volume, volumeStorageUnit, browser != null && browser.Capabilities != null && browser.Capabilities[(int)LiveView.ServerCapability.ServercapQuery]);
                    CounterData = values;
                }
            }

            // Loaded when no error message is set, error otherwise; RecalculateCounters uses the
            // error state to start a fresh browse.
            Interlocked.Exchange(ref iBrowseState, string.IsNullOrEmpty(LoadingErrorMessage) ? BROWSE_STATE_LOADED : BROWSE_STATE_ERROR);
            RaisePropertyChanged(IsLoadingBrowsingInfoPropName);
        }

        /// <summary>
        /// Counters come in three stages: free space per root, cached; video bytes in the new
        /// location; and, when the path differs from the stored directory, video bytes in the
        /// stored one. A failure at the first or second stage returns an object flagged with an
        /// error.
        /// </summary>
        private async Task<StorageCounterData> CalculateStorageCountersAsync(string location)
        {
            // With no browser, a result is built from the location and the not-supported message.
            if (browser == null)
                return new StorageCounterData(location, Properties.Resources.StorageConfig_LoadingNotSupported);

            var counterdata = new StorageCounterData(location);
            if (!counterdata.LocationIsValid)
                return counterdata;

            StorageCounterData rootdata = null;
            // Cache hit: no free-space query is made, and the cached object is updated and
            // returned for this location.
            if (!rootCounterCache.TryGetValue(counterdata.Root, out rootdata))
            {
                ServerStorageInfo info = await browser.GetDiskFreeSpaceAsync(location);
                if (info == null)
                {
                    counterdata.BrowseSuccess = false;
                    counterdata.BrowseError = Properties.Resources.StorageConfig_LoadingFailed;
                    return counterdata;
                }

                counterdata.UpdateCounters((ulong)info.FreeBytesAvailable, (ulong)info.TotalBytesAvailable, (ulong)info.TotalFreeBytes);
                rootdata = counterdata;
                // The new object is cached before the directory queries, so even if they fail
                // later, the root's free space is kept.
                rootCounterCache.Add(counterdata.Root, counterdata);
            }

            VideoStorageInfo location_info = await browser.GetVideoDiskInfoAsync(location);
            if (location_info == null)
            {
                rootdata.BrowseSuccess = false;
                rootdata.BrowseError = Properties.Resources.StorageConfig_LoadingLocationInfoFailed;
                return rootdata;
            }
            // From here on, the shared cached object carries the figures of the location browsed
            // last.
            rootdata.DirectorySize = (ulong)location_info.VideoStorageBytes;

            // When the location equals the stored directory, OldDirectorySize is left at whatever
            // the cached object held; a failed query for the old directory gives 0.
            if (!location.Equals(camStorageConfig.Directory))
            {
                VideoStorageInfo oldval = await browser.GetVideoDiskInfoAsync(camStorageConfig.Directory);
                rootdata.OldDirectorySize = oldval == null ? 0 : (ulong)oldval.VideoStorageBytes;
            }

            rootdata.BrowseError = String.Empty;
            rootdata.BrowseSuccess = true;
            return rootdata;
        }

        /// <summary>
        /// Refreshes the counters after an amount changes. It runs a full browse when none has been
        /// done yet or the last one failed, does nothing while one is loading, and otherwise only
        /// recomputes display values from the existing counters.
        /// </summary>
        private async Task RecalculateCounters()
        {
            // browse result relies on [volume, volume unit] and current directory, both of which don't change here
            // thus we can safely update the UI here.

            int iOldState = Interlocked.CompareExchange(ref iBrowseState, BROWSE_STATE_LOADING, BROWSE_STATE_UNLOADED);
            if (iOldState == BROWSE_STATE_UNLOADED)
            {
                // there was no initial query before. We will start a update now to provide the user the infos.
                await  DoUpdateStorageCountersAsync(_storagePath);
                return;
            }

            // When the state is not error, CompareExchange returns the current state unchanged:
            // loading stops here, and loaded falls through.
            iOldState = Interlocked.CompareExchange(ref iBrowseState, BROWSE_STATE_LOADING, BROWSE_STATE_ERROR);
            if (iOldState == BROWSE_STATE_ERROR)
            {
                // there was an initial erro while loading. Much like in the above case, assume we should start a new browse to refresh
                // the error
                await DoUpdateStorageCountersAsync(_storagePath);
                return;
            }

            if (iOldState == BROWSE_STATE_LOADING)
                return;

            // Loaded state: the cached counters are reused with the new Volume and unit, and the
            // change is announced directly instead of through the CounterData setter.
            var data = CounterData;

            // ReSharper disable once PossibleNullReferenceException
            data.UpdateDisplayValues(Volume, volumeStorageUnit, browser != null && browser.Capabilities != null && browser.Capabilities[(int)LiveView.ServerCapability.ServercapQuery]);
            RaisePropertyChanged(CounterDataPropName);
        }

        #region Conversions

        /// <summary>
        /// Sets Volume from an amount in the TB-scaled unit: GB multiplies by 1024, and TB takes it
        /// as is. Percent uses total bytes, e.g. 2 with a total of 8 * 1024^3 bytes gives 2 *
        /// 1024^3 * 100 / (8 * 1024^3) = 25.
        /// </summary>
        public void UpdateVolume(double volumeInGb, SpinEdit seVolume)
        {
            switch (volumeStorageUnit)
            {
                case StorageDataUnit.GB:
                    Volume = (1024 * volumeInGb).CheckSpinValue(seVolume);
                    break;
                case StorageDataUnit.TB:
                    Volume = volumeInGb.CheckSpinValue(seVolume);
                    break;
                default:
                    {
                        // Without counter data the volume falls back to 1.
                        var counters = CounterData;
                        if (counters != null)
                            Volume = (volumeInGb * Math.Pow(1024, 3) * 100 / counters.TotalBytesAvailable).CheckSpinValue(seVolume);
                        else
                            Volume = 1;
                        break;
                    }
            }
        }

        /// <summary>
        /// Same scaling as UpdateVolume, except that percent is taken against the caller's total: 3
        /// of 12 gives 25, and a zero total gives 75.
        /// </summary>
        public void UpdateProtected(double protectedInGb, double total, SpinEdit seProtected)
        {
            switch (protectedStorageUnit)
            {
                case StorageDataUnit.GB:
                    Protected = (1024 * protectedInGb).CheckSpinValue(seProtected);
                    break;
                case StorageDataUnit.TB:
                    Protected = protectedInGb.CheckSpinValue(seProtected);
                    break;
                default:
                    if (total == 0)
                        Protected = 75;
                    else
                        Protected = (protectedInGb * 100 / total).CheckSpinValue(seProtected);
                    break;
            }
        }

        /// <summary>
        /// Switches a unit field to the unit named by unitValue and publishes the matching range.
        /// It returns the current amount converted from the old unit to the new one, clamped to
        /// that range; the caller decides whether to apply it.
        /// </summary>
        private double UpdateUnit(ref StorageDataUnit unit, bool forVolume, string unitValue, double currAmount)
        {
            StorageDataUnit oldunit = unit;
            unit = camStorageConfig.GetUnit(unitValue);

            double ceilMax = CalcMaxValue(forVolume);
            double[] minmax = null;
            GetMinMax(unit, forVolume, ceilMax, out minmax);

            // The conversion uses the units from before and after the switch, saved in oldunit and
            // unit.
            double _temp = Convert(currAmount, oldunit, unit, forVolume);

            // Example: a volume of 0.5 in TB converted to GB gives 512, which stays; converting 5
            // GB to TB gives about 0.005, which is raised to the TB minimum of 1.
            if (_temp < minmax[0])
                _temp = minmax[0];
            else if (_temp > minmax[1])
                _temp = minmax[1];

            if (forVolume)
                VolumeRange = minmax;
            else
                ProtectedRange = minmax;

            return _temp;
        }

        /// <summary>
        /// Ceiling for the current unit: percent keeps its fixed range max. GB and TB are capped by
        /// disk figures scaled by 1024^2 and 1024^3 bytes respectively; the cap applies only when
        /// the disk figure is above zero.
        /// </summary>
        private double CalcMaxValue(bool forVolume)
        {
            StorageDataUnit unit = forVolume ? volumeStorageUnit : protectedStorageUnit;
            GetMinMax(unit, forVolume, double.MaxValue, out double[] minmax);
            double ret = minmax[1];

            if (unit == StorageDataUnit.Percent)
                return ret;

            double _temp = 0;
            // Power is 3 for TB and 2 for GB; the value 1 is reached only for a unit that is none
            // of TB, GB or percent.
            var power = unit == StorageDataUnit.TB ? 3 : (unit == StorageDataUnit.GB ? 2 : 1);

            var counters = CounterData;
            if (counters != null)
            {
                if (forVolume)
                {
                    _temp = (counters.TotalFreeBytes / Math.Pow(1024, power));
                }
                else if (volumeStorageUnit == StorageDataUnit.Percent)
                {
                    // With volume in percent, the protected cap is that share of free bytes times
                    // the top of the protected percent range, e.g. Volume 50 gives half the free
                    // bytes times MinMaxProtPct[1] / 100.
                    _temp = counters.TotalFreeBytes * Volume / 100.0 * StorageConfigControl.MinMaxProtPct[1] / 100.0 / Math.Pow(1024, power);
                }
                else
                {
                    _temp = counters.GetCurrentCameraUsage(Volume, volumeStorageUnit) * StorageConfigControl.MinMaxProtPct[1] / 100.0 / Math.Pow(1024, power);
                }
            }

            // A zero cap means no counter data, so the range max is kept, which for GB and TB is
            // double.MaxValue.
            if (_temp > 0 && ret > _temp)
                ret = _temp;

            return ret;
        }

        /// <summary>
        /// Converts an amount between units, with GB scaled by 1024^2 bytes and TB by 1024^3.
        /// Percent is taken of total bytes for volume, or of this camera's usage for protected.
        /// When that base is unknown or zero, the number is returned unchanged.
        /// </summary>
        private double Convert(double value, StorageDataUnit unit, StorageDataUnit targetUnit, bool forVolume)
        {
            if (unit == targetUnit)
                return value;

            // Factor stays 0 unless percent is involved and counters exist, and every percent
            // branch checks it before dividing.
            double factor = 0;
            if (targetUnit == StorageDataUnit.Percent || unit == StorageDataUnit.Percent)
            {
                var counters = CounterData;
                if (counters != null)
                {
                    if (forVolume)
                        factor = counters.TotalBytesAvailable;
                    else
                        factor = counters.GetCurrentCameraUsage(Volume, volumeStorageUnit);
                }
            }

            switch (unit)
            {
                case StorageDataUnit.GB:
                    if (targetUnit == StorageDataUnit.TB)
                        return value / 1024;
                    if (targetUnit == StorageDataUnit.Percent)
                    {
                        // Example: 1 TB against a factor of 4 * 1024^3 bytes is 1 * 1024^3 / (4 *
                        // 1024^3) * 100 = 25 percent; this GB branch uses 1024^2 instead.
                        if (factor > 0)
                            return value * Math.Pow(1024, 2) / factor * 100;
                        return value;
                    }
                    return value;
                case StorageDataUnit.TB:
                    if (targetUnit == StorageDataUnit.GB)
                        return value * 1024;
                    if (targetUnit == StorageDataUnit.Percent)
                    {
                        if (factor > 0)
                            return value * Math.Pow(1024, 3) / factor * 100;
                        return value;
                    }
                    return value;
                default:
                    // Percent to GB or TB: 25 percent of 4 * 1024^3 bytes into TB is 4 * 1024^3 *
                    // 25 / 100 / 1024^3 = 1.
                    if (factor > 0)
                        return factor * value / 100.0 / Math.Pow(1024, targetUnit == StorageDataUnit.GB ? 2 : 3);
                    return value;
            }
        }

        /// <summary>
        /// Returns the protected amount in the TB-scaled unit, undoing UpdateProtected for GB and
        /// TB. Percent is taken of this camera's usage, e.g. 50 of 4 * 1024^3 bytes gives 2, or 0
        /// without counters.
        /// </summary>
        public double ConvertProtectedToGB()
        {
            var unit = protectedStorageUnit;

            switch (unit)
            {
                case StorageDataUnit.GB:
                    return Protected / 1024;
                case StorageDataUnit.TB:
                    return Protected;
                default:
                    var counters = CounterData;
                    if (counters != null)
                        return Protected * counters.GetCurrentCameraUsage(Volume, volumeStorageUnit) / 100 / Math.Pow(1024, 3);
                    else
                        return 0;
            }
        }
        #endregion

        /// <summary>
        /// Drops the browser and empties both bar sets. The dictionaries stay non-null, so later
        /// Init*BarConfiguration calls return empty lists rather than rebuilding.
        /// </summary>
        public void Dispose()
        {
            browser = null;
            if (storageBarTotalCollection != null)
                storageBarTotalCollection.Clear();
            if (storageBarProtectedCollection != null)
                storageBarProtectedCollection.Clear();
        }

        /// <summary>
        /// Set only within SetUnits, so that unit setters update units and ranges without
        /// converting Volume or Protected.
        /// </summary>
        private bool bSuppressUnitUpdate;

        #endregion

        #region DoubleMontage - Reinitialize Storage

        /// <summary>
        /// Passes the request to the owning camera view model and returns its result, which needs
        /// CameraVm to be set.
        /// </summary>
        public string ReinitializeStorage()
        {
            return CameraVm.ReinitializeStorage();
        }
        #endregion
    }
}
