/*
 * Edits a camera's replay and live stream ports through data binding to a StreamPortConfig view
 * model, inside an accordion with a main-stream section and an additional-streams section. The
 * config's ReadOnly and ReadOnlyAltStream values flow through bindings into InternalReadOnlyMain
 * and InternalReadOnlyAdd, whose setters switch the accordion elements' lock or warning display on
 * the UI thread. SourceSupportsAdditionalStreams is bound to SupportAdditionalStreaming, which
 * fills or empties the additional section with controls the config supplies and builds its
 * tooltip. Resizing or expanding sections recomputes how much height the additional section may
 * fill.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using DevExpress.XtraBars.Navigation;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    public partial class StreamingControl : BaseQualeliaDxControl, ICameraConfig
    {
        /// <summary>
        /// Not cached: each read goes straight to the view model.
        /// </summary>
        public bool ReadOnly
        {
            get { return _config.ConfigReadOnly; }
        }
        private bool bReadOnlyMain = false;
        /// <summary>
        /// The setter acts only on a real change, so repeated binding pushes of the same value do
        /// not touch the accordion element again.
        /// </summary>
        public bool InternalReadOnlyMain
        {
            get { return bReadOnlyMain; }
            set
            {
                if (bReadOnlyMain != value)
                {
                    bReadOnlyMain = value;
                    SwitchReadOnlyModeMainStream(bReadOnlyMain);
                }
            }
        }

        private bool bReadOnlyAdd = false;
        /// <summary>
        /// The current support flag is passed along so the element shows both the read-only and the
        /// unsupported state.
        /// </summary>
        public bool InternalReadOnlyAdd
        {
            get { return bReadOnlyAdd; }
            set
            {
                if (bReadOnlyAdd != value)
                {
                    bReadOnlyAdd = value;
                    SwitchReadOnlyModeAddStream(bReadOnlyAdd, _supportAdditionalStreaming);
                }
            }
        }

        /// <summary>
        /// The ViewModel
        /// </summary>
        private StreamPortConfig _config;
        /// <summary>
        /// A null view model throws at once; the order below matters, since the editors must exist
        /// before the config receives them and before bindings are attached.
        /// </summary>
        public StreamingControl(StreamPortConfig vm)
        {
            if (vm == null)
            {
                throw new Exception(@"Unreferenced StreamPortConfig passed");
            }
            else
            {
                _config = vm;
            }

            bReadOnlyAdd = false;
            bReadOnlyMain = false;

            InitializeComponent();

            // The config gets the two spin editors before any binding is added.
            _config.Init(seReplayPort, seLivePort);

            InitBinding();

            // The Tag carries the tooltip text that chkFixedLivePort_Enter reads.
            chkFixedLivePort.Tag = Properties.Resources.StreamingControl_FixedPortToolTip;

            this.accordionControlElementAdditionalStream.ReadonlyImage = Properties.Resources.sign_warning_yellow_16;
            this.accordionControlElementAdditionalStream.ReadonlyTooltipTitle = Properties.Resources.CameraConfiguration_SecondaryStreaming_WarningTitle;
            accordionControlElementMainStream.ReadonlyTooltipTitle = Properties.Resources.ServerConfiguration_ReadOnlyMode;
            accordionControlElementMainStream.ReadonlyTooltipContent = Properties.Resources.ServerConfiguration_ReadOnlyMode_Desc;


            // Forcing the field to true first makes the assignment to false always pass the
            // setter's change check, so the section starts collapsed, marked unsupported and
            // emptied of additional controls.
            _supportAdditionalStreaming = true;
            this.SupportAdditionalStreaming = false;
        }

        private void InitBinding()
        {
            // The layout's editors use their own binding context instead of the parent's.
            layout.UseLocalBindingContext = true;


            // OnPropertyChanged writes each edit back to the config as it happens, not only on
            // validation.
            seReplayPort.DataBindings.Add("Value", _config, @"ReplayPortNr", false, DataSourceUpdateMode.OnPropertyChanged);
            chkFixedLivePort.DataBindings.Add("Checked", _config, @"WithFixedLivePortNr", false, DataSourceUpdateMode.OnPropertyChanged);
            seLivePort.DataBindings.Add("Value", _config, @"LivePortNr", false, DataSourceUpdateMode.OnPropertyChanged);

            // These bindings are one-way (Never): the live port editor is enabled only while the
            // fixed-port flag is set, and the read-only state always comes from the config.
            seLivePort.DataBindings.Add("Enabled", _config, @"WithFixedLivePortNr", false, DataSourceUpdateMode.Never);
            seLivePort.DataBindings.Add("ReadOnly", _config, "ReadOnly", false, DataSourceUpdateMode.Never);
            chkFixedLivePort.DataBindings.Add("ReadOnly", _config, "ReadOnly", false, DataSourceUpdateMode.Never);
            seReplayPort.DataBindings.Add("ReadOnly", _config, "ReadOnly", false, DataSourceUpdateMode.Never);

            // Binding to this control's own properties routes config changes through the
            // change-checked setters above.
            this.DataBindings.Add("InternalReadOnlyMain", _config, "ReadOnly", false, DataSourceUpdateMode.Never);
            this.DataBindings.Add("InternalReadOnlyAdd", _config, "ReadOnlyAltStream", false, DataSourceUpdateMode.Never);

            // The constant must match the property's name, or the binding cannot find it.
            this.DataBindings.Add(SupportAdditionalStreamingPropName, _config, "SourceSupportsAdditionalStreams", false, DataSourceUpdateMode.Never);
        }

        public void RefreshEnabledBindings()
        {
            _config.RefreshEnabledBindings();
        }

        public CameraSourceCategory[] Categories
        {
            // No sub-categories exist, so null is returned.
            get { return null; }
        }

        /// <summary>
        /// Calls the callback with the same index and always reports success.
        /// </summary>
        public bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback)
        {
            if (callback != null)
                callback(catIndex);
            return true;
        }

        public bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback)
        {
            //no prev category
            return true;
        }

        public void ShowFirstCategory()
        {
            //only one category
        }


        public void RefreshAfterApply()
        {
        }

        public void ShownStateChanged(bool isShown)
        {
            //can be left empty here as there is no timer used in this configuration form
        }

        #region additional streaming

        private const string SupportAdditionalStreamingPropName = "SupportAdditionalStreaming";
        private bool _supportAdditionalStreaming;

        /// <summary>
        /// Any resize may change the height left over for the additional section.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            UpdateAdditionalHeight();
        }

        /// <summary>
        /// Subtracts every visible group header and every item header, plus the main container when
        /// it is expanded, from the accordion height. Example: accordion 400, two item headers of
        /// 30 each and an expanded main container of 121 give 400 - 60 - 121 = 219. The result can
        /// be zero or negative.
        /// </summary>
        private int CalcAdditionalControlHeight()
        {
            //Calculation using heights of ExpandedItems seems to be incorrect
            //Always just returns single group no matter if multiple are expanded

            int subHeights = 0;

            foreach (var grpInfo in accordionControl.GetViewInfo().ElementsInfo)
            {
                if (grpInfo.Element.HeaderVisible)
                    subHeights += grpInfo.HeaderBounds.Height;

                foreach (var info in grpInfo.ElementsInfo)
                {
                    //item is always shown
                    AccordionItemViewInfo itemInfo = info as AccordionItemViewInfo;
                    if (itemInfo != null)
                        subHeights += itemInfo.HeaderBounds.Height;
                }
            }

            int nPossibleHg = accordionControl.Height - subHeights;


            if (accordionControlElementMainStream.Expanded)
            {
                nPossibleHg -= accordionContentContainerMain.Height;
            }

            return nPossibleHg;
        }

        private void accordionControl_ExpandStateChanged(object sender, ExpandStateChangedEventArgs e)
        {
            UpdateAdditionalHeight();
        }

        private void UpdateAdditionalHeight()
        {
            if (SupportAdditionalStreaming)
            {
                int nPossibleHg = CalcAdditionalControlHeight();
                // Only a positive remainder is applied; otherwise the container keeps its previous
                // height.
                if (nPossibleHg > 0)
                {
                    //update height of groupb accordingly
                    this.accordeonContainerAdditionalStreams.Height = nPossibleHg;
                }
            }
        }

        /// <summary>
        /// The setter adds or removes the additional controls only on a change, but rebuilds the
        /// tooltip on every assignment, including repeated binding pushes of the same value.
        /// </summary>
        public bool SupportAdditionalStreaming
        {
            get => _supportAdditionalStreaming;
            set
            {
                if (_supportAdditionalStreaming != value)
                {
                    _supportAdditionalStreaming = value;

                    SwitchReadOnlyModeAddStream(bReadOnlyAdd, _supportAdditionalStreaming);

                    if (_supportAdditionalStreaming)
                    {
                        // Controls are stacked top to bottom: with heights 100 and 80 they land at
                        // y = 0 and y = 100.
                        if (_config.GetAdditionalControls(out Control[] ctrls))
                        {
                            var pointLoc = 0;
                            for (int i = 0; i < ctrls.Length; i++)
                            {
                                ctrls[i].Location = new Point(0, pointLoc);
                                accordeonContainerAdditionalStreams.Controls.Add(ctrls[i]);
                                pointLoc += ctrls[i].Height;
                            }
                        }
                    }
                    else
                    {
                        // Controls are removed from the container before the config disposes them.
                        accordeonContainerAdditionalStreams.Controls.Clear();
                        _config.DisposeAdditionalControls();
                    }
                }

                //maybe already supported, but not available now
                if (!bReadOnlyAdd)
                {
                    // When no messages exist, the tooltip content keeps whatever it held before.
                    var msgs = _config.AdditionalStreamNotSupportedMessages;
                    if (msgs != null && msgs.Any())
                    {
                        var sb = new StringBuilder();
                        for (int i = 0; i < msgs.Count; i++)
                        {
                            // Each message gets an enlarged bold asterisk in the accordion's
                            // markup, with a blank line between entries and none after the last:
                            // two messages give "* m1<br><br>* m2".
                            sb.AppendFormat(@"<b><size=+2>*</size></b> {0}", msgs[i]);
                            if (i < msgs.Count - 1)
                                sb.Append(@"<br><br>");
                        }

                        this.accordionControlElementAdditionalStream.ReadonlyTooltipContent = sb.ToString();
                    }
                }
                else
                {
                    // In read-only mode the generic read-only description replaces any
                    // unsupported-stream messages.
                    accordionControlElementAdditionalStream.ReadonlyTooltipContent = Properties.Resources.ServerConfiguration_ReadOnlyMode_Desc;
                }
            }

        }

        /// <summary>
        /// The config's additional controls are released along with the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _config.DisposeAdditionalControls();
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region form level helpers

        private void chkFixedLivePort_Enter(object sender, EventArgs e)
        {
            CheckEdit chk = sender as CheckEdit;

            if (chk == null) return;

            string sTip = chk.Tag as string;

            if (!String.IsNullOrEmpty(sTip))
            {
                // Shows the tip just below the checkbox (y = height + 1) for 3000 ms.
                toolTip1.Show(sTip, chk, 0, chk.Height + 1, 3000);
            }
        }

        private void chkFixedLivePort_Leave(object sender, EventArgs e)
        {
            CheckEdit chk = sender as CheckEdit;

            if (chk == null) return;

            toolTip1.Hide(chk);
        }

        #endregion

        #region internal readonly helpers

        private void SwitchReadOnlyModeMainStream(bool bActivate)
        {
            // Calls after disposal are dropped; calls from other threads are re-posted
            // asynchronously to the UI thread.
            if (this.Disposing || this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(SwitchReadOnlyModeMainStream), bActivate);
                return;
            }
            // The main element only toggles its read-only look, using the lock image and texts set
            // in the constructor.
            accordionControlElementMainStream.Readonly = bActivate;
        }

        private void SwitchReadOnlyModeAddStream(bool bReadOnly, bool bSupported)
        {
            if (this.Disposing || this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool, bool>(SwitchReadOnlyModeAddStream), bReadOnly, bSupported);
                return;
            }
            // Supported streams show the read-only title and lock icon; unsupported ones show the
            // warning title and icon.
            accordionControlElementAdditionalStream.ReadonlyTooltipTitle = bSupported ? Properties.Resources.ServerConfiguration_ReadOnlyMode
                                                                                       : Properties.Resources.CameraConfiguration_SecondaryStreaming_WarningTitle;
            accordionControlElementAdditionalStream.ReadonlyImage = bSupported ? Properties.Resources.lock_16
                : Properties.Resources.sign_warning_yellow_16;
            // The section is locked when read-only or unsupported, and expanded only when
            // supported.
            accordionControlElementAdditionalStream.Readonly = bReadOnly || !bSupported;
            accordionControlElementAdditionalStream.Expanded = bSupported;
        }

        #endregion
    }
}
