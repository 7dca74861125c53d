/*
 * Builds the camera configuration dialog's settings panels for a camera type and caches one panel
 * container per camera type. CreateOrGet returns a cached, still available container; otherwise
 * CreateCategories picks the config and source view-model types for the camera type and builds
 * that type's own panels, and CreateOrGet then appends Streaming, Display and PTZ panels and wraps
 * them all in a new CamConfigCategoryControl. Each control is built through
 * IFormInvoker.SafeInvoke, and is built directly on the calling thread when no form runs it. Null
 * or mismatched configs passed by ref are replaced, so the caller gets the new objects back.
 */
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Axis;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.HMI;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Onvif;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.PTZ;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using qualelia.CaptureCAM.Properties;
using qualelia.Capture.MachineVision;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    /// <summary>
    /// Pairs a navigation title and a panel control with the panel's position in the navigation
    /// order, and owns that control for disposal.
    /// </summary>
    public class CameraSourceCategory : IDisposable
    {
        public string CategoryTitle { get; set; }
        public Control CategoryControl { get; set; }
        public int NavigationSequence{ get; set; }

        public CameraSourceCategory(string title, Control control, int sequence)
        {
            this.CategoryTitle = title;
            this.CategoryControl = control;
            this.NavigationSequence = sequence;
        }

        /// <summary>
        /// Disposes the panel and drops the reference, so a second call finds null and does
        /// nothing; exceptions are logged through Logging.HandleSilent and not rethrown.
        /// </summary>
        public void Dispose()
        {
            try 
            {
                if (this.CategoryControl != null)
	            {
                    this.CategoryControl.Dispose();
	            }
                this.CategoryControl = null;
            }
            catch (Exception ex)
            { Logging.HandleSilent(ex, "CameraSourceCategory Dispose"); }
        }
    }

    /// <summary>
    /// Creates, caches and disposes panel containers keyed by camera type.
    /// </summary>
    public class CameraSourceCategoryFactory : IDisposable
    {
        /// <summary>
        /// Holds at most one container per camera type; an entry whose IsAvailable is false is
        /// replaced on the next CreateOrGet for that type.
        /// </summary>
        private Dictionary<CameraType, CamConfigCategoryControl> categoriesCollection = new Dictionary<CameraType, CamConfigCategoryControl>();
        private const long initNetworkSettingsTimeoutTicks = 600000000;

        /// <summary>
        /// Disposes each cached container's categories first and the container after them, then
        /// empties the cache so later calls build new containers.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in this.categoriesCollection.Values)
            {
                if (item != null)
                {
                    DisposeCategories(item.Categories);
                    item.Dispose();
                }
            }
            this.categoriesCollection.Clear();
        }

        /// <summary>
        /// Disposes each non-null category and clears its slot, so the array no longer references
        /// the disposed panels; a null array is ignored.
        /// </summary>
        private void DisposeCategories(CameraSourceCategory[] categories)
        {
            if (categories != null)
            {
                for (int i = 0; i < categories.Length; i++)
                {
                    CameraSourceCategory item = categories[i];
                    if (item != null)
                    {
                        item.Dispose();
                    }
                    categories[i] = null;
                }
            }
        }

        /// <summary>
        /// Returns the panel container for camtype, building it when the cache has no usable entry.
        /// On a cache hit the three out values are null, so only a fresh build hands back the
        /// source, stream and display view-models. The build order fixes the navigation order:
        /// type-specific panels, then Streaming, Display and PTZ.
        /// </summary>
        public CamConfigCategoryControl CreateOrGet(CameraType camtype, CameraConfigViewModel cameraVm, IFormInvoker visualcontainer, ref CameraSourceConfig sourceConfig, ref CameraStreamConfig camStreamConfig, ref CameraDisplayConfig camDisplayConfig, CancellationToken ct, bool bIsNewCamera, out BaseCameraSource config, out StreamPortConfig streamVm, out DisplaySettingsViewModel displayVm)
        {
            if (cameraVm == null)
            {
                // The camera view-model is needed to initialize configs and the view-models, so a
                // null one is rejected before the cache is read.
                throw new Exception("Unreferenced CameraConfigViewModel passed");
            }
            CamConfigCategoryControl categoryCollection = null;
            if (this.categoriesCollection.TryGetValue(camtype, out categoryCollection))
            {
                // A cached container is reused only while it reports itself available; the out
                // values carry nothing in this case.
                if(categoryCollection.IsAvailable)
                {
                    config = null;
                    streamVm = null;
                    displayVm = null;
                    return categoryCollection;
                }
                else
                {
                    // The stale entry is removed so the Add at the end of the build does not fail
                    // on a duplicate key.
                    this.categoriesCollection.Remove(camtype);
                }
            }
            // The type-specific panels come first and use sequence numbers from 0, so the shared
            // panels continue from their count; for example an Axis camera yields Access 0 and
            // Video Settings 1, so Streaming gets 2, Display 3 and PTZ 4.
            var categories = CreateCategories(camtype, cameraVm, visualcontainer, ref sourceConfig, ct, bIsNewCamera, out config);
            int seqNr = categories.Count;

            // Cancellation is checked between construction steps, so a cancelled build throws
            // before the next control is made and nothing is added to the cache.
            if (ct != CancellationToken.None) ct.ThrowIfCancellationRequested();

            // Only when the caller has no stream config is a new one created and filled by the
            // camera view-model; the new instance reaches the caller through the ref parameter.
            if (camStreamConfig == null)
            {
                camStreamConfig = new CameraStreamConfig();
                cameraVm.InitStream(ref camStreamConfig);
            }
            streamVm = new StreamPortConfig(camStreamConfig, cameraVm);
            // The source view-model is passed only as IAdditionalStreamSource; for source types
            // without that interface the as cast passes null.
            streamVm.AttachAdditionalStreamSource(config as IAdditionalStreamSource);

            if (ct != CancellationToken.None) ct.ThrowIfCancellationRequested();

            bool bRethrow = false;
            bool bFormInvokerIsOpen = false;
            StreamingControl streamCtrl = null;
            if (visualcontainer != null)
            {
                Func<StreamPortConfig, StreamingControl> func = (StreamPortConfig vm) =>
                {
                    return new StreamingControl(vm);
                };
                // SafeInvoke runs the constructor through the form invoker and reports in
                // bFormInvokerIsOpen whether the form ran it.
                streamCtrl = visualcontainer.SafeInvoke<StreamingControl>(null, func, out bRethrow, out bFormInvokerIsOpen, new object[] { streamVm });
            }
            // With no container, or a form that is not open, the control is built directly on the
            // current thread.
            if (!bFormInvokerIsOpen)
            {
                streamCtrl = new StreamingControl(streamVm);
            }
            categories.Add(new CameraSourceCategory(Resources.CameraConfiguration_Streaming, streamCtrl, seqNr++));

            if (ct != CancellationToken.None) ct.ThrowIfCancellationRequested();
            
            // Unlike the stream config, a missing display config is created with defaults and is
            // not initialized through the camera view-model.
            if (camDisplayConfig == null)
            {
                camDisplayConfig = new CameraDisplayConfig();
            }
            displayVm = new DisplaySettingsViewModel(camDisplayConfig, cameraVm);

            if (ct != CancellationToken.None) ct.ThrowIfCancellationRequested();

            // The flags are reset because they still hold the results of the streaming control's
            // SafeInvoke.
            bRethrow = false;
            bFormInvokerIsOpen = false;
            DisplayControl displayCtrl = null;
            if (visualcontainer != null)
            {
                Func<DisplaySettingsViewModel, DisplayControl> func = (DisplaySettingsViewModel vm) =>
                {
                    return new DisplayControl(vm);
                };
                displayCtrl = visualcontainer.SafeInvoke<DisplayControl>(null, func, out bRethrow, out bFormInvokerIsOpen, new object[] { displayVm });
            }
            if (!bFormInvokerIsOpen)
            {
                displayCtrl = new DisplayControl(displayVm);
            }
            categories.Add(new CameraSourceCategory(Resources.CameraConfiguration_DisplaySettings, displayCtrl, seqNr++));

            //  Create PTZ Configpanel for generic
            var ptzControl = (PTZConfigControl)CreateSourceControlSafe((vm) =>
            {
                return new PTZConfigControl(vm);
            }, 
            config, bIsNewCamera, visualcontainer);
            // The PTZ panel is appended for every camera type and is built through
            // CreateSourceControlSafe, so the source view-model's Init also runs with this
            // control.
            categories.Add(new CameraSourceCategory(Resources.PTZConfig, ptzControl, seqNr++));

            if (ct != CancellationToken.None) ct.ThrowIfCancellationRequested();

            bRethrow = false;
            bFormInvokerIsOpen = false;
            CamConfigCategoryControl control = null;
            if (visualcontainer != null)
            {
                Func<CameraSourceCategory[], bool, CamConfigCategoryControl> func = (CameraSourceCategory[] sourceCategories, bool isInWizard) =>
                {
                    return new CamConfigCategoryControl(sourceCategories, isInWizard);
                };
                // The categories are copied to an array for the container; the wizard flag comes
                // from cameraVm.IsNewCamera, not from the bIsNewCamera parameter.
                control = visualcontainer.SafeInvoke<CamConfigCategoryControl>(null, func, out bRethrow, out bFormInvokerIsOpen, new object[] { categories.ToArray(), cameraVm.IsNewCamera });
            }
            if (!bFormInvokerIsOpen)
            {
                control = new CamConfigCategoryControl(categories.ToArray(), cameraVm.IsNewCamera);
            }
            // Add is used because a missing entry, or one removed above as unavailable, means the
            // key is free at this point.
            this.categoriesCollection.Add(camtype, control);
            return control;
        }

        /// <summary>
        /// Maps the camera type to its config and source view-model types and builds that type's
        /// panels. Single-panel types use the default title; the Axis, ONVIF and RTSP types get
        /// Access and Video Settings panels. The out config is set in every case that returns.
        /// </summary>
        private List<CameraSourceCategory> CreateCategories(CameraType camtype, CameraConfigViewModel cameraVm, IFormInvoker visualcontainer, ref CameraSourceConfig sourceConfig, CancellationToken ct, bool bIsNewCamera, out BaseCameraSource config)
        {
            string genericDefaultCategory = Resources.CameraConfiguration_DefaultText;
            string networkTitleAccess = Resources.NetworkCameraConfiguration_Access;
            string networkTitleVideo = Resources.NetworkCameraConfiguration_VideoSettings;
            int seqNr = 0;
            IFormInvoker uiContainer = visualcontainer; 

            switch (camtype)
            {
                case CameraType.Picolo: {
                        // CreateSourceConfig may replace sourceConfig through the ref, so the
                        // caller sees the config that the source wraps.
                        config = CreateSourceConfig<PicoloDiligentSourceConfig, PicoloAnalogSource>(ref sourceConfig, cameraVm, ct);
                        var analogControl = (PicoloAnalogControl) CreateSourceControlSafe((vm) =>
                        {
                            return new PicoloAnalogControl((PicoloAnalogSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory>
                        {
                            { new CameraSourceCategory(genericDefaultCategory, analogControl, seqNr++) }, 
                        };
                    }
                case CameraType.Ux8: {
                        config = CreateSourceConfig<UxH264SourceConfig, UxH264AnalogSource>(ref sourceConfig, cameraVm, ct);
                        var analogControl = (UxH264AnalogControl)CreateSourceControlSafe((vm) =>
                        {
                            return new UxH264AnalogControl((UxH264AnalogSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory>
                        {
                            { new CameraSourceCategory(genericDefaultCategory, analogControl, seqNr++) }, 
                        };
                    }
                case CameraType.NetworkAxis: {
                        config = CreateSourceConfig<AxisSourceConfig, AxisSource>(ref sourceConfig, cameraVm, ct);
                        var accessControl = (BaseCameraAccessControl)CreateSourceControlSafe((vm) =>
                        {
                            return new AxisAccessControl((AxisSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        var videosetupCategoryControl = (AxisVideoSettingsControl)CreateSourceControlSafe((vm) =>
                        {
                            return new AxisVideoSettingsControl((AxisSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory>
                        {
                            { new CameraSourceCategory(networkTitleAccess, accessControl, seqNr++) },
                            { new CameraSourceCategory(networkTitleVideo, videosetupCategoryControl, seqNr++) },
                        };
                    }
                case CameraType.Gige: {
                        //  static Gigevision Camera
                        config = CreateSourceConfig<CGigECamSourceConfig, GigeVisionSource>(ref sourceConfig, cameraVm, ct);
                        var gigeCategory = (GigEVisionControl)CreateSourceControlSafe((vm) =>
                        {
                            return new GigEVisionControl((GigeVisionSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory> {
                            { new CameraSourceCategory(genericDefaultCategory, gigeCategory, seqNr++) }, 
                        };
                    }
                case CameraType.NetworkOnvif: {
                        // For ONVIF the source's loader monitor is attached to the server config
                        // view-model before its panels are created.
                        config = CreateSourceConfig<OnvifSourceConfig, OnvifSource>(ref sourceConfig, cameraVm, ct);
                        ((OnvifSource)config).AttachLoaderMonitor(cameraVm.ServerConfigVm);
                        var accessControl = (OnvifAccessControl) CreateSourceControlSafe((vm) =>
                        {
                            return new OnvifAccessControl((OnvifSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        var videosetupCategoryControl = (OnvifVideoSettingsControl) CreateSourceControlSafe((vm) =>
                        {
                            return new OnvifVideoSettingsControl((OnvifSource)vm);
                        }, config, bIsNewCamera, uiContainer);

                        return new List<CameraSourceCategory>
                        {
                            { new CameraSourceCategory(networkTitleAccess, accessControl, seqNr++) },
                            { new CameraSourceCategory(networkTitleVideo, videosetupCategoryControl, seqNr++) },
                        };
                    }
                case CameraType.NetworkRtsp: {
                        // RTSP uses the same config type as ONVIF, so an ONVIF config passes the
                        // exact type check in CreateSourceConfig and is kept as it is.
                        config = CreateSourceConfig<OnvifSourceConfig, RtspSource>(ref sourceConfig, cameraVm, ct);
                        var accessControl = (RtspAccessControl)CreateSourceControlSafe((vm) =>
                        {
                            return new RtspAccessControl((RtspSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        var videosetupCategoryControl = (RtspVideoSettingsControl)CreateSourceControlSafe((vm) =>
                        {
                            return new RtspVideoSettingsControl((RtspSource)vm);
                        }, config, bIsNewCamera, uiContainer);

                        return new List<CameraSourceCategory>
                        {
                            { new CameraSourceCategory(networkTitleAccess, accessControl, seqNr++) },
                            { new CameraSourceCategory(networkTitleVideo, videosetupCategoryControl, seqNr++) },
                        };
                    }
                case CameraType.HMI: {
                        config = CreateSourceConfig<qualelia.CaptureCAM.HMI.HMICameraConfig, HMISource>(ref sourceConfig, cameraVm, ct);
                        var hmiCategoryControl = (HMICameraControl)CreateSourceControlSafe((vm) =>
                        {
                            return new HMICameraControl((HMISource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory>
                        {
                            { new CameraSourceCategory(genericDefaultCategory,hmiCategoryControl, seqNr++) }, 
                        };
                    }
                case CameraType.MachineVision: {
                        config = CreateSourceConfig<MachineVisionSourceConfig, MachineVisionSource>(ref sourceConfig, cameraVm, ct);
                        var mvCategoryControl = (MachineVisionControl)CreateSourceControlSafe((vm) =>
                        {
                            return new MachineVisionControl((MachineVisionSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory>
                        {
                            { new CameraSourceCategory(genericDefaultCategory, mvCategoryControl, seqNr++) }, 
                        };
                    }
                case CameraType.GigeCvb: {
                        //  static Gigevision CVB-Vision Camera
                        config = CreateSourceConfig<CCvbGigECamSourceConfig, GigeVisionSource>(ref sourceConfig, cameraVm, ct);
                        var gigeCategory = (GigEVisionControl)CreateSourceControlSafe((vm) =>
                        {
                            return new GigEVisionControl((GigeVisionSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory> {
                            { new CameraSourceCategory(genericDefaultCategory, gigeCategory, seqNr++) }, 
                        };
                    }
                case CameraType.Cebus: {
                        // Cebus uses the same GigeVisionSource and GigEVisionControl pairing, with
                        // its own config type.
                        config = CreateSourceConfig<CebusGigECamSourceConfig, GigeVisionSource>(ref sourceConfig, cameraVm, ct);
                        var gigeCategory = (GigEVisionControl)CreateSourceControlSafe((vm) =>
                        {
                            return new GigEVisionControl((GigeVisionSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory> {
                            { new CameraSourceCategory(genericDefaultCategory, gigeCategory, seqNr++) }, 
                        };
                    }
                case CameraType.CebusSlave: {
                        //  static Gigevision Cebus slave Camera
                        config = CreateSourceConfig<CebusSlaveSourceConfig, GigeVisionSource>(ref sourceConfig, cameraVm, ct);
                        var gigeCategory = (GigEVisionControl)CreateSourceControlSafe((vm) =>
                        {
                            return new GigEVisionControl((GigeVisionSource)vm);
                        }, config, bIsNewCamera, uiContainer);
                        return new List<CameraSourceCategory> {
                            { new CameraSourceCategory(genericDefaultCategory, gigeCategory, seqNr++) }, 
                        };
                    }
                default:
                    // Camera types without a case here throw, and the message includes the camera
                    // type.
                    throw new Exception(String.Format("Unsupported CameraType : <<{0}>>", camtype));
            }
        }

        /// <summary>
        /// Reuses the caller's config only when its runtime type is exactly TI, so a subclass of TI
        /// is also replaced. A new TI is written back through the ref. The source view-model is
        /// then built by reflection around that config and linked to the camera view-model.
        /// </summary>
        private BaseCameraSource CreateSourceConfig<TI, TO>(ref CameraSourceConfig config, CameraConfigViewModel cameraVm, CancellationToken ct) where TI : CameraSourceConfig, new() where TO : BaseCameraSource
        {
            if (config == null || config.GetType() != typeof(TI))
            {
                config = new TI();
                // Only config types that implement IAnalogSource get their initial values from the
                // camera view-model; other new configs keep the defaults of their constructor.
                if (typeof(IAnalogSource).IsAssignableFrom(typeof(TI)))
                {
                    cameraVm.InitAnalogSource(ref config);
                }
            }
            BaseCameraSource vm = null;
            try
            {
                // A missing matching constructor and an exception thrown inside the constructor
                // both end up in this catch, so the wrapped message is the same in either case and
                // the inner exception tells them apart.
                vm = (BaseCameraSource)Activator.CreateInstance(typeof(TO), new object[] { config });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("The type {0} does not provide a constructor which accepts CameraSourceConfig", typeof(TO).Name), ex);
            }
            // CamConfigVm is set after construction, so TO's constructor cannot read it.
            vm.CamConfigVm = cameraVm;
   
            return vm;
        }

        /// <summary>
        /// Asks the form invoker to run CreateSourceControl, so the creator and the view-model's
        /// Init run on the form's thread when the form is open; otherwise the same work runs
        /// directly on the calling thread.
        /// </summary>
        private Control CreateSourceControlSafe(Func<BaseCameraSource, Control> creator, BaseCameraSource vm, bool bIsNewCamera, IFormInvoker visualcontainer)
        {
            bool bRethrow = false;
            bool bFormInvokerIsOpen = false;
            Control ctrl = null;
            Func<Func<BaseCameraSource, Control>, BaseCameraSource, bool, Control> createctrl = CreateSourceControl;
            ctrl = visualcontainer.SafeInvoke<Control>(null, createctrl, out bRethrow, out bFormInvokerIsOpen, new object[] { creator, vm, bIsNewCamera });
            // An open form's result is returned even when it is null; the direct path is taken
            // only when the form did not run the call.
            if (bFormInvokerIsOpen) return ctrl;
            return CreateSourceControl(creator, vm, bIsNewCamera);
        }

        /// <summary>
        /// A missing creator or view-model gives a null control, and Init is not called for it.
        /// </summary>
        private Control CreateSourceControl(Func<BaseCameraSource, Control> creator, BaseCameraSource vm, bool bIsNewCamera)
        {
            if (creator == null || vm == null) return null;
            Control ctrl = creator.Invoke(vm);
            // Init binds the new control to the view-model before any settings-loaded event, so
            // handlers of that event see a bound control.
            vm.Init(ctrl, bIsNewCamera);
            // Only network sources raise the settings-loaded notification, and it is raised once
            // for each control created for them.
            if (vm is BaseNetworkSource)
            {
                (vm as BaseNetworkSource).RaiseCameraSettingsLoaded();
            }
            return ctrl;
        }
    }
}
