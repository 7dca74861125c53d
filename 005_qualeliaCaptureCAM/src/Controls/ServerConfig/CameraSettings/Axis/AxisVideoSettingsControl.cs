/*
 * A DevExpress WinForms control edits the video settings of one AxisSource camera configuration
 * through five accordion sections: info, network, image appearance, video stream and bitrate. The
 * constructor builds the controls, then binds each editor's value to a property of the shared
 * _config object. Further one-way bindings drive which editors are enabled or shown from flags on
 * that same object. When the configuration raises CameraSettingsLoaded, the handler refreshes the
 * spin editors and refills the lookup lists from what the camera reports. The ICameraConfig
 * members do almost nothing, since this control shows a single page with no categories.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraBars.Navigation;
using qualelia.CaptureCAM.Util;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Axis
{
  public class AxisVideoSettingsControl : BaseQualeliaDxControl, ICameraConfig
  {
    /// <summary>
    /// The configuration that every binding reads and writes. It is set once in the constructor,
    /// and all later members assume it is non-null.
    /// </summary>
    private AxisSource _config;

    private IContainer components = null;
    private AccordionControl groupcontrol;
    private AccordionControlElement groupSettings;
    private AccordionControlElement elementCamInfo;
    private AccordionContentContainer contentContainerCamInfo;
    private LabelControl lblFirmware;
    private LabelControl lblFirmwareCaption;
    private LabelControl lblModel;
    private LabelControl lblModelCaption;
    private AccordionContentContainer contentContainerImageAppearance;
    private AccordionControlElement elementImageAppearance;
    private SpinEdit seCompression;
    private LabelControl lblResolutionCaption;
    private LabelControl lblRotationCaption;
    private LabelControl lblCompressionCaption;
    private AccordionControlElement elementVideoStream;
    private AccordionContentContainer contentContainerVideoStream;
    private SpinEdit seFps;
    private SpinEdit seGopSize;
    private LabelControl lblFramerateCaption;
    private LabelControl lblFrameDurationCaption;
    private LabelControl lblGopSizeCaption;
    private TextEdit txtFrameDuration;
    private LabelControl lblEncodingCaption;
    private AccordionControlElement elementBitRate;
    private AccordionContentContainer contentContainerBitrate;
    private SpinEdit seBitrate;
    private AccordionControlElement elementNetwork;
    private AccordionContentContainer contentContainerNetwork;
    private SpinEdit seTimeout;
    private LabelControl lblTimeoutCaption;
    private LabelControl lblCameraCaption;
    private TextEdit txtTitle;
    private CheckEdit chkShowText;
    private LayoutControl layoutInfo;
    private LayoutControlGroup layoutControlGroup1;
    private LayoutControlItem layoutControlItem1;
    private LayoutControlItem layoutControlItem2;
    private LayoutControlItem layoutControlItem5;
    private LayoutControlItem layoutControlItem6;
    private EmptySpaceItem emptySpaceItem1;
    private EmptySpaceItem emptySpaceItem2;
    private LayoutControl layoutNetwork;
    private LayoutControlGroup layoutControlGroup2;
    private LookUpEditEx cbCamera;
    private LookUpEditEx cbTransportProtocol;
    private LabelControl lblProtocol;
    private LayoutControlItem layoutControlItem9;
    private LayoutControlItem layoutControlItem10;
    private LayoutControlItem layoutControlItem11;
    private LayoutControlItem layoutControlItem12;
    private LayoutControlItem layoutControlItem13;
    private LayoutControlItem layoutControlItem14;
    private LayoutControlItem layoutControlItem15;
    private LayoutControlItem layoutControlItem16;
    private EmptySpaceItem emptySpaceItem3;
    private EmptySpaceItem emptySpaceItem5;
    private LayoutControl layoutImageAppearance;
    private LayoutControlGroup layoutControlGroup3;
    private LookUpEditEx cbRotation;
    private LookUpEditEx cbResolution;
    private LayoutControlItem layoutControlItem17;
    private LayoutControlItem layoutControlItem18;
    private LayoutControlItem layoutControlItem19;
    private LayoutControlItem layoutControlItem20;
    private LayoutControlItem layoutControlItem21;
    private LayoutControlItem layoutControlItem22;
    private EmptySpaceItem emptySpaceItem4;
    private LayoutControl layoutVideoStream;
    private LayoutControlGroup layoutControlGroup4;
    private LookUpEditEx cbEncoding;
    private LayoutControlItem layoutControlItem23;
    private LayoutControlItem layoutControlItem24;
    private LayoutControlItem layoutControlItem25;
    private LayoutControlItem layoutControlItem26;
    private LayoutControlItem layoutControlItem27;
    private LayoutControlItem layoutControlItem28;
    private LayoutControlItem layoutControlItem29;
    private LayoutControlItem layoutControlItem30;
    private LayoutControl layoutBitrateContol;
    private LayoutControlGroup layoutControlGroup5;
    private LookUpEditEx cbBitratePriority;
    /// <summary>
    /// Together with layoutItemBitrate1, 2 and 4, this item's ContentVisible is bound to
    /// EnableConstantBitrateControls, so the bitrate value and priority rows show or hide as one
    /// group.
    /// </summary>
    private LayoutControlItem layoutItemBitrate3;
    private LayoutControlItem layoutItemBitrate4;
    private LabelControl labelControl2;
    private LabelControl labelControl1;
    private EmptySpaceItem emptySpaceItem12;
    private LayoutControlItem layoutItemBitrate1;
    private LayoutControlItem layoutItemBitrate2;
    private EmptySpaceItem emptySpaceItem11;
    private EmptySpaceItem emptySpaceItem14;
    private EmptySpaceItem emptySpaceItem15;
    /// <summary>
    /// Its EditValue is bound to VariableBitrate, which chooses between the two radio items loaded
    /// from resources.
    /// </summary>
    private RadioGroup rgBitrateControl;
    private LayoutControlItem layoutControlItem33;
    private EmptySpaceItem emptySpaceItem10;
    private EmptySpaceItem emptySpaceItem13;
    private CheckEdit ckFrameRateWatchdog;
    /// <summary>
    /// The layout item that shows the information icon for the watchdog checkbox; its tooltip text
    /// and title are set in InitControls.
    /// </summary>
    private LayoutControlItem layoutFrameRateWatchdog;
    private SpinEdit seThreshold;
    private LabelControl labelControl4;
    private LabelControl labelControl3;
    private SpinEdit seInterval;
    private LayoutControlItem layoutControlItem3;
    private LayoutControlItem layoutControlItem4;
    private LayoutControlItem layoutControlItem7;
    private LayoutControlItem layoutControlItem8;
    private EmptySpaceItem emptySpaceItem6;
    private EmptySpaceItem emptySpaceItem7;
    private EmptySpaceItem emptySpaceItem8;

    public AxisVideoSettingsControl(BaseCameraSource cameraSourceConfig)
    {
      // The 'as' cast yields null both for a null argument and for any other BaseCameraSource
      // subtype, so both cases throw before any control is built.
      if ((_config = cameraSourceConfig as AxisSource) == null)
        throw new Exception("Unreferenced AxisSource passed");

      // InitializeComponent must run before the subscription and bindings below, because they
      // dereference the editor fields it creates.
      InitializeComponent();

      // Subscribing before InitBindings means a load event fired during binding already reaches
      // the handler. Dispose removes this subscription.
      _config.CameraSettingsLoaded += OnCameraSettingsLoaded;
      InitControls();
      InitBindings();
    }

    private void InitControls()
    {
      // The tooltip strings come from the project resources at run time, not from the designer
      // resource file.
      layoutFrameRateWatchdog.OptionsToolTip.ToolTip = Properties.Resources.AxisConfiguration_FrameRateWatchdog_ToolTip;
      layoutFrameRateWatchdog.OptionsToolTip.ToolTipTitle = Properties.Resources.AxisConfiguration_FrameRateWatchdog_Title;
    }

    #region Bindings

    /// <summary>
    /// Passes through the configuration's ConfigReadOnly flag; this control does not cache it.
    /// </summary>
    public bool ReadOnly { get { return _config.ConfigReadOnly; } }

    private void InitBindings()
    {
      // Each section's layout control gets its own binding context rather than sharing the form's.
      layoutInfo.UseLocalBindingContext = true;
      layoutNetwork.UseLocalBindingContext = true;
      layoutImageAppearance.UseLocalBindingContext = true;
      layoutVideoStream.UseLocalBindingContext = true;
      layoutBitrateContol.UseLocalBindingContext = true;
      
      // Both fixed lists get their data sources before their EditValue bindings are added further
      // down.
      cbBitratePriority.SetDataSource(AxisSource.BitratePriorities);
      cbTransportProtocol.SetDataSource(AxisSource.NetworkProtocols, "Protocol", "Description");

      //Info
      lblFirmware.DataBindings.Add("Text", _config, "Firmware", false, DataSourceUpdateMode.OnPropertyChanged);
      lblModel.DataBindings.Add("Text", _config, "Model", false, DataSourceUpdateMode.OnPropertyChanged);

      //Image appearance
      cbResolution.DataBindings.Add("EditValue", _config, "Resolution", false, DataSourceUpdateMode.OnPropertyChanged);
      cbRotation.DataBindings.Add("EditValue", _config, "Rotation", false, DataSourceUpdateMode.OnPropertyChanged);
      seCompression.DataBindings.Add("Value", _config, "Compression", false, DataSourceUpdateMode.OnPropertyChanged);

      //Video stream
      seGopSize.DataBindings.Add("Value", _config, "GopSize", false, DataSourceUpdateMode.OnPropertyChanged);
      seFps.DataBindings.Add("Value", _config, "FrameRate", false, DataSourceUpdateMode.OnPropertyChanged);
      // With formatting enabled, a FrameDurationInMsecs of 40 shows as "40.000 ms", and 33.3333
      // shows as "33.333 ms". The last argument makes a null value display as "0.000 ms" as well.
      txtFrameDuration.DataBindings.Add("Text", _config, "FrameDurationInMsecs", true, DataSourceUpdateMode.OnPropertyChanged, "0.000 ms", "0.000 ms");
      cbEncoding.DataBindings.Add("EditValue", _config, "CodingFormat", false, DataSourceUpdateMode.OnPropertyChanged);
      cbTransportProtocol.DataBindings.Add("EditValue", _config, "TransportProtocol", false, DataSourceUpdateMode.OnPropertyChanged);
      seTimeout.DataBindings.Add("Value", _config, "NetworkTimeout", false, DataSourceUpdateMode.OnPropertyChanged);
      cbCamera.DataBindings.Add("EditValue", _config, "CameraNr", false, DataSourceUpdateMode.OnPropertyChanged);
      chkShowText.DataBindings.Add("Checked", _config, "ShowText", false, DataSourceUpdateMode.OnPropertyChanged);
      // Unlike the other editors, the title text is written back to TitleText only when the editor
      // validates, not on every keystroke.
      txtTitle.DataBindings.Add("Text", _config, "TitleText", false, DataSourceUpdateMode.OnValidation);
      //bitrate control
      cbBitratePriority.DataBindings.Add("EditValue", _config, "BitratePriority", false, DataSourceUpdateMode.OnPropertyChanged);
      seBitrate.DataBindings.Add("Value", _config, "AvgBitRate", false, DataSourceUpdateMode.OnPropertyChanged);
      ckFrameRateWatchdog.DataBindings.Add("EditValue", _config, "EnableWatchdog", false, DataSourceUpdateMode.OnPropertyChanged);
      seThreshold.DataBindings.Add("EditValue", _config, "WatchdogThreshold", false, DataSourceUpdateMode.OnPropertyChanged);
      seInterval.DataBindings.Add("EditValue", _config, "WatchdogInterval", false, DataSourceUpdateMode.OnPropertyChanged);

      // The Enabled bindings use DataSourceUpdateMode.Never, so they only flow from the
      // configuration flags to the controls.
      cbResolution.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      cbRotation.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      seCompression.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      seGopSize.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      seFps.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      cbEncoding.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      cbTransportProtocol.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      rgBitrateControl.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      ckFrameRateWatchdog.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);

      rgBitrateControl.DataBindings.Add("EditValue", _config, "VariableBitrate", false, DataSourceUpdateMode.OnPropertyChanged);

      // Only ContentVisible is bound here. seBitrate and cbBitratePriority get no Enabled binding
      // and are governed only by this visibility.
      layoutItemBitrate1.DataBindings.Add("ContentVisible", _config, "EnableConstantBitrateControls", false, DataSourceUpdateMode.Never);
      layoutItemBitrate2.DataBindings.Add("ContentVisible", _config, "EnableConstantBitrateControls", false, DataSourceUpdateMode.Never);
      layoutItemBitrate3.DataBindings.Add("ContentVisible", _config, "EnableConstantBitrateControls", false, DataSourceUpdateMode.Never);
      layoutItemBitrate4.DataBindings.Add("ContentVisible", _config, "EnableConstantBitrateControls", false, DataSourceUpdateMode.Never);
      seTimeout.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      cbCamera.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      chkShowText.DataBindings.Add("Enabled", _config, "EnableSettingsInput", false, DataSourceUpdateMode.Never);
      // The title editor follows EnableCameraTitle rather than EnableSettingsInput, so it can
      // differ from the rest of the network section.
      txtTitle.DataBindings.Add("Enabled", _config, "EnableCameraTitle", false, DataSourceUpdateMode.Never);

      seThreshold.DataBindings.Add("Enabled", _config, "EnableWatchdog", false, DataSourceUpdateMode.Never);
      seInterval.DataBindings.Add("Enabled", _config, "EnableWatchdog", false, DataSourceUpdateMode.Never);


      // The array holds all 18 editors whose values are bound above, txtFrameDuration included
      // even though it has no Enabled binding.
      _config.BindEditMode(new BaseEdit[] { cbTransportProtocol, seTimeout, cbCamera, chkShowText, txtTitle,
                                          cbResolution, cbRotation, seCompression, cbEncoding, seGopSize, seFps, txtFrameDuration,
                                          seBitrate, cbBitratePriority, rgBitrateControl, ckFrameRateWatchdog, seThreshold, seInterval});
    }

    #endregion Bindings

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The configuration's event holds a delegate that references this control. Removing it
        // keeps later loads from reaching a disposed control.
        _config.CameraSettingsLoaded -= OnCameraSettingsLoaded;
        // Nothing in this class assigns components, so this branch runs only if it is set
        // elsewhere.
        if (components != null)
        {
          components.Dispose();
         
        }
      }
      base.Dispose(disposing);
    }

    private void OnCameraSettingsLoaded(object sender, EventArgs e)
    {
      bool done;
      // The handler passes itself to SafeInvoke. When done comes back true it returns at once, so
      // the steps below run only in the call where done is false.
      this.SafeInvoke(new EventHandler(OnCameraSettingsLoaded), out done, sender, e);
      if (done) return;

      // All seven spin editors go to RefreshSettings in one call, before the lookup lists are
      // replaced.
      _config.RefreshSettings(seCompression, seGopSize, seFps, seBitrate, seTimeout, seInterval, seThreshold);
      // The flag is raised only while the four lookup data sources are swapped. The finally block
      // clears it even if a SetDataSource call throws, so it cannot stay set.
      _config.SuppressComboSetter = true;
      try
      {
        cbResolution.SetDataSource(_config.ResolutionsAvailable);
        cbRotation.SetDataSource(_config.RotationsAvailable);
        cbEncoding.SetDataSource(_config.CodingFormatsAvailable);
        cbCamera.SetDataSource(_config.CameraNrs);
      }
      finally
      {
        _config.SuppressComboSetter = false;
      }
      // This runs after the suppression flag is cleared, once every lookup already holds its new
      // list.
      _config.RefreshDefaultComboValues();
    }

    #region ICameraConfig Members

    public CameraSourceCategory[] Categories
    {
      // Returns null, meaning this control exposes no category pages.
      get { return null; }
    }

    public bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback)
    {
      // Calls back with the same index it received, or does nothing when the callback is null. It
      // returns true either way.
      if (callback != null)
        callback(catIndex);

      return true;
    }

    /// <summary>
    /// Returns true without calling the callback, unlike ShowNextCategory.
    /// </summary>
    public bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback)
    {
      return true;
    }

    public void ShowFirstCategory()
    {

    }

    public void RefreshAfterApply()
    {

    }

    public void ShownStateChanged(bool isShown) { }

    #endregion ICameraConfig Members

    #region Component Designer generated code

    /// <summary>
    /// Fills groupcontrol with one header-less group of five elements, each expanded and each
    /// holding a content container with its own LayoutControl. Spin editor limits are set here:
    /// compression up to 100 in steps of 10, GOP size 5 to 200, frame rate 1 to 120, watchdog
    /// interval 1 to 10, threshold 5 to 95 in steps of 5, bitrate up to 9000 in steps of 150, and
    /// timeout 1 to 30. Only the video stream section uses table layout.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(AxisVideoSettingsControl));
      ColumnDefinition columnDefinition1 = new ColumnDefinition();
      ColumnDefinition columnDefinition2 = new ColumnDefinition();
      ColumnDefinition columnDefinition3 = new ColumnDefinition();
      ColumnDefinition columnDefinition4 = new ColumnDefinition();
      ColumnDefinition columnDefinition5 = new ColumnDefinition();
      RowDefinition rowDefinition1 = new RowDefinition();
      RowDefinition rowDefinition2 = new RowDefinition();
      RowDefinition rowDefinition3 = new RowDefinition();
      RowDefinition rowDefinition4 = new RowDefinition();
      RowDefinition rowDefinition5 = new RowDefinition();
      RowDefinition rowDefinition6 = new RowDefinition();
      groupcontrol = new AccordionControl();
      contentContainerCamInfo = new AccordionContentContainer();
      layoutInfo = new LayoutControl();
      lblFirmware = new LabelControl();
      lblFirmwareCaption = new LabelControl();
      lblModelCaption = new LabelControl();
      lblModel = new LabelControl();
      layoutControlGroup1 = new LayoutControlGroup();
      layoutControlItem1 = new LayoutControlItem();
      layoutControlItem2 = new LayoutControlItem();
      layoutControlItem5 = new LayoutControlItem();
      layoutControlItem6 = new LayoutControlItem();
      emptySpaceItem1 = new EmptySpaceItem();
      emptySpaceItem2 = new EmptySpaceItem();
      contentContainerImageAppearance = new AccordionContentContainer();
      layoutImageAppearance = new LayoutControl();
      cbRotation = new LookUpEditEx();
      seCompression = new SpinEdit();
      cbResolution = new LookUpEditEx();
      lblResolutionCaption = new LabelControl();
      lblCompressionCaption = new LabelControl();
      lblRotationCaption = new LabelControl();
      layoutControlGroup3 = new LayoutControlGroup();
      layoutControlItem17 = new LayoutControlItem();
      layoutControlItem18 = new LayoutControlItem();
      layoutControlItem19 = new LayoutControlItem();
      layoutControlItem20 = new LayoutControlItem();
      layoutControlItem21 = new LayoutControlItem();
      layoutControlItem22 = new LayoutControlItem();
      emptySpaceItem4 = new EmptySpaceItem();
      emptySpaceItem14 = new EmptySpaceItem();
      emptySpaceItem15 = new EmptySpaceItem();
      contentContainerVideoStream = new AccordionContentContainer();
      layoutVideoStream = new LayoutControl();
      seThreshold = new SpinEdit();
      labelControl4 = new LabelControl();
      labelControl3 = new LabelControl();
      seInterval = new SpinEdit();
      ckFrameRateWatchdog = new CheckEdit();
      txtFrameDuration = new TextEdit();
      cbEncoding = new LookUpEditEx();
      lblEncodingCaption = new LabelControl();
      lblFrameDurationCaption = new LabelControl();
      seFps = new SpinEdit();
      seGopSize = new SpinEdit();
      lblFramerateCaption = new LabelControl();
      lblGopSizeCaption = new LabelControl();
      layoutControlGroup4 = new LayoutControlGroup();
      layoutControlItem23 = new LayoutControlItem();
      layoutControlItem24 = new LayoutControlItem();
      layoutControlItem25 = new LayoutControlItem();
      layoutControlItem26 = new LayoutControlItem();
      layoutControlItem27 = new LayoutControlItem();
      layoutControlItem28 = new LayoutControlItem();
      layoutControlItem29 = new LayoutControlItem();
      layoutControlItem30 = new LayoutControlItem();
      layoutFrameRateWatchdog = new LayoutControlItem();
      layoutControlItem3 = new LayoutControlItem();
      layoutControlItem4 = new LayoutControlItem();
      layoutControlItem7 = new LayoutControlItem();
      layoutControlItem8 = new LayoutControlItem();
      emptySpaceItem6 = new EmptySpaceItem();
      emptySpaceItem7 = new EmptySpaceItem();
      emptySpaceItem8 = new EmptySpaceItem();
      contentContainerBitrate = new AccordionContentContainer();
      layoutBitrateContol = new LayoutControl();
      rgBitrateControl = new RadioGroup();
      labelControl2 = new LabelControl();
      labelControl1 = new LabelControl();
      cbBitratePriority = new LookUpEditEx();
      seBitrate = new SpinEdit();
      layoutControlGroup5 = new LayoutControlGroup();
      emptySpaceItem12 = new EmptySpaceItem();
      layoutItemBitrate1 = new LayoutControlItem();
      layoutItemBitrate3 = new LayoutControlItem();
      layoutItemBitrate2 = new LayoutControlItem();
      layoutItemBitrate4 = new LayoutControlItem();
      emptySpaceItem11 = new EmptySpaceItem();
      layoutControlItem33 = new LayoutControlItem();
      emptySpaceItem10 = new EmptySpaceItem();
      emptySpaceItem13 = new EmptySpaceItem();
      contentContainerNetwork = new AccordionContentContainer();
      layoutNetwork = new LayoutControl();
      cbCamera = new LookUpEditEx();
      txtTitle = new TextEdit();
      cbTransportProtocol = new LookUpEditEx();
      chkShowText = new CheckEdit();
      lblProtocol = new LabelControl();
      lblTimeoutCaption = new LabelControl();
      lblCameraCaption = new LabelControl();
      seTimeout = new SpinEdit();
      layoutControlGroup2 = new LayoutControlGroup();
      layoutControlItem9 = new LayoutControlItem();
      layoutControlItem10 = new LayoutControlItem();
      layoutControlItem11 = new LayoutControlItem();
      layoutControlItem12 = new LayoutControlItem();
      layoutControlItem13 = new LayoutControlItem();
      layoutControlItem14 = new LayoutControlItem();
      layoutControlItem15 = new LayoutControlItem();
      layoutControlItem16 = new LayoutControlItem();
      emptySpaceItem3 = new EmptySpaceItem();
      emptySpaceItem5 = new EmptySpaceItem();
      groupSettings = new AccordionControlElement();
      elementCamInfo = new AccordionControlElement();
      elementNetwork = new AccordionControlElement();
      elementImageAppearance = new AccordionControlElement();
      elementVideoStream = new AccordionControlElement();
      elementBitRate = new AccordionControlElement();
      ((ISupportInitialize)(groupcontrol)).BeginInit();
      groupcontrol.SuspendLayout();
      contentContainerCamInfo.SuspendLayout();
      ((ISupportInitialize)(layoutInfo)).BeginInit();
      layoutInfo.SuspendLayout();
      ((ISupportInitialize)(layoutControlGroup1)).BeginInit();
      ((ISupportInitialize)(layoutControlItem1)).BeginInit();
      ((ISupportInitialize)(layoutControlItem2)).BeginInit();
      ((ISupportInitialize)(layoutControlItem5)).BeginInit();
      ((ISupportInitialize)(layoutControlItem6)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem1)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem2)).BeginInit();
      contentContainerImageAppearance.SuspendLayout();
      ((ISupportInitialize)(layoutImageAppearance)).BeginInit();
      layoutImageAppearance.SuspendLayout();
      ((ISupportInitialize)(cbRotation.Properties)).BeginInit();
      ((ISupportInitialize)(seCompression.Properties)).BeginInit();
      ((ISupportInitialize)(cbResolution.Properties)).BeginInit();
      ((ISupportInitialize)(layoutControlGroup3)).BeginInit();
      ((ISupportInitialize)(layoutControlItem17)).BeginInit();
      ((ISupportInitialize)(layoutControlItem18)).BeginInit();
      ((ISupportInitialize)(layoutControlItem19)).BeginInit();
      ((ISupportInitialize)(layoutControlItem20)).BeginInit();
      ((ISupportInitialize)(layoutControlItem21)).BeginInit();
      ((ISupportInitialize)(layoutControlItem22)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem4)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem14)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem15)).BeginInit();
      contentContainerVideoStream.SuspendLayout();
      ((ISupportInitialize)(layoutVideoStream)).BeginInit();
      layoutVideoStream.SuspendLayout();
      ((ISupportInitialize)(seThreshold.Properties)).BeginInit();
      ((ISupportInitialize)(seInterval.Properties)).BeginInit();
      ((ISupportInitialize)(ckFrameRateWatchdog.Properties)).BeginInit();
      ((ISupportInitialize)(txtFrameDuration.Properties)).BeginInit();
      ((ISupportInitialize)(cbEncoding.Properties)).BeginInit();
      ((ISupportInitialize)(seFps.Properties)).BeginInit();
      ((ISupportInitialize)(seGopSize.Properties)).BeginInit();
      ((ISupportInitialize)(layoutControlGroup4)).BeginInit();
      ((ISupportInitialize)(layoutControlItem23)).BeginInit();
      ((ISupportInitialize)(layoutControlItem24)).BeginInit();
      ((ISupportInitialize)(layoutControlItem25)).BeginInit();
      ((ISupportInitialize)(layoutControlItem26)).BeginInit();
      ((ISupportInitialize)(layoutControlItem27)).BeginInit();
      ((ISupportInitialize)(layoutControlItem28)).BeginInit();
      ((ISupportInitialize)(layoutControlItem29)).BeginInit();
      ((ISupportInitialize)(layoutControlItem30)).BeginInit();
      ((ISupportInitialize)(layoutFrameRateWatchdog)).BeginInit();
      ((ISupportInitialize)(layoutControlItem3)).BeginInit();
      ((ISupportInitialize)(layoutControlItem4)).BeginInit();
      ((ISupportInitialize)(layoutControlItem7)).BeginInit();
      ((ISupportInitialize)(layoutControlItem8)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem6)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem7)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem8)).BeginInit();
      contentContainerBitrate.SuspendLayout();
      ((ISupportInitialize)(layoutBitrateContol)).BeginInit();
      layoutBitrateContol.SuspendLayout();
      ((ISupportInitialize)(rgBitrateControl.Properties)).BeginInit();
      ((ISupportInitialize)(cbBitratePriority.Properties)).BeginInit();
      ((ISupportInitialize)(seBitrate.Properties)).BeginInit();
      ((ISupportInitialize)(layoutControlGroup5)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem12)).BeginInit();
      ((ISupportInitialize)(layoutItemBitrate1)).BeginInit();
      ((ISupportInitialize)(layoutItemBitrate3)).BeginInit();
      ((ISupportInitialize)(layoutItemBitrate2)).BeginInit();
      ((ISupportInitialize)(layoutItemBitrate4)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem11)).BeginInit();
      ((ISupportInitialize)(layoutControlItem33)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem10)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem13)).BeginInit();
      contentContainerNetwork.SuspendLayout();
      ((ISupportInitialize)(layoutNetwork)).BeginInit();
      layoutNetwork.SuspendLayout();
      ((ISupportInitialize)(cbCamera.Properties)).BeginInit();
      ((ISupportInitialize)(txtTitle.Properties)).BeginInit();
      ((ISupportInitialize)(cbTransportProtocol.Properties)).BeginInit();
      ((ISupportInitialize)(chkShowText.Properties)).BeginInit();
      ((ISupportInitialize)(seTimeout.Properties)).BeginInit();
      ((ISupportInitialize)(layoutControlGroup2)).BeginInit();
      ((ISupportInitialize)(layoutControlItem9)).BeginInit();
      ((ISupportInitialize)(layoutControlItem10)).BeginInit();
      ((ISupportInitialize)(layoutControlItem11)).BeginInit();
      ((ISupportInitialize)(layoutControlItem12)).BeginInit();
      ((ISupportInitialize)(layoutControlItem13)).BeginInit();
      ((ISupportInitialize)(layoutControlItem14)).BeginInit();
      ((ISupportInitialize)(layoutControlItem15)).BeginInit();
      ((ISupportInitialize)(layoutControlItem16)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem3)).BeginInit();
      ((ISupportInitialize)(emptySpaceItem5)).BeginInit();
      SuspendLayout();
      // 
      // groupcontrol
      // 
      groupcontrol.Controls.Add(contentContainerCamInfo);
      groupcontrol.Controls.Add(contentContainerImageAppearance);
      groupcontrol.Controls.Add(contentContainerVideoStream);
      groupcontrol.Controls.Add(contentContainerBitrate);
      groupcontrol.Controls.Add(contentContainerNetwork);
      resources.ApplyResources(groupcontrol, "groupcontrol");
      groupcontrol.Elements.AddRange(new AccordionControlElement[] { groupSettings });
      groupcontrol.ExpandElementMode = ExpandElementMode.Multiple;
      groupcontrol.Name = "groupcontrol";
      groupcontrol.ShowGroupExpandButtons = false;
      // 
      // contentContainerCamInfo
      // 
      contentContainerCamInfo.Appearance.BackColor = ((Color)(resources.GetObject("contentContainerCamInfo.Appearance.BackColor")));
      contentContainerCamInfo.Appearance.Options.UseBackColor = true;
      contentContainerCamInfo.Controls.Add(layoutInfo);
      contentContainerCamInfo.Name = "contentContainerCamInfo";
      resources.ApplyResources(contentContainerCamInfo, "contentContainerCamInfo");
      // 
      // layoutInfo
      // 
      layoutInfo.AllowCustomization = false;
      layoutInfo.Controls.Add(lblFirmware);
      layoutInfo.Controls.Add(lblFirmwareCaption);
      layoutInfo.Controls.Add(lblModelCaption);
      layoutInfo.Controls.Add(lblModel);
      resources.ApplyResources(layoutInfo, "layoutInfo");
      layoutInfo.Name = "layoutInfo";
      layoutInfo.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(1070, 231, 250, 350);
      layoutInfo.Root = layoutControlGroup1;
      // 
      // lblFirmware
      // 
      lblFirmware.Appearance.Font = ((Font)(resources.GetObject("lblFirmware.Appearance.Font")));
      lblFirmware.Appearance.Options.UseFont = true;
      resources.ApplyResources(lblFirmware, "lblFirmware");
      lblFirmware.Name = "lblFirmware";
      lblFirmware.StyleController = layoutInfo;
      // 
      // lblFirmwareCaption
      // 
      resources.ApplyResources(lblFirmwareCaption, "lblFirmwareCaption");
      lblFirmwareCaption.Name = "lblFirmwareCaption";
      lblFirmwareCaption.StyleController = layoutInfo;
      // 
      // lblModelCaption
      // 
      resources.ApplyResources(lblModelCaption, "lblModelCaption");
      lblModelCaption.Name = "lblModelCaption";
      lblModelCaption.StyleController = layoutInfo;
      // 
      // lblModel
      // 
      lblModel.Appearance.Font = ((Font)(resources.GetObject("lblModel.Appearance.Font")));
      lblModel.Appearance.Options.UseFont = true;
      resources.ApplyResources(lblModel, "lblModel");
      lblModel.Name = "lblModel";
      lblModel.StyleController = layoutInfo;
      // 
      // layoutControlGroup1
      // 
      layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      layoutControlGroup1.GroupBordersVisible = false;
      layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem1,
            layoutControlItem2,
            layoutControlItem5,
            layoutControlItem6,
            emptySpaceItem1,
            emptySpaceItem2});
      layoutControlGroup1.Location = new Point(0, 0);
      layoutControlGroup1.Name = "Root";
      layoutControlGroup1.Size = new Size(850, 71);
      layoutControlGroup1.TextVisible = false;
      // 
      // layoutControlItem1
      // 
      layoutControlItem1.Control = lblModelCaption;
      layoutControlItem1.Location = new Point(0, 0);
      layoutControlItem1.Name = "layoutControlItem1";
      layoutControlItem1.Size = new Size(52, 17);
      layoutControlItem1.TextSize = new Size(0, 0);
      layoutControlItem1.TextVisible = false;
      // 
      // layoutControlItem2
      // 
      layoutControlItem2.Control = lblModel;
      layoutControlItem2.Location = new Point(52, 0);
      layoutControlItem2.Name = "layoutControlItem2";
      layoutControlItem2.Size = new Size(79, 17);
      layoutControlItem2.TextSize = new Size(0, 0);
      layoutControlItem2.TextVisible = false;
      // 
      // layoutControlItem5
      // 
      layoutControlItem5.Control = lblFirmwareCaption;
      layoutControlItem5.Location = new Point(0, 17);
      layoutControlItem5.Name = "layoutControlItem5";
      layoutControlItem5.Size = new Size(52, 34);
      layoutControlItem5.TextSize = new Size(0, 0);
      layoutControlItem5.TextVisible = false;
      // 
      // layoutControlItem6
      // 
      layoutControlItem6.Control = lblFirmware;
      layoutControlItem6.Location = new Point(52, 17);
      layoutControlItem6.Name = "layoutControlItem6";
      layoutControlItem6.Size = new Size(79, 34);
      layoutControlItem6.TextSize = new Size(0, 0);
      layoutControlItem6.TextVisible = false;
      // 
      // emptySpaceItem1
      // 
      emptySpaceItem1.AllowHotTrack = false;
      emptySpaceItem1.Location = new Point(131, 0);
      emptySpaceItem1.MaxSize = new Size(26, 51);
      emptySpaceItem1.MinSize = new Size(26, 51);
      emptySpaceItem1.Name = "emptySpaceItem1";
      emptySpaceItem1.Size = new Size(26, 51);
      emptySpaceItem1.SizeConstraintsType = SizeConstraintsType.Custom;
      emptySpaceItem1.TextSize = new Size(0, 0);
      // 
      // emptySpaceItem2
      // 
      emptySpaceItem2.AllowHotTrack = false;
      emptySpaceItem2.Location = new Point(157, 0);
      emptySpaceItem2.MinSize = new Size(104, 24);
      emptySpaceItem2.Name = "emptySpaceItem2";
      emptySpaceItem2.Size = new Size(673, 51);
      emptySpaceItem2.SizeConstraintsType = SizeConstraintsType.Custom;
      emptySpaceItem2.TextSize = new Size(0, 0);
      // 
      // contentContainerImageAppearance
      // 
      contentContainerImageAppearance.AlwaysScrollActiveControlIntoView = false;
      contentContainerImageAppearance.Appearance.BackColor = ((Color)(resources.GetObject("contentContainerImageAppearance.Appearance.BackColor")));
      contentContainerImageAppearance.Appearance.Options.UseBackColor = true;
      contentContainerImageAppearance.Controls.Add(layoutImageAppearance);
      contentContainerImageAppearance.Name = "contentContainerImageAppearance";
      resources.ApplyResources(contentContainerImageAppearance, "contentContainerImageAppearance");
      // 
      // layoutImageAppearance
      // 
      layoutImageAppearance.AllowCustomization = false;
      layoutImageAppearance.Controls.Add(cbRotation);
      layoutImageAppearance.Controls.Add(seCompression);
      layoutImageAppearance.Controls.Add(cbResolution);
      layoutImageAppearance.Controls.Add(lblResolutionCaption);
      layoutImageAppearance.Controls.Add(lblCompressionCaption);
      layoutImageAppearance.Controls.Add(lblRotationCaption);
      resources.ApplyResources(layoutImageAppearance, "layoutImageAppearance");
      layoutImageAppearance.Name = "layoutImageAppearance";
      layoutImageAppearance.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(1070, 341, 250, 350);
      layoutImageAppearance.Root = layoutControlGroup3;
      // 
      // cbRotation
      // 
      resources.ApplyResources(cbRotation, "cbRotation");
      cbRotation.Name = "cbRotation";
      cbRotation.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("cbRotation.Properties.Buttons"))))});
      cbRotation.Properties.NullText = resources.GetString("cbRotation.Properties.NullText");
      cbRotation.Properties.ShowHeader = false;
      cbRotation.StyleController = layoutImageAppearance;
      // 
      // seCompression
      // 
      resources.ApplyResources(seCompression, "seCompression");
      seCompression.Name = "seCompression";
      seCompression.Properties.Appearance.Options.UseTextOptions = true;
      seCompression.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      seCompression.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("seCompression.Properties.Buttons"))))});
      seCompression.Properties.Increment = new decimal(new int[] { 10, 0, 0, 0 });
      seCompression.Properties.IsFloatValue = false;
      seCompression.Properties.Mask.EditMask = resources.GetString("seCompression.Properties.Mask.EditMask");
      seCompression.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seCompression.Properties.Mask.UseMaskAsDisplayFormat")));
      seCompression.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
      seCompression.StyleController = layoutImageAppearance;
      // 
      // cbResolution
      // 
      resources.ApplyResources(cbResolution, "cbResolution");
      cbResolution.Name = "cbResolution";
      cbResolution.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("cbResolution.Properties.Buttons"))))});
      cbResolution.Properties.NullText = resources.GetString("cbResolution.Properties.NullText");
      cbResolution.Properties.ShowHeader = false;
      cbResolution.StyleController = layoutImageAppearance;
      // 
      // lblResolutionCaption
      // 
      resources.ApplyResources(lblResolutionCaption, "lblResolutionCaption");
      lblResolutionCaption.Name = "lblResolutionCaption";
      lblResolutionCaption.StyleController = layoutImageAppearance;
      // 
      // lblCompressionCaption
      // 
      resources.ApplyResources(lblCompressionCaption, "lblCompressionCaption");
      lblCompressionCaption.Name = "lblCompressionCaption";
      lblCompressionCaption.StyleController = layoutImageAppearance;
      // 
      // lblRotationCaption
      // 
      resources.ApplyResources(lblRotationCaption, "lblRotationCaption");
      lblRotationCaption.Name = "lblRotationCaption";
      lblRotationCaption.StyleController = layoutImageAppearance;
      // 
      // layoutControlGroup3
      // 
      layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      layoutControlGroup3.GroupBordersVisible = false;
      layoutControlGroup3.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem17,
            layoutControlItem18,
            layoutControlItem19,
            layoutControlItem20,
            layoutControlItem21,
            layoutControlItem22,
            emptySpaceItem4,
            emptySpaceItem14,
            emptySpaceItem15});
      layoutControlGroup3.Location = new Point(0, 0);
      layoutControlGroup3.Name = "Root";
      layoutControlGroup3.Size = new Size(850, 116);
      layoutControlGroup3.TextVisible = false;
      // 
      // layoutControlItem17
      // 
      layoutControlItem17.Control = lblResolutionCaption;
      layoutControlItem17.Location = new Point(0, 0);
      layoutControlItem17.Name = "layoutControlItem17";
      layoutControlItem17.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutControlItem17.Size = new Size(75, 24);
      layoutControlItem17.TextSize = new Size(0, 0);
      layoutControlItem17.TextVisible = false;
      // 
      // layoutControlItem18
      // 
      layoutControlItem18.Control = cbResolution;
      layoutControlItem18.Location = new Point(75, 0);
      layoutControlItem18.MinSize = new Size(54, 24);
      layoutControlItem18.Name = "layoutControlItem18";
      layoutControlItem18.Size = new Size(126, 24);
      layoutControlItem18.SizeConstraintsType = SizeConstraintsType.Custom;
      layoutControlItem18.TextSize = new Size(0, 0);
      layoutControlItem18.TextVisible = false;
      // 
      // layoutControlItem19
      // 
      layoutControlItem19.Control = lblRotationCaption;
      layoutControlItem19.Location = new Point(0, 24);
      layoutControlItem19.Name = "layoutControlItem19";
      layoutControlItem19.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutControlItem19.Size = new Size(75, 24);
      layoutControlItem19.TextSize = new Size(0, 0);
      layoutControlItem19.TextVisible = false;
      // 
      // layoutControlItem20
      // 
      layoutControlItem20.Control = lblCompressionCaption;
      layoutControlItem20.Location = new Point(0, 48);
      layoutControlItem20.Name = "layoutControlItem20";
      layoutControlItem20.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
      layoutControlItem20.Size = new Size(75, 24);
      layoutControlItem20.TextSize = new Size(0, 0);
      layoutControlItem20.TextVisible = false;
      // 
      // layoutControlItem21
      // 
      layoutControlItem21.Control = cbRotation;
      layoutControlItem21.Location = new Point(75, 24);
      layoutControlItem21.MaxSize = new Size(126, 24);
      layoutControlItem21.MinSize = new Size(126, 24);
      layoutControlItem21.Name = "layoutControlItem21";
      layoutControlItem21.Size = new Size(126, 24);
      layoutControlItem21.SizeConstraintsType = SizeConstraintsType.Custom;
      layoutControlItem21.TextSize = new Size(0, 0);
      layoutControlItem21.TextVisible = false;
      // 
      // layoutControlItem22
      // 
      layoutControlItem22.Control = seCompression;
      layoutControlItem22.Location = new Point(75, 48);
      layoutControlItem22.MinSize = new Size(54, 24);
      layoutControlItem22.Name = "layoutControlItem22";
      layoutControlItem22.Size = new Size(75, 24);
      layoutControlItem22.SizeConstraintsType = SizeConstraintsType.Custom;
      layoutControlItem22.TextSize = new Size(0, 0);
      layoutControlItem22.TextVisible = false;
      // 
      // emptySpaceItem4
      // 
      emptySpaceItem4.AllowHotTrack = false;
      emptySpaceItem4.Location = new Point(201, 0);
      emptySpaceItem4.MinSize = new Size(104, 24);
      emptySpaceItem4.Name = "emptySpaceItem4";
      emptySpaceItem4.Size = new Size(629, 72);
      emptySpaceItem4.SizeConstraintsType = SizeConstraintsType.Custom;
      emptySpaceItem4.TextSize = new Size(0, 0);
      // 
      // emptySpaceItem14
      // 
      emptySpaceItem14.AllowHotTrack = false;
      emptySpaceItem14.Location = new Point(0, 72);
      emptySpaceItem14.Name = "emptySpaceItem14";
      emptySpaceItem14.Size = new Size(830, 24);
      emptySpaceItem14.TextSize = new Size(0, 0);
      // 
      // emptySpaceItem15
      // 
      emptySpaceItem15.AllowHotTrack = false;
      emptySpaceItem15.Location = new Point(150, 48);
      emptySpaceItem15.Name = "emptySpaceItem15";
      emptySpaceItem15.Size = new Size(51, 24);
      emptySpaceItem15.TextSize = new Size(0, 0);
      // 
      // contentContainerVideoStream
      // 
      contentContainerVideoStream.Appearance.BackColor = ((Color)(resources.GetObject("contentContainerVideoStream.Appearance.BackColor")));
      contentContainerVideoStream.Appearance.Options.UseBackColor = true;
      contentContainerVideoStream.Controls.Add(layoutVideoStream);
      contentContainerVideoStream.Name = "contentContainerVideoStream";
      resources.ApplyResources(contentContainerVideoStream, "contentContainerVideoStream");
      // 
      // layoutVideoStream
      // 
      layoutVideoStream.AllowCustomization = false;
      layoutVideoStream.Controls.Add(seThreshold);
      layoutVideoStream.Controls.Add(labelControl4);
      layoutVideoStream.Controls.Add(labelControl3);
      layoutVideoStream.Controls.Add(seInterval);
      layoutVideoStream.Controls.Add(ckFrameRateWatchdog);
      layoutVideoStream.Controls.Add(txtFrameDuration);
      layoutVideoStream.Controls.Add(cbEncoding);
      layoutVideoStream.Controls.Add(lblEncodingCaption);
      layoutVideoStream.Controls.Add(lblFrameDurationCaption);
      layoutVideoStream.Controls.Add(seFps);
      layoutVideoStream.Controls.Add(seGopSize);
      layoutVideoStream.Controls.Add(lblFramerateCaption);
      layoutVideoStream.Controls.Add(lblGopSizeCaption);
      resources.ApplyResources(layoutVideoStream, "layoutVideoStream");
      layoutVideoStream.Name = "layoutVideoStream";
      layoutVideoStream.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(1070, 173, 250, 350);
      layoutVideoStream.Root = layoutControlGroup4;
      // 
      // seThreshold
      // 
      resources.ApplyResources(seThreshold, "seThreshold");
      seThreshold.Name = "seThreshold";
      seThreshold.Properties.Appearance.Options.UseTextOptions = true;
      seThreshold.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      seThreshold.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("seThreshold.Properties.Buttons"))))});
      seThreshold.Properties.Increment = new decimal(new int[] { 5, 0, 0, 0 });
      seThreshold.Properties.IsFloatValue = false;
      seThreshold.Properties.Mask.EditMask = resources.GetString("seThreshold.Properties.Mask.EditMask");
      seThreshold.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seThreshold.Properties.Mask.UseMaskAsDisplayFormat")));
      seThreshold.Properties.MaxValue = new decimal(new int[] { 95, 0, 0, 0 });
      seThreshold.Properties.MinValue = new decimal(new int[] { 5, 0, 0, 0 });
      seThreshold.StyleController = layoutVideoStream;
      // 
      // labelControl4
      // 
      resources.ApplyResources(labelControl4, "labelControl4");
      labelControl4.Name = "labelControl4";
      labelControl4.StyleController = layoutVideoStream;
      // 
      // labelControl3
      // 
      resources.ApplyResources(labelControl3, "labelControl3");
      labelControl3.Name = "labelControl3";
      labelControl3.StyleController = layoutVideoStream;
      // 
      // seInterval
      // 
      resources.ApplyResources(seInterval, "seInterval");
      seInterval.Name = "seInterval";
      seInterval.Properties.Appearance.Options.UseTextOptions = true;
      seInterval.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      seInterval.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("seInterval.Properties.Buttons"))))});
      seInterval.Properties.IsFloatValue = false;
      seInterval.Properties.Mask.EditMask = resources.GetString("seInterval.Properties.Mask.EditMask");
      seInterval.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seInterval.Properties.Mask.UseMaskAsDisplayFormat")));
      seInterval.Properties.MaxValue = new decimal(new int[] { 10, 0, 0, 0 });
      seInterval.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
      seInterval.StyleController = layoutVideoStream;
      // 
      // ckFrameRateWatchdog
      // 
      ckFrameRateWatchdog.AutoSizeInLayoutControl = true;
      resources.ApplyResources(ckFrameRateWatchdog, "ckFrameRateWatchdog");
      ckFrameRateWatchdog.Name = "ckFrameRateWatchdog";
      ckFrameRateWatchdog.Properties.Caption = resources.GetString("ckFrameRateWatchdog.Properties.Caption");
      ckFrameRateWatchdog.Properties.HotTrackWhenReadOnly = false;
      ckFrameRateWatchdog.StyleController = layoutVideoStream;
      // 
      // txtFrameDuration
      // 
      resources.ApplyResources(txtFrameDuration, "txtFrameDuration");
      txtFrameDuration.Name = "txtFrameDuration";
      txtFrameDuration.StyleController = layoutVideoStream;
      // 
      // cbEncoding
      // 
      resources.ApplyResources(cbEncoding, "cbEncoding");
      cbEncoding.Name = "cbEncoding";
      cbEncoding.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("cbEncoding.Properties.Buttons"))))});
      cbEncoding.Properties.NullText = resources.GetString("cbEncoding.Properties.NullText");
      cbEncoding.Properties.ShowHeader = false;
      cbEncoding.StyleController = layoutVideoStream;
      // 
      // lblEncodingCaption
      // 
      resources.ApplyResources(lblEncodingCaption, "lblEncodingCaption");
      lblEncodingCaption.Name = "lblEncodingCaption";
      lblEncodingCaption.StyleController = layoutVideoStream;
      // 
      // lblFrameDurationCaption
      // 
      resources.ApplyResources(lblFrameDurationCaption, "lblFrameDurationCaption");
      lblFrameDurationCaption.Name = "lblFrameDurationCaption";
      lblFrameDurationCaption.StyleController = layoutVideoStream;
      // 
      // seFps
      // 
      resources.ApplyResources(seFps, "seFps");
      seFps.Name = "seFps";
      seFps.Properties.Appearance.Options.UseTextOptions = true;
      seFps.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      seFps.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("seFps.Properties.Buttons"))))});
      seFps.Properties.IsFloatValue = false;
      seFps.Properties.Mask.EditMask = resources.GetString("seFps.Properties.Mask.EditMask");
      seFps.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seFps.Properties.Mask.UseMaskAsDisplayFormat")));
      seFps.Properties.MaxValue = new decimal(new int[] { 120, 0, 0, 0 });
      seFps.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
      seFps.StyleController = layoutVideoStream;
      // 
      // seGopSize
      // 
      resources.ApplyResources(seGopSize, "seGopSize");
      seGopSize.Name = "seGopSize";
      seGopSize.Properties.Appearance.Options.UseTextOptions = true;
      seGopSize.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      seGopSize.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("seGopSize.Properties.Buttons"))))});
      seGopSize.Properties.IsFloatValue = false;
      seGopSize.Properties.Mask.EditMask = resources.GetString("seGopSize.Properties.Mask.EditMask");
      seGopSize.Properties.MaxValue = new decimal(new int[] { 200, 0, 0, 0 });
      seGopSize.Properties.MinValue = new decimal(new int[] { 5, 0, 0, 0 });
      seGopSize.StyleController = layoutVideoStream;
      // 
      // lblFramerateCaption
      // 
      resources.ApplyResources(lblFramerateCaption, "lblFramerateCaption");
      lblFramerateCaption.Name = "lblFramerateCaption";
      lblFramerateCaption.StyleController = layoutVideoStream;
      // 
      // lblGopSizeCaption
      // 
      resources.ApplyResources(lblGopSizeCaption, "lblGopSizeCaption");
      lblGopSizeCaption.Name = "lblGopSizeCaption";
      lblGopSizeCaption.StyleController = layoutVideoStream;
      // 
      // layoutControlGroup4
      // 
      layoutControlGroup4.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      layoutControlGroup4.GroupBordersVisible = false;
      layoutControlGroup4.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem23,
            layoutControlItem24,
            layoutControlItem25,
            layoutControlItem26,
            layoutControlItem27,
            layoutControlItem28,
            layoutControlItem29,
            layoutControlItem30,
            layoutFrameRateWatchdog,
            layoutControlItem3,
            layoutControlItem4,
            layoutControlItem7,
            layoutControlItem8,
            emptySpaceItem6,
            emptySpaceItem7,
            emptySpaceItem8});
      layoutControlGroup4.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
      layoutControlGroup4.Location = new Point(0, 0);
      layoutControlGroup4.Name = "Root";
      columnDefinition1.SizeType = SizeType.AutoSize;
      columnDefinition1.Width = 105D;
      columnDefinition2.SizeType = SizeType.AutoSize;
      columnDefinition2.Width = 93D;
      columnDefinition3.SizeType = SizeType.AutoSize;
      columnDefinition3.Width = 81D;
      columnDefinition4.SizeType = SizeType.AutoSize;
      columnDefinition4.Width = 104D;
      columnDefinition5.SizeType = SizeType.AutoSize;
      columnDefinition5.Width = 430D;
      layoutControlGroup4.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3,
            columnDefinition4,
            columnDefinition5});
      rowDefinition1.Height = 24D;
      rowDefinition1.SizeType = SizeType.AutoSize;
      rowDefinition2.Height = 24D;
      rowDefinition2.SizeType = SizeType.AutoSize;
      rowDefinition3.Height = 24D;
      rowDefinition3.SizeType = SizeType.AutoSize;
      rowDefinition4.Height = 23D;
      rowDefinition4.SizeType = SizeType.AutoSize;
      rowDefinition5.Height = 24D;
      rowDefinition5.SizeType = SizeType.AutoSize;
      rowDefinition6.Height = 24D;
      rowDefinition6.SizeType = SizeType.AutoSize;
      layoutControlGroup4.OptionsTableLayoutGroup.RowDefinitions.AddRange(new RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3,
            rowDefinition4,
            rowDefinition5,
            rowDefinition6});
      layoutControlGroup4.Size = new Size(833, 163);
      layoutControlGroup4.TextVisible = false;
      // 
      // layoutControlItem23
      // 
      layoutControlItem23.Control = lblEncodingCaption;
      layoutControlItem23.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem23.Location = new Point(0, 0);
      layoutControlItem23.Name = "layoutControlItem23";
      layoutControlItem23.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutControlItem23.Size = new Size(105, 24);
      layoutControlItem23.TextSize = new Size(0, 0);
      layoutControlItem23.TextVisible = false;
      layoutControlItem23.TrimClientAreaToControl = false;
      // 
      // layoutControlItem24
      // 
      layoutControlItem24.Control = cbEncoding;
      layoutControlItem24.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem24.Location = new Point(105, 0);
      layoutControlItem24.Name = "layoutControlItem24";
      layoutControlItem24.OptionsTableLayoutItem.ColumnIndex = 1;
      layoutControlItem24.Size = new Size(93, 24);
      layoutControlItem24.TextSize = new Size(0, 0);
      layoutControlItem24.TextVisible = false;
      layoutControlItem24.TrimClientAreaToControl = false;
      // 
      // layoutControlItem25
      // 
      layoutControlItem25.Control = lblGopSizeCaption;
      layoutControlItem25.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem25.Location = new Point(0, 24);
      layoutControlItem25.Name = "layoutControlItem25";
      layoutControlItem25.OptionsTableLayoutItem.RowIndex = 1;
      layoutControlItem25.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutControlItem25.Size = new Size(105, 24);
      layoutControlItem25.TextSize = new Size(0, 0);
      layoutControlItem25.TextVisible = false;
      layoutControlItem25.TrimClientAreaToControl = false;
      // 
      // layoutControlItem26
      // 
      layoutControlItem26.Control = seGopSize;
      layoutControlItem26.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem26.Location = new Point(105, 24);
      layoutControlItem26.Name = "layoutControlItem26";
      layoutControlItem26.OptionsTableLayoutItem.ColumnIndex = 1;
      layoutControlItem26.OptionsTableLayoutItem.RowIndex = 1;
      layoutControlItem26.Size = new Size(93, 24);
      layoutControlItem26.TextSize = new Size(0, 0);
      layoutControlItem26.TextVisible = false;
      layoutControlItem26.TrimClientAreaToControl = false;
      // 
      // layoutControlItem27
      // 
      layoutControlItem27.Control = lblFramerateCaption;
      layoutControlItem27.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem27.Location = new Point(0, 48);
      layoutControlItem27.Name = "layoutControlItem27";
      layoutControlItem27.OptionsTableLayoutItem.RowIndex = 2;
      layoutControlItem27.Size = new Size(105, 24);
      layoutControlItem27.TextSize = new Size(0, 0);
      layoutControlItem27.TextVisible = false;
      layoutControlItem27.TrimClientAreaToControl = false;
      // 
      // layoutControlItem28
      // 
      layoutControlItem28.Control = seFps;
      layoutControlItem28.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem28.Location = new Point(105, 48);
      layoutControlItem28.Name = "layoutControlItem28";
      layoutControlItem28.OptionsTableLayoutItem.ColumnIndex = 1;
      layoutControlItem28.OptionsTableLayoutItem.RowIndex = 2;
      layoutControlItem28.Size = new Size(93, 24);
      layoutControlItem28.TextSize = new Size(0, 0);
      layoutControlItem28.TextVisible = false;
      layoutControlItem28.TrimClientAreaToControl = false;
      // 
      // layoutControlItem29
      // 
      layoutControlItem29.Control = lblFrameDurationCaption;
      layoutControlItem29.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem29.Location = new Point(198, 48);
      layoutControlItem29.Name = "layoutControlItem29";
      layoutControlItem29.OptionsTableLayoutItem.ColumnIndex = 2;
      layoutControlItem29.OptionsTableLayoutItem.RowIndex = 2;
      layoutControlItem29.Size = new Size(81, 24);
      layoutControlItem29.TextSize = new Size(0, 0);
      layoutControlItem29.TextVisible = false;
      layoutControlItem29.TrimClientAreaToControl = false;
      // 
      // layoutControlItem30
      // 
      layoutControlItem30.Control = txtFrameDuration;
      layoutControlItem30.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem30.Location = new Point(279, 48);
      layoutControlItem30.Name = "layoutControlItem30";
      layoutControlItem30.OptionsTableLayoutItem.ColumnIndex = 3;
      layoutControlItem30.OptionsTableLayoutItem.RowIndex = 2;
      layoutControlItem30.Size = new Size(104, 24);
      layoutControlItem30.TextSize = new Size(0, 0);
      layoutControlItem30.TextVisible = false;
      layoutControlItem30.TrimClientAreaToControl = false;
      // 
      // layoutFrameRateWatchdog
      // 
      layoutFrameRateWatchdog.Control = ckFrameRateWatchdog;
      layoutFrameRateWatchdog.ControlAlignment = ContentAlignment.MiddleLeft;
      resources.ApplyResources(layoutFrameRateWatchdog, "layoutFrameRateWatchdog");
      layoutFrameRateWatchdog.Image = Properties.Resources.information_16;
      layoutFrameRateWatchdog.ImageToTextDistance = 0;
      layoutFrameRateWatchdog.Location = new Point(0, 72);
      layoutFrameRateWatchdog.Name = "layoutFrameRateWatchdog";
      layoutFrameRateWatchdog.OptionsTableLayoutItem.ColumnSpan = 2;
      layoutFrameRateWatchdog.OptionsTableLayoutItem.RowIndex = 3;
      layoutFrameRateWatchdog.OptionsToolTip.IconImmediateToolTip = true;
      layoutFrameRateWatchdog.Size = new Size(198, 23);
      layoutFrameRateWatchdog.TextLocation = DevExpress.Utils.Locations.Right;
      layoutFrameRateWatchdog.TextSize = new Size(19, 16);
      layoutFrameRateWatchdog.TrimClientAreaToControl = false;
      // 
      // layoutControlItem3
      // 
      layoutControlItem3.Control = seInterval;
      layoutControlItem3.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem3.Location = new Point(105, 95);
      layoutControlItem3.Name = "layoutControlItem3";
      layoutControlItem3.OptionsTableLayoutItem.ColumnIndex = 1;
      layoutControlItem3.OptionsTableLayoutItem.RowIndex = 4;
      layoutControlItem3.Size = new Size(93, 24);
      layoutControlItem3.TextSize = new Size(0, 0);
      layoutControlItem3.TextVisible = false;
      layoutControlItem3.TrimClientAreaToControl = false;
      // 
      // layoutControlItem4
      // 
      layoutControlItem4.Control = labelControl3;
      layoutControlItem4.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem4.Location = new Point(0, 95);
      layoutControlItem4.Name = "layoutControlItem4";
      layoutControlItem4.OptionsTableLayoutItem.RowIndex = 4;
      layoutControlItem4.Size = new Size(105, 24);
      layoutControlItem4.TextSize = new Size(0, 0);
      layoutControlItem4.TextVisible = false;
      layoutControlItem4.TrimClientAreaToControl = false;
      // 
      // layoutControlItem7
      // 
      layoutControlItem7.Control = labelControl4;
      layoutControlItem7.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem7.Location = new Point(0, 119);
      layoutControlItem7.Name = "layoutControlItem7";
      layoutControlItem7.OptionsTableLayoutItem.RowIndex = 5;
      layoutControlItem7.Size = new Size(105, 24);
      layoutControlItem7.TextSize = new Size(0, 0);
      layoutControlItem7.TextVisible = false;
      layoutControlItem7.TrimClientAreaToControl = false;
      // 
      // layoutControlItem8
      // 
      layoutControlItem8.Control = seThreshold;
      layoutControlItem8.ControlAlignment = ContentAlignment.MiddleLeft;
      layoutControlItem8.Location = new Point(105, 119);
      layoutControlItem8.Name = "layoutControlItem8";
      layoutControlItem8.OptionsTableLayoutItem.ColumnIndex = 1;
      layoutControlItem8.OptionsTableLayoutItem.RowIndex = 5;
      layoutControlItem8.Size = new Size(93, 24);
      layoutControlItem8.TextSize = new Size(0, 0);
      layoutControlItem8.TextVisible = false;
      layoutControlItem8.TrimClientAreaToControl = false;
      // 
      // emptySpaceItem6
      // 
      emptySpaceItem6.AllowHotTrack = false;
      emptySpaceItem6.Location = new Point(198, 72);
      emptySpaceItem6.Name = "emptySpaceItem6";
      emptySpaceItem6.OptionsTableLayoutItem.ColumnIndex = 2;
      emptySpaceItem6.OptionsTableLayoutItem.ColumnSpan = 3;
      emptySpaceItem6.OptionsTableLayoutItem.RowIndex = 3;
      emptySpaceItem6.OptionsTableLayoutItem.RowSpan = 3;
      emptySpaceItem6.Size = new Size(615, 71);
      emptySpaceItem6.TextSize = new Size(0, 0);
      // 
      // emptySpaceItem7
      // 
      emptySpaceItem7.AllowHotTrack = false;
      emptySpaceItem7.Location = new Point(198, 0);
      emptySpaceItem7.Name = "emptySpaceItem7";
      emptySpaceItem7.OptionsTableLayoutItem.ColumnIndex = 2;
      emptySpaceItem7.OptionsTableLayoutItem.ColumnSpan = 3;
      emptySpaceItem7.OptionsTableLayoutItem.RowSpan = 2;
      emptySpaceItem7.Size = new Size(615, 48);
      emptySpaceItem7.TextSize = new Size(0, 0);
      // 
      // emptySpaceItem8
      // 
      emptySpaceItem8.AllowHotTrack = false;
      emptySpaceItem8.Location = new Point(383, 48);
      emptySpaceItem8.Name = "emptySpaceItem8";
      emptySpaceItem8.OptionsTableLayoutItem.ColumnIndex = 4;
      emptySpaceItem8.OptionsTableLayoutItem.RowIndex = 2;
      emptySpaceItem8.Size = new Size(430, 24);
      emptySpaceItem8.TextSize = new Size(0, 0);
      // 
      // contentContainerBitrate
      // 
      contentContainerBitrate.Appearance.BackColor = ((Color)(resources.GetObject("contentContainerBitrate.Appearance.BackColor")));
      contentContainerBitrate.Appearance.Options.UseBackColor = true;
      contentContainerBitrate.Controls.Add(layoutBitrateContol);
      contentContainerBitrate.Name = "contentContainerBitrate";
      resources.ApplyResources(contentContainerBitrate, "contentContainerBitrate");
      // 
      // layoutBitrateContol
      // 
      layoutBitrateContol.AllowCustomization = false;
      layoutBitrateContol.Controls.Add(rgBitrateControl);
      layoutBitrateContol.Controls.Add(labelControl2);
      layoutBitrateContol.Controls.Add(labelControl1);
      layoutBitrateContol.Controls.Add(cbBitratePriority);
      layoutBitrateContol.Controls.Add(seBitrate);
      resources.ApplyResources(layoutBitrateContol, "layoutBitrateContol");
      layoutBitrateContol.Name = "layoutBitrateContol";
      layoutBitrateContol.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(829, 212, 250, 350);
      layoutBitrateContol.Root = layoutControlGroup5;
      // 
      // rgBitrateControl
      // 
      resources.ApplyResources(rgBitrateControl, "rgBitrateControl");
      rgBitrateControl.Name = "rgBitrateControl";
      rgBitrateControl.Properties.BorderStyle = BorderStyles.NoBorder;
      rgBitrateControl.Properties.Items.AddRange(new RadioGroupItem[] {
            new RadioGroupItem(resources.GetObject("rgBitrateControl.Properties.Items"), resources.GetString("rgBitrateControl.Properties.Items1")),
            new RadioGroupItem(resources.GetObject("rgBitrateControl.Properties.Items2"), resources.GetString("rgBitrateControl.Properties.Items3"))});
      rgBitrateControl.Properties.ItemsLayout = RadioGroupItemsLayout.Column;
      rgBitrateControl.StyleController = layoutBitrateContol;
      // 
      // labelControl2
      // 
      resources.ApplyResources(labelControl2, "labelControl2");
      labelControl2.Name = "labelControl2";
      labelControl2.StyleController = layoutBitrateContol;
      // 
      // labelControl1
      // 
      resources.ApplyResources(labelControl1, "labelControl1");
      labelControl1.Name = "labelControl1";
      labelControl1.StyleController = layoutBitrateContol;
      // 
      // cbBitratePriority
      // 
      resources.ApplyResources(cbBitratePriority, "cbBitratePriority");
      cbBitratePriority.Name = "cbBitratePriority";
      cbBitratePriority.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("cbBitratePriority.Properties.Buttons"))))});
      cbBitratePriority.Properties.NullText = resources.GetString("cbBitratePriority.Properties.NullText");
      cbBitratePriority.Properties.ShowHeader = false;
      cbBitratePriority.StyleController = layoutBitrateContol;
      // 
      // seBitrate
      // 
      resources.ApplyResources(seBitrate, "seBitrate");
      seBitrate.Name = "seBitrate";
      seBitrate.Properties.Appearance.Options.UseTextOptions = true;
      seBitrate.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      seBitrate.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("seBitrate.Properties.Buttons"))))});
      seBitrate.Properties.Increment = new decimal(new int[] { 150, 0, 0, 0 });
      seBitrate.Properties.IsFloatValue = false;
      seBitrate.Properties.Mask.EditMask = resources.GetString("seBitrate.Properties.Mask.EditMask");
      seBitrate.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seBitrate.Properties.Mask.UseMaskAsDisplayFormat")));
      seBitrate.Properties.MaxValue = new decimal(new int[] { 9000, 0, 0, 0 });
      seBitrate.StyleController = layoutBitrateContol;
      // 
      // layoutControlGroup5
      // 
      layoutControlGroup5.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      layoutControlGroup5.GroupBordersVisible = false;
      layoutControlGroup5.Items.AddRange(new BaseLayoutItem[] {
            emptySpaceItem12,
            layoutItemBitrate1,
            layoutItemBitrate3,
            layoutItemBitrate2,
            layoutItemBitrate4,
            emptySpaceItem11,
            layoutControlItem33,
            emptySpaceItem10,
            emptySpaceItem13});
      layoutControlGroup5.Location = new Point(0, 0);
      layoutControlGroup5.Name = "Root";
      layoutControlGroup5.Size = new Size(850, 161);
      layoutControlGroup5.TextVisible = false;
      // 
      // emptySpaceItem12
      // 
      emptySpaceItem12.AllowHotTrack = false;
      emptySpaceItem12.Location = new Point(0, 76);
      emptySpaceItem12.MaxSize = new Size(699, 4);
      emptySpaceItem12.MinSize = new Size(699, 4);
      emptySpaceItem12.Name = "emptySpaceItem12";
      emptySpaceItem12.Size = new Size(830, 4);
      emptySpaceItem12.SizeConstraintsType = SizeConstraintsType.Custom;
      emptySpaceItem12.TextSize = new Size(0, 0);
      // 
      // layoutItemBitrate1
      // 
      layoutItemBitrate1.Control = labelControl1;
      layoutItemBitrate1.Location = new Point(10, 80);
      layoutItemBitrate1.Name = "layoutItemBitrate1";
      layoutItemBitrate1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutItemBitrate1.Size = new Size(77, 24);
      layoutItemBitrate1.TextSize = new Size(0, 0);
      layoutItemBitrate1.TextVisible = false;
      // 
      // layoutItemBitrate3
      // 
      layoutItemBitrate3.Control = seBitrate;
      layoutItemBitrate3.Location = new Point(87, 80);
      layoutItemBitrate3.MaxSize = new Size(95, 24);
      layoutItemBitrate3.MinSize = new Size(95, 24);
      layoutItemBitrate3.Name = "layoutItemBitrate3";
      layoutItemBitrate3.Size = new Size(95, 24);
      layoutItemBitrate3.SizeConstraintsType = SizeConstraintsType.Custom;
      layoutItemBitrate3.TextSize = new Size(0, 0);
      layoutItemBitrate3.TextVisible = false;
      // 
      // layoutItemBitrate2
      // 
      layoutItemBitrate2.Control = labelControl2;
      layoutItemBitrate2.Location = new Point(10, 104);
      layoutItemBitrate2.Name = "layoutItemBitrate2";
      layoutItemBitrate2.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutItemBitrate2.Size = new Size(77, 24);
      layoutItemBitrate2.TextSize = new Size(0, 0);
      layoutItemBitrate2.TextVisible = false;
      // 
      // layoutItemBitrate4
      // 
      layoutItemBitrate4.Control = cbBitratePriority;
      layoutItemBitrate4.Location = new Point(87, 104);
      layoutItemBitrate4.MaxSize = new Size(95, 24);
      layoutItemBitrate4.MinSize = new Size(95, 24);
      layoutItemBitrate4.Name = "layoutItemBitrate4";
      layoutItemBitrate4.Size = new Size(95, 24);
      layoutItemBitrate4.SizeConstraintsType = SizeConstraintsType.Custom;
      layoutItemBitrate4.TextSize = new Size(0, 0);
      layoutItemBitrate4.TextVisible = false;
      // 
      // emptySpaceItem11
      // 
      emptySpaceItem11.AllowHotTrack = false;
      emptySpaceItem11.Location = new Point(182, 80);
      emptySpaceItem11.MinSize = new Size(104, 24);
      emptySpaceItem11.Name = "emptySpaceItem11";
      emptySpaceItem11.Size = new Size(648, 48);
      emptySpaceItem11.SizeConstraintsType = SizeConstraintsType.Custom;
      emptySpaceItem11.TextSize = new Size(0, 0);
      // 
      // layoutControlItem33
      // 
      layoutControlItem33.Control = rgBitrateControl;
      layoutControlItem33.Location = new Point(0, 0);
      layoutControlItem33.Name = "layoutControlItem33";
      layoutControlItem33.Size = new Size(830, 76);
      layoutControlItem33.TextSize = new Size(0, 0);
      layoutControlItem33.TextVisible = false;
      // 
      // emptySpaceItem10
      // 
      emptySpaceItem10.AllowHotTrack = false;
      emptySpaceItem10.Location = new Point(0, 80);
      emptySpaceItem10.Name = "emptySpaceItem10";
      emptySpaceItem10.Size = new Size(10, 48);
      emptySpaceItem10.TextSize = new Size(0, 0);
      // 
      // emptySpaceItem13
      // 
      emptySpaceItem13.AllowHotTrack = false;
      emptySpaceItem13.Location = new Point(0, 128);
      emptySpaceItem13.Name = "emptySpaceItem13";
      emptySpaceItem13.Size = new Size(830, 13);
      emptySpaceItem13.TextSize = new Size(0, 0);
      // 
      // contentContainerNetwork
      // 
      contentContainerNetwork.Appearance.BackColor = ((Color)(resources.GetObject("contentContainerNetwork.Appearance.BackColor")));
      contentContainerNetwork.Appearance.Options.UseBackColor = true;
      contentContainerNetwork.Controls.Add(layoutNetwork);
      contentContainerNetwork.Name = "contentContainerNetwork";
      resources.ApplyResources(contentContainerNetwork, "contentContainerNetwork");
      // 
      // layoutNetwork
      // 
      layoutNetwork.AllowCustomization = false;
      layoutNetwork.Controls.Add(cbCamera);
      layoutNetwork.Controls.Add(txtTitle);
      layoutNetwork.Controls.Add(cbTransportProtocol);
      layoutNetwork.Controls.Add(chkShowText);
      layoutNetwork.Controls.Add(lblProtocol);
      layoutNetwork.Controls.Add(lblTimeoutCaption);
      layoutNetwork.Controls.Add(lblCameraCaption);
      layoutNetwork.Controls.Add(seTimeout);
      resources.ApplyResources(layoutNetwork, "layoutNetwork");
      layoutNetwork.Name = "layoutNetwork";
      layoutNetwork.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(887, 305, 250, 350);
      layoutNetwork.Root = layoutControlGroup2;
      // 
      // cbCamera
      // 
      resources.ApplyResources(cbCamera, "cbCamera");
      cbCamera.Name = "cbCamera";
      cbCamera.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("cbCamera.Properties.Buttons"))))});
      cbCamera.Properties.NullText = resources.GetString("cbCamera.Properties.NullText");
      cbCamera.Properties.ShowHeader = false;
      cbCamera.StyleController = layoutNetwork;
      // 
      // txtTitle
      // 
      resources.ApplyResources(txtTitle, "txtTitle");
      txtTitle.Name = "txtTitle";
      txtTitle.StyleController = layoutNetwork;
      // 
      // cbTransportProtocol
      // 
      resources.ApplyResources(cbTransportProtocol, "cbTransportProtocol");
      cbTransportProtocol.Name = "cbTransportProtocol";
      cbTransportProtocol.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("cbTransportProtocol.Properties.Buttons"))))});
      cbTransportProtocol.Properties.NullText = resources.GetString("cbTransportProtocol.Properties.NullText");
      cbTransportProtocol.Properties.ShowHeader = false;
      cbTransportProtocol.StyleController = layoutNetwork;
      // 
      // chkShowText
      // 
      resources.ApplyResources(chkShowText, "chkShowText");
      chkShowText.Name = "chkShowText";
      chkShowText.Properties.Caption = resources.GetString("chkShowText.Properties.Caption");
      chkShowText.Properties.HotTrackWhenReadOnly = false;
      chkShowText.StyleController = layoutNetwork;
      // 
      // lblProtocol
      // 
      resources.ApplyResources(lblProtocol, "lblProtocol");
      lblProtocol.Name = "lblProtocol";
      lblProtocol.StyleController = layoutNetwork;
      // 
      // lblTimeoutCaption
      // 
      resources.ApplyResources(lblTimeoutCaption, "lblTimeoutCaption");
      lblTimeoutCaption.Name = "lblTimeoutCaption";
      lblTimeoutCaption.StyleController = layoutNetwork;
      // 
      // lblCameraCaption
      // 
      resources.ApplyResources(lblCameraCaption, "lblCameraCaption");
      lblCameraCaption.Name = "lblCameraCaption";
      lblCameraCaption.StyleController = layoutNetwork;
      // 
      // seTimeout
      // 
      resources.ApplyResources(seTimeout, "seTimeout");
      seTimeout.Name = "seTimeout";
      seTimeout.Properties.Appearance.Options.UseTextOptions = true;
      seTimeout.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      seTimeout.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(((ButtonPredefines)(resources.GetObject("seTimeout.Properties.Buttons"))))});
      seTimeout.Properties.IsFloatValue = false;
      seTimeout.Properties.Mask.EditMask = resources.GetString("seTimeout.Properties.Mask.EditMask");
      seTimeout.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seTimeout.Properties.Mask.UseMaskAsDisplayFormat")));
      seTimeout.Properties.MaxValue = new decimal(new int[] { 30, 0, 0, 0 });
      seTimeout.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
      seTimeout.StyleController = layoutNetwork;
      // 
      // layoutControlGroup2
      // 
      layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      layoutControlGroup2.GroupBordersVisible = false;
      layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem9,
            layoutControlItem10,
            layoutControlItem11,
            layoutControlItem12,
            layoutControlItem13,
            layoutControlItem14,
            layoutControlItem15,
            layoutControlItem16,
            emptySpaceItem3,
            emptySpaceItem5});
      layoutControlGroup2.Location = new Point(0, 0);
      layoutControlGroup2.Name = "Root";
      layoutControlGroup2.Size = new Size(850, 125);
      layoutControlGroup2.TextVisible = false;
      // 
      // layoutControlItem9
      // 
      layoutControlItem9.Control = lblProtocol;
      layoutControlItem9.Location = new Point(0, 0);
      layoutControlItem9.Name = "layoutControlItem9";
      layoutControlItem9.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutControlItem9.Size = new Size(97, 24);
      layoutControlItem9.TextSize = new Size(0, 0);
      layoutControlItem9.TextVisible = false;
      // 
      // layoutControlItem10
      // 
      layoutControlItem10.Control = cbTransportProtocol;
      layoutControlItem10.Location = new Point(97, 0);
      layoutControlItem10.Name = "layoutControlItem10";
      layoutControlItem10.Size = new Size(281, 24);
      layoutControlItem10.TextSize = new Size(0, 0);
      layoutControlItem10.TextVisible = false;
      // 
      // layoutControlItem11
      // 
      layoutControlItem11.Control = lblTimeoutCaption;
      layoutControlItem11.Location = new Point(0, 24);
      layoutControlItem11.Name = "layoutControlItem11";
      layoutControlItem11.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutControlItem11.Size = new Size(97, 24);
      layoutControlItem11.TextSize = new Size(0, 0);
      layoutControlItem11.TextVisible = false;
      // 
      // layoutControlItem12
      // 
      layoutControlItem12.Control = seTimeout;
      layoutControlItem12.Location = new Point(97, 24);
      layoutControlItem12.MaxSize = new Size(72, 24);
      layoutControlItem12.MinSize = new Size(72, 24);
      layoutControlItem12.Name = "layoutControlItem12";
      layoutControlItem12.Size = new Size(72, 24);
      layoutControlItem12.SizeConstraintsType = SizeConstraintsType.Custom;
      layoutControlItem12.TextSize = new Size(0, 0);
      layoutControlItem12.TextVisible = false;
      // 
      // layoutControlItem13
      // 
      layoutControlItem13.Control = lblCameraCaption;
      layoutControlItem13.Location = new Point(0, 48);
      layoutControlItem13.Name = "layoutControlItem13";
      layoutControlItem13.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
      layoutControlItem13.Size = new Size(97, 24);
      layoutControlItem13.TextSize = new Size(0, 0);
      layoutControlItem13.TextVisible = false;
      // 
      // layoutControlItem14
      // 
      layoutControlItem14.Control = cbCamera;
      layoutControlItem14.Location = new Point(97, 48);
      layoutControlItem14.MaxSize = new Size(72, 24);
      layoutControlItem14.MinSize = new Size(72, 24);
      layoutControlItem14.Name = "layoutControlItem14";
      layoutControlItem14.Size = new Size(72, 24);
      layoutControlItem14.SizeConstraintsType = SizeConstraintsType.Custom;
      layoutControlItem14.TextSize = new Size(0, 0);
      layoutControlItem14.TextVisible = false;
      // 
      // layoutControlItem15
      // 
      layoutControlItem15.Control = chkShowText;
      layoutControlItem15.Location = new Point(0, 72);
      layoutControlItem15.Name = "layoutControlItem15";
      layoutControlItem15.Size = new Size(97, 33);
      layoutControlItem15.TextSize = new Size(0, 0);
      layoutControlItem15.TextVisible = false;
      // 
      // layoutControlItem16
      // 
      layoutControlItem16.Control = txtTitle;
      layoutControlItem16.Location = new Point(97, 72);
      layoutControlItem16.Name = "layoutControlItem16";
      layoutControlItem16.Size = new Size(281, 33);
      layoutControlItem16.TextSize = new Size(0, 0);
      layoutControlItem16.TextVisible = false;
      // 
      // emptySpaceItem3
      // 
      emptySpaceItem3.AllowHotTrack = false;
      emptySpaceItem3.Location = new Point(378, 0);
      emptySpaceItem3.Name = "emptySpaceItem3";
      emptySpaceItem3.Size = new Size(452, 105);
      emptySpaceItem3.TextSize = new Size(0, 0);
      // 
      // emptySpaceItem5
      // 
      emptySpaceItem5.AllowHotTrack = false;
      emptySpaceItem5.Location = new Point(169, 24);
      emptySpaceItem5.Name = "emptySpaceItem5";
      emptySpaceItem5.Size = new Size(209, 48);
      emptySpaceItem5.TextSize = new Size(0, 0);
      // 
      // groupSettings
      // 
      groupSettings.Elements.AddRange(new AccordionControlElement[] {
            elementCamInfo,
            elementNetwork,
            elementImageAppearance,
            elementVideoStream,
            elementBitRate});
      groupSettings.Expanded = true;
      groupSettings.HeaderVisible = false;
      groupSettings.Name = "groupSettings";
      resources.ApplyResources(groupSettings, "groupSettings");
      // 
      // elementCamInfo
      // 
      elementCamInfo.ContentContainer = contentContainerCamInfo;
      elementCamInfo.Expanded = true;
      elementCamInfo.Name = "elementCamInfo";
      elementCamInfo.Style = ElementStyle.Item;
      resources.ApplyResources(elementCamInfo, "elementCamInfo");
      // 
      // elementNetwork
      // 
      elementNetwork.ContentContainer = contentContainerNetwork;
      elementNetwork.Expanded = true;
      elementNetwork.Name = "elementNetwork";
      elementNetwork.Style = ElementStyle.Item;
      resources.ApplyResources(elementNetwork, "elementNetwork");
      // 
      // elementImageAppearance
      // 
      elementImageAppearance.ContentContainer = contentContainerImageAppearance;
      elementImageAppearance.Expanded = true;
      elementImageAppearance.Name = "elementImageAppearance";
      elementImageAppearance.Style = ElementStyle.Item;
      resources.ApplyResources(elementImageAppearance, "elementImageAppearance");
      // 
      // elementVideoStream
      // 
      elementVideoStream.ContentContainer = contentContainerVideoStream;
      elementVideoStream.Expanded = true;
      elementVideoStream.Name = "elementVideoStream";
      elementVideoStream.Style = ElementStyle.Item;
      resources.ApplyResources(elementVideoStream, "elementVideoStream");
      // 
      // elementBitRate
      // 
      elementBitRate.ContentContainer = contentContainerBitrate;
      elementBitRate.Expanded = true;
      elementBitRate.Name = "elementBitRate";
      elementBitRate.Style = ElementStyle.Item;
      resources.ApplyResources(elementBitRate, "elementBitRate");
      // 
      // AxisVideoSettingsControl
      // 
      Appearance.BackColor = ((Color)(resources.GetObject("AxisVideoSettingsControl.Appearance.BackColor")));
      Appearance.Options.UseBackColor = true;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(groupcontrol);
      Name = "AxisVideoSettingsControl";
      ((ISupportInitialize)(groupcontrol)).EndInit();
      groupcontrol.ResumeLayout(false);
      contentContainerCamInfo.ResumeLayout(false);
      ((ISupportInitialize)(layoutInfo)).EndInit();
      layoutInfo.ResumeLayout(false);
      ((ISupportInitialize)(layoutControlGroup1)).EndInit();
      ((ISupportInitialize)(layoutControlItem1)).EndInit();
      ((ISupportInitialize)(layoutControlItem2)).EndInit();
      ((ISupportInitialize)(layoutControlItem5)).EndInit();
      ((ISupportInitialize)(layoutControlItem6)).EndInit();
      ((ISupportInitialize)(emptySpaceItem1)).EndInit();
      ((ISupportInitialize)(emptySpaceItem2)).EndInit();
      contentContainerImageAppearance.ResumeLayout(false);
      ((ISupportInitialize)(layoutImageAppearance)).EndInit();
      layoutImageAppearance.ResumeLayout(false);
      ((ISupportInitialize)(cbRotation.Properties)).EndInit();
      ((ISupportInitialize)(seCompression.Properties)).EndInit();
      ((ISupportInitialize)(cbResolution.Properties)).EndInit();
      ((ISupportInitialize)(layoutControlGroup3)).EndInit();
      ((ISupportInitialize)(layoutControlItem17)).EndInit();
      ((ISupportInitialize)(layoutControlItem18)).EndInit();
      ((ISupportInitialize)(layoutControlItem19)).EndInit();
      ((ISupportInitialize)(layoutControlItem20)).EndInit();
      ((ISupportInitialize)(layoutControlItem21)).EndInit();
      ((ISupportInitialize)(layoutControlItem22)).EndInit();
      ((ISupportInitialize)(emptySpaceItem4)).EndInit();
      ((ISupportInitialize)(emptySpaceItem14)).EndInit();
      ((ISupportInitialize)(emptySpaceItem15)).EndInit();
      contentContainerVideoStream.ResumeLayout(false);
      ((ISupportInitialize)(layoutVideoStream)).EndInit();
      layoutVideoStream.ResumeLayout(false);
      ((ISupportInitialize)(seThreshold.Properties)).EndInit();
      ((ISupportInitialize)(seInterval.Properties)).EndInit();
      ((ISupportInitialize)(ckFrameRateWatchdog.Properties)).EndInit();
      ((ISupportInitialize)(txtFrameDuration.Properties)).EndInit();
      ((ISupportInitialize)(cbEncoding.Properties)).EndInit();
      ((ISupportInitialize)(seFps.Properties)).EndInit();
      ((ISupportInitialize)(seGopSize.Properties)).EndInit();
      ((ISupportInitialize)(layoutControlGroup4)).EndInit();
      ((ISupportInitialize)(layoutControlItem23)).EndInit();
      ((ISupportInitialize)(layoutControlItem24)).EndInit();
      ((ISupportInitialize)(layoutControlItem25)).EndInit();
      ((ISupportInitialize)(layoutControlItem26)).EndInit();
      ((ISupportInitialize)(layoutControlItem27)).EndInit();
      ((ISupportInitialize)(layoutControlItem28)).EndInit();
      ((ISupportInitialize)(layoutControlItem29)).EndInit();
      ((ISupportInitialize)(layoutControlItem30)).EndInit();
      ((ISupportInitialize)(layoutFrameRateWatchdog)).EndInit();
      ((ISupportInitialize)(layoutControlItem3)).EndInit();
      ((ISupportInitialize)(layoutControlItem4)).EndInit();
      ((ISupportInitialize)(layoutControlItem7)).EndInit();
      ((ISupportInitialize)(layoutControlItem8)).EndInit();
      ((ISupportInitialize)(emptySpaceItem6)).EndInit();
      ((ISupportInitialize)(emptySpaceItem7)).EndInit();
      ((ISupportInitialize)(emptySpaceItem8)).EndInit();
      contentContainerBitrate.ResumeLayout(false);
      ((ISupportInitialize)(layoutBitrateContol)).EndInit();
      layoutBitrateContol.ResumeLayout(false);
      ((ISupportInitialize)(rgBitrateControl.Properties)).EndInit();
      ((ISupportInitialize)(cbBitratePriority.Properties)).EndInit();
      ((ISupportInitialize)(seBitrate.Properties)).EndInit();
      ((ISupportInitialize)(layoutControlGroup5)).EndInit();
      ((ISupportInitialize)(emptySpaceItem12)).EndInit();
      ((ISupportInitialize)(layoutItemBitrate1)).EndInit();
      ((ISupportInitialize)(layoutItemBitrate3)).EndInit();
      ((ISupportInitialize)(layoutItemBitrate2)).EndInit();
      ((ISupportInitialize)(layoutItemBitrate4)).EndInit();
      ((ISupportInitialize)(emptySpaceItem11)).EndInit();
      ((ISupportInitialize)(layoutControlItem33)).EndInit();
      ((ISupportInitialize)(emptySpaceItem10)).EndInit();
      ((ISupportInitialize)(emptySpaceItem13)).EndInit();
      contentContainerNetwork.ResumeLayout(false);
      ((ISupportInitialize)(layoutNetwork)).EndInit();
      layoutNetwork.ResumeLayout(false);
      ((ISupportInitialize)(cbCamera.Properties)).EndInit();
      ((ISupportInitialize)(txtTitle.Properties)).EndInit();
      ((ISupportInitialize)(cbTransportProtocol.Properties)).EndInit();
      ((ISupportInitialize)(chkShowText.Properties)).EndInit();
      ((ISupportInitialize)(seTimeout.Properties)).EndInit();
      ((ISupportInitialize)(layoutControlGroup2)).EndInit();
      ((ISupportInitialize)(layoutControlItem9)).EndInit();
      ((ISupportInitialize)(layoutControlItem10)).EndInit();
      ((ISupportInitialize)(layoutControlItem11)).EndInit();
      ((ISupportInitialize)(layoutControlItem12)).EndInit();
      ((ISupportInitialize)(layoutControlItem13)).EndInit();
      ((ISupportInitialize)(layoutControlItem14)).EndInit();
      ((ISupportInitialize)(layoutControlItem15)).EndInit();
      ((ISupportInitialize)(layoutControlItem16)).EndInit();
      ((ISupportInitialize)(emptySpaceItem3)).EndInit();
      ((ISupportInitialize)(emptySpaceItem5)).EndInit();
      ResumeLayout(false);
    }

    #endregion
  }
}
