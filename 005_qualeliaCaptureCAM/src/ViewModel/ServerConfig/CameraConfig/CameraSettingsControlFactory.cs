/*
 * Caches one settings control per camera type, paired with the source, stream and display view
 * models it was built with, so repeated requests for the same type reuse the same entry.
 * CreateOrGet returns the cached entry unless its category control reports itself unavailable.
 * Otherwise it asks categoryFactory to build the control, which also fills the three view models
 * and the ref configs. Each entry routes updates, category navigation and change notifications to
 * the matching view model. Dispose releases the category factory and then every cached entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class CameraSettingsControlFactory : IDisposable
    {
        /// <summary>
        /// Keyed by camera type, with at most one entry per type.
        /// </summary>
        private Dictionary<CameraType, CamSettingsControl> _controls = new Dictionary<CameraType, CamSettingsControl>();
        private CameraSourceCategoryFactory categoryFactory = new CameraSourceCategoryFactory();

        /// <summary>
        /// Holds a control with the view models it was built from. Each config property returns
        /// null when its view model is missing.
        /// </summary>
        public class CamSettingsControl : IDisposable
        {
            private StreamPortConfig streamVm;
            private DisplaySettingsViewModel displayVm;
            private PropertyChangedEventHandler propChangedHandler;

            public ICameraConfig Control { get; private set; }
            public BaseCameraSource CamSourceVm { get; private set; }
            public CameraSourceConfig SourceConfig
            {
                get { return CamSourceVm?.CamSourceConfig; }
            }
            public CameraStreamConfig StreamConfig
            {
                get { return streamVm?.CamStreamConfig; }
            }
            public CameraDisplayConfig DisplayConfig { get { return displayVm?.CamDisplayConfig; } }

            public CamSettingsControl(ICameraConfig control, BaseCameraSource sourceVm, StreamPortConfig streamVm, DisplaySettingsViewModel displayVm)
            {
                this.Control = control;
                this.CamSourceVm = sourceVm;
                this.streamVm = streamVm;
                this.displayVm = displayVm;
            }

            /// <summary>
            /// Handlers are detached before the control is disposed. The view models themselves are
            /// not disposed here.
            /// </summary>
            public void Dispose()
            {
                DetachPropertyChangedHandler();
                if (Control != null)
                {
                    Control.Dispose();
                }
            }

            /// <summary>
            /// Updates only the view model behind the category currently shown. A streaming
            /// category updates the stream view model with camConfig, and a display category
            /// updates the display view model. Any other category updates the source, unless its
            /// type derives from BaseCameraAccessControl, which leaves the source untouched. A
            /// control that is not a CamConfigCategoryControl also updates the source.
            /// </summary>
            public void UpdateCurrentCategoryConfig(qualelia.CaptureCAM.CameraConfig camConfig)
            {
                if (Control != null)
                {
                    if (Control is CamConfigCategoryControl && ((CamConfigCategoryControl)Control).IsOfControlType<StreamingControl>())
                        streamVm?.UpdateSettings(camConfig);
                    else if (Control is CamConfigCategoryControl && ((CamConfigCategoryControl)Control).IsOfControlType<DisplayControl>())
                        displayVm?.UpdateSettings();
                    else if (CamSourceVm != null)
                    {
                        Type category;
                        if (!(Control is CamConfigCategoryControl && ((CamConfigCategoryControl)Control).TryGetControlType(out category)
                            && typeof(BaseCameraAccessControl).IsAssignableFrom(category)))
                        {
                            CamSourceVm.UpdateSettings();
                        }
                    }
                }
            }

            /// <summary>
            /// Calls UpdateSettings on each existing view model, in the order source, stream,
            /// display, whatever category is shown.
            /// </summary>
            public void UpdateConfig(qualelia.CaptureCAM.CameraConfig camConfig)
            {
                CamSourceVm?.UpdateSettings();
                streamVm?.UpdateSettings(camConfig);
                displayVm?.UpdateSettings();
            }

            /// <summary>
            /// Sets switchToNextWizardPage to true when there is no control, no categories, or the
            /// control's next or previous call returns false. False means the control handled the
            /// step within its own categories.
            /// </summary>
            public void ChangeCategory(bool isForward, int index, ShowCategoryDelegate delShowCategory, out bool switchToNextWizardPage)
            {
                // The delegate is built only when Control is set.
                Func<int, ShowCategoryDelegate, bool> showNextFunc = Control == null ? null : (isForward ? Control.ShowNextCategory : (Func<int, ShowCategoryDelegate, bool>)Control.ShowPrevCategory);
                // Short-circuiting ensures showNextFunc, which is null without a control, is never
                // called in that case.
                if (Control == null || Control.Categories == null ||
                    !(showNextFunc(index, delShowCategory)))
                {
                    switchToNextWizardPage = true;
                }
                else
                {
                    switchToNextWizardPage = false;
                }
            }

            /// <summary>
            /// Only one handler is attached at a time: any previous one is detached first, and
            /// passing null just detaches.
            /// </summary>
            public void AttachPropertyChangedHandler(PropertyChangedEventHandler handler)
            {
                DetachPropertyChangedHandler();
                propChangedHandler = handler;
                if (propChangedHandler != null)
                {
                    if (CamSourceVm != null)
                    {
                        CamSourceVm.PropertyChanged += propChangedHandler;
                        (CamSourceVm as BaseNetworkSource)?.AttachHandler(propChangedHandler);
                        (CamSourceVm as IAdditionalStreamSource)?.AttachChangeTracker(propChangedHandler);
                    }
                    if (streamVm != null)
                    {
                        streamVm.PropertyChanged += propChangedHandler;
                    }
                    if (displayVm != null)
                    {
                        displayVm.PropertyChanged += propChangedHandler;
                    }
                }
            }

            public void DetachPropertyChangedHandler()
            {
                if (propChangedHandler != null)
                {
                    if (CamSourceVm != null)
                    {
                        CamSourceVm.PropertyChanged -= propChangedHandler;
                        (CamSourceVm as IAdditionalStreamSource)?.RemoveChangeTracker(propChangedHandler);
                    }
                    if (streamVm != null)
                    {
                        streamVm.PropertyChanged -= propChangedHandler;
                    }
                    if (displayVm != null)
                    {
                        displayVm.PropertyChanged -= propChangedHandler;
                    }

                    (CamSourceVm as BaseNetworkSource)?.DetachHandler();

                    propChangedHandler = null;
                }
            }
        }

        /// <summary>
        /// The ref configs are filled only when a new entry is built; a cache hit leaves them
        /// untouched. A cached entry whose CamConfigCategoryControl has IsAvailable false is
        /// removed from the cache and rebuilt.
        /// </summary>
        public CamSettingsControl CreateOrGet(CameraType type, CameraConfigViewModel cameraVm, IFormInvoker visualcontainer, ref CameraSourceConfig sourceConfig, ref CameraStreamConfig camStreamConfig, ref CameraDisplayConfig camDisplayConfig, CancellationToken ct, bool bIsNewCamera)
        {
            CamSettingsControl res;
            if (_controls.TryGetValue(type, out res))
            {
                if (res.Control is CamConfigCategoryControl && !((CamConfigCategoryControl)res.Control).IsAvailable)
                {
                    _controls.Remove(type);
                }
                else
                {
                    return res;
                }
            }
            BaseCameraSource camSrcVm = null;
            StreamPortConfig sVm = null;
            DisplaySettingsViewModel dVm = null;
            // categoryFactory returns the control and fills the three out view models, which are
            // then wrapped together.
            var camSettingsControl = new CamSettingsControl(categoryFactory.CreateOrGet(type, cameraVm, visualcontainer, ref sourceConfig, ref camStreamConfig, ref camDisplayConfig, ct, bIsNewCamera, out camSrcVm, out sVm, out dVm), camSrcVm, sVm, dVm);
            _controls.Add(type, camSettingsControl);
            return camSettingsControl;
        }

        /// <summary>
        /// The category factory is disposed first, then each entry. An exception from one entry is
        /// ignored so the rest are still disposed, and finally the cache is emptied.
        /// </summary>
        public void Dispose()
        {
            categoryFactory.Dispose();

            foreach (var control in _controls.Values)
            {
                if (control != null)
                {
                    try
                    {
                        control.Dispose();
                    }
                    catch (Exception) {}
                }
            }
            _controls.Clear();
        }
    }
}
