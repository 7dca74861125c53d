/*
 * Builds the camera-player section of a ribbon menu once, through an ICamViewRibbonProvider, and
 * then routes the ribbon's clicks and value changes to whichever CamView is attached. CreateOrGet
 * constructs the single instance. The constructor loads the image lists and builds a context
 * holding three tabs, then the groups of each tab, then the items of each group. Every item the
 * provider returns is stored in a public property, chosen by its position in the array that
 * describes it. AttachToEvents and DetachFromEvents then add or remove one view's handlers on
 * those stored items, so a different view can reuse the same ribbon.
 */
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.View.velveNor.Properties;
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// This class decouples the ribbonForm with RibbonControlClass
    /// This class will share a generic ribbon provider from the ribbonform and keep records of created pages and groups
    /// For each view it will create a page and items for it
    /// From there one can program all the required actions on the page items
    /// </summary>
    class CamviewRibbon
    {
        /// <summary>
        /// The single shared instance, created by the first CreateOrGet call and returned by every
        /// later call.
        /// </summary>
        static CamviewRibbon _instance;

        /// <summary>
        /// Every tab, group and item here is created through this provider, which the constructor
        /// sets to a non-null value.
        /// </summary>
        ICamViewRibbonProvider ribbonProvider = null;

        #region Properties
        /// <summary>
        /// Only a DevExpressRibbonProvider can report the hovered link; with any other provider
        /// this property returns null instead of throwing.
        /// </summary>
        public DevExpress.XtraBars.BarItemLink HoveredBarItemLink
        {
            get
            {
                var provider = ribbonProvider as DevExpressRibbonProvider;
                return provider == null ? null : provider.GetHoveredBarItemLink();
            }
        }

        /// <summary>
        /// Assigned once by CreatePlayerContext, which returns early when this is already set. The
        /// three tabs are created inside this context, so hiding or showing it affects all of them.
        /// </summary>
        public ICamViewRibbonContext PlayerContext
        {
            get;
            set;
        }

        /// <summary>
        /// TabPlayer, TabInfo and TabMarkers are filled by CreatePlayerContextTabs from positions
        /// 0, 1 and 2 of the provider's result, in the order of the caption array.
        /// </summary>
        public ICamViewRibbonItem TabPlayer
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabInfo
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabMarkers
        {
            get;
            set;
        }
        /// <summary>
        /// The group properties are filled by the CreateXxxTabGroups methods, again by array
        /// position. They must be set before any item is created, because each item array is passed
        /// together with its parent group.
        /// </summary>
        public ICamViewRibbonItem TabGroupProperties
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabGroupGeneral
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabGroupCamera
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabGroupInfoCam
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabGroupInfoKeyframesOnly
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabGroupMarkedRegion
        {
            get;
            set;
        }
        public ICamViewRibbonItem TabGroupMarkerCommands
        {
            get;
            set;
        }
        /// <summary>
        /// Each item property below is assigned once during construction and stays unchanged
        /// afterwards. AttachToEvents and DetachFromEvents assume every item they use is non-null;
        /// each item is guaranteed non-null by the checks that follow each CreateButtons call.
        /// </summary>
        public ICamViewRibbonItem ZoomoutItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem RotateItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem FlipHorItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem BrightnessItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem ContrastItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem SaturationItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem HueItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem LiveAllItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem ForceSelectItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem SelectAllItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem ClearCamsItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem DockTimeLineItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem ShowTimeLineItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem PropertiesItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem SetCamsLiveItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem PlayItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem SelectMasterCamItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem TimePickerItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem SpeedBarItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem PrevFrameItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem NextFrameItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem DeleteCamsItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem PrevEventItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem NextEventItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem DecreaseSpeedItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem IncreaseSpeedItem
        {
            get;
            set;
        }

        /// <summary>
        /// Both info groups are built directly from the provider and a parent group. Unlike the
        /// buttons, their creation result is not checked here.
        /// </summary>
        public CamviewInfoItemGroup CamviewInfoItem
        {
            get;
            set;
        }
        public KeyframesInfoItemGroup KeyFramesItem
        {
            get;
            set;
        }

        public ICamViewRibbonItem DeleteMarkersItems
        {
            get;
            set;
        }
        public ICamViewRibbonItem ZoomBetweenMarkersItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem ProtectItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem LockItem
        {
            get;
            set;
        }
        public ICamViewRibbonItem ExportItem
        {
            get;
            set;
        }

        /// <summary>
        /// Built from the speed slider item and the same trackbar item list that the slider was
        /// created with. Its events are detached in DetachFromEvents.
        /// </summary>
        public ISpeedCommander RibbonSpeedCommander
        {
            get;
            set;
        }
        #endregion


        /// <summary>
        /// On the first call the provider and image lists are used to build the instance. On every
        /// later call they are ignored and the existing instance is returned. Each call also
        /// activates the Player tab, so a caller always receives the ribbon with that tab in front.
        /// </summary>
        public static CamviewRibbon CreateOrGet(ICamViewRibbonProvider provider, ImageList smallImages, ImageList largeImages)
        {
            CamviewRibbon res = null;
            if (_instance != null)
                res = _instance;
            else
                res = _instance = new CamviewRibbon(provider, smallImages, largeImages);

            res.ActivatePlayerTab();
            return res;
        }

        /// <summary>
        /// The ribbon provider is the one passed from ribbon form
        /// This class provides ribbon pages and groups and fileedit an extended button
        /// </summary>
        /// <param name="provider"></param>
        private CamviewRibbon(ICamViewRibbonProvider provider, ImageList smallImages, ImageList largeImages)
        {
            // A null provider is rejected here. Everything below, and every public method,
            // dereferences the provider without checking it again.
            if (provider == null)
                throw new Exception("Unreferenced provider passed");

            ribbonProvider = provider;
            // Images are loaded before any item is built, because every item created below names
            // its picture through a CamviewRibbonButtonImageIndex value.
            ribbonProvider.LoadImages(smallImages, largeImages);


            CreatePlayerContext();
        }

        private void CreatePlayerContext()
        {
            // Makes construction of the context and all of its items happen at most once per
            // instance.
            if (PlayerContext != null)
                return;
            // The context must exist before the tabs are created, since CreatePlayerContextTabs
            // passes it to the provider as their parent.
            PlayerContext = ribbonProvider.CreateContext(Resources.RibbonContext, System.Drawing.Color.Purple, true);
            CreatePlayerContextTabs();

            //construct items by tabs
            InitPlayerTab();

            InitInfoTab();

            InitMarkersTab();

            // The Markers tab starts hidden. ShowMarkersTab and HideMarkersTab are the only places
            // here that change its visibility later.
            TabMarkers.Hide();
        }

        private void CreatePlayerContextTabs()
        {
            //construct tabs
            var tabCaptions = new[] { Resources.RibbonTab_Player, Resources.RibbonTab_Info, Resources.RibbonTab_Markers };
            // The provider is expected to return one tab per caption, in the same order. Positions
            // 0, 1 and 2 are mapped to Player, Info and Markers.
            var tabs = ribbonProvider.CreateTabs(tabCaptions, PlayerContext);
            // A null array, a wrong count or any null entry stops construction at this point.
            // Without this check, a short array would fail later with an index error, and a null
            // entry would fail at the first Hide or Activate call.
            if (tabs == null || tabs.Length != tabCaptions.Length || tabs.Any(t => t == null))
                throw new Exception("Invalid tabs created by ribbonProvider");
            TabPlayer = tabs[0];
            TabInfo = tabs[1];
            TabMarkers = tabs[2];
        }

        private void InitPlayerTab()
        {
            //constructs root groups for tab
            CreatePlayerTabGroups();

            // The groups created by CreatePlayerTabGroups are now set, so each of these calls can
            // place its items into the group it needs.
            CreateVideoPropertiesGroupItems();

            CreateGeneralCommandsGroupItems();

            CreateSelectedCamCommandsGroupItems();

            //Hmm, DevExpress specific things...
            ReduceOperation redOpGroup1 = new ReduceOperation()
            {
                Operation = ReduceOperationType.CollapseGroup,
                Behavior = ReduceOperationBehavior.UntilAvailable,
                Group = ((DevExpressRibbonItem<RibbonPageGroup>)TabGroupGeneral).Item
            };
            // These casts require the provider to have wrapped DevExpress RibbonPageGroup and
            // RibbonPage objects in DevExpressRibbonItem. With any other provider,
            // InvalidCastException is thrown here during construction.
            ReduceOperation redOpGroup2 = new ReduceOperation()
            {
                Operation = ReduceOperationType.CollapseGroup,
                Behavior = ReduceOperationBehavior.UntilAvailable,
                Group = ((DevExpressRibbonItem<RibbonPageGroup>)TabGroupCamera).Item
            };

            // DevExpress applies a page's reduce operations in collection order as the ribbon
            // narrows. Because of the Add order below, Video Properties collapses first, then
            // General, then Camera.
            ReduceOperation redOpGroup3 = new ReduceOperation()
            {
                Operation = ReduceOperationType.CollapseGroup,
                Behavior = ReduceOperationBehavior.UntilAvailable,
                Group = ((DevExpressRibbonItem<RibbonPageGroup>)TabGroupProperties).Item
            };

            ((DevExpressRibbonItem<RibbonPage>)TabPlayer).Item.ReduceOperations.Add(redOpGroup3);
            ((DevExpressRibbonItem<RibbonPage>)TabPlayer).Item.ReduceOperations.Add(redOpGroup1);
            ((DevExpressRibbonItem<RibbonPage>)TabPlayer).Item.ReduceOperations.Add(redOpGroup2);
        }       

        private void InitInfoTab()
        {
            //constructs root groups for tab
            CreateInfoTabGroups();

            //constructs group items
            CreateInfoCommandsGroupItems();
        }

        private void InitMarkersTab()
        {
            //constructs root groups for tab
            CreateMarkerTabGroups();

            //constructs group items
            CreateMarkedRegionGroupItems();

            //create marker command items
            CreateMarkerCommandGroupItems();
        }

        private void CreatePlayerTabGroups()
        {
            //construct groups
            var groupCaption = new[] { Resources.RibbonGroup_GeneralCommand, Resources.RibbonGroup_CameraCommand, Resources.RibbonGroup_VideoProperties };
            // Captions are listed in the order General, Camera, Video Properties, and positions 0,
            // 1 and 2 are assigned in that same order. Reordering the array without reordering the
            // assignments would swap the groups.
            var groups = ribbonProvider.CreateGroups(groupCaption, TabPlayer);
            if (groups == null || groups.Length != groupCaption.Length || groups.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid groups created for tab {0} by ribbonProvider", TabPlayer.Caption));
            TabGroupGeneral = groups[0];
            TabGroupCamera = groups[1];
            TabGroupProperties = groups[2];
        }

        private void CreateInfoTabGroups()
        {
            //construct groups
            var groupCaption = new[] { Resources.CamInfo, Resources.KeyFramesOnly };
            // There are two groups: position 0 is camera info and position 1 is keyframes-only.
            // Each one later receives its own info item group in CreateInfoCommandsGroupItems.
            var groups = ribbonProvider.CreateGroups(groupCaption, TabInfo);
            if (groups == null || groups.Length != groupCaption.Length || groups.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid groups created for tab {0} by ribbonProvider", TabInfo.Caption));
            TabGroupInfoCam = groups[0];
            TabGroupInfoKeyframesOnly = groups[1];
        }

        private void CreateMarkerTabGroups()
        {
            //construct groups
            var groupCaption = new[] { Resources.RibbonGroup_Markers, Resources.RibbonGroup_MarkerCommands };
            // Position 0 receives the marked-region buttons and position 1 receives the protect,
            // lock and export commands.
            var groups = ribbonProvider.CreateGroups(groupCaption, TabMarkers);
            if (groups == null || groups.Length != groupCaption.Length || groups.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid groups created for tab {0} by ribbonProvider", TabMarkers.Caption));
            TabGroupMarkedRegion = groups[0];
            TabGroupMarkerCommands = groups[1];
        }

        /// <summary>
        /// The four trackbars share the Lighting constants declared at the end of the class. Each
        /// one therefore runs from -80 to 80 in steps of 1, giving 161 positions.
        /// </summary>
        private void CreateVideoPropertiesGroupItems()
        {
            //construct button items

            ICamViewRibbonButtonProps[] ButtonPropertiesOnCommandsGroup = new ICamViewRibbonButtonProps[]
            {
                new CamviewRibbonDropDownButton(1026, Resources.RibbonItem_ZoomOut, CamviewRibbonButtonImageIndex.ZoomOut, -1, -1),
                new CamviewRibbonDropDownButton(1040, Resources.Rotate, CamviewRibbonButtonImageIndex.RotatePic, -1, -1){ ActAsDropDown = true}, //ActAsDropDown
                new CamviewRibbonButton(1028, Resources.Flip, CamviewRibbonButtonImageIndex.FlipPic, false),

                new CamViewRibbonTrackbar(1030, Resources.VideoBrightness, CamviewRibbonButtonImageIndex.BrightnessPic, false, LightingMinimum, LightingMaximum, LightingLargeChange, LightingSmallChange, true, 100),
                new CamViewRibbonTrackbar(1031, Resources.VideoContrast, CamviewRibbonButtonImageIndex.ContrastPic, false, LightingMinimum, LightingMaximum, LightingLargeChange, LightingSmallChange, 100),
                new CamViewRibbonTrackbar(1038, Resources.VideoSaturation, CamviewRibbonButtonImageIndex.SaturationPic, false, LightingMinimum, LightingMaximum, LightingLargeChange, LightingSmallChange, true, 100),
                new CamViewRibbonTrackbar(1039, Resources.VideoHue, CamviewRibbonButtonImageIndex.HuePic, false, LightingMinimum, LightingMaximum, LightingLargeChange, LightingSmallChange, 100),

            };
            // The provider returns one item per descriptor, in the same order. The assignments
            // below therefore depend on the array order Zoom out, Rotate, Flip, Brightness,
            // Contrast, Saturation, Hue.
            var buttonitems = ribbonProvider.CreateButtons(ButtonPropertiesOnCommandsGroup, TabGroupProperties);
            // The same validation pattern is used for every button group. A null array, a count
            // mismatch or any null entry raises an exception that names the group's caption.
            if (buttonitems == null || buttonitems.Length != ButtonPropertiesOnCommandsGroup.Length || buttonitems.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid Items created for group {0} by ribbonProvider", TabGroupProperties.Caption));
            // Rotate, at position 1, is stored but gets no handler in AttachToEvents. The other
            // six items in this group receive handlers there.
            ZoomoutItem = buttonitems[0];
            RotateItem = buttonitems[1];
            FlipHorItem = buttonitems[2];
            BrightnessItem = buttonitems[3];
            ContrastItem = buttonitems[4];
            SaturationItem = buttonitems[5];
            HueItem = buttonitems[6];
        }
        /// <summary>
        /// Seven descriptors are created here, and the assignments below map positions 0 to 6 to
        /// Live, Force select, Select all, Clear cams, the timeline toggle, the zone button and
        /// Properties.
        /// </summary>
        private void CreateGeneralCommandsGroupItems()
        {
            //construct button items

            ICamViewRibbonButtonProps[] ButtonPropertiesOnCommandsGroup = new ICamViewRibbonButtonProps[]
            {
                new CamviewRibbonToggleButton(1013, Resources.RibbonItem_Live, CamviewRibbonButtonImageIndex.LivePic,true,true),
           
                new CamviewRibbonToggleButton(1014, Resources.RibbonItem_ForceSelectAll, CamviewRibbonButtonImageIndex.ForceSelectPic,false, true, true),
                new CamviewRibbonButton(1015, Resources.RibbonItem_SelectAll, CamviewRibbonButtonImageIndex.SelectPic, false),
                new CamviewRibbonButton(1016, Resources.RibbonItem_ClearCams, CamviewRibbonButtonImageIndex.ClearCamsPic, false),
                new CamviewRibbonToggleButton(1017, Resources.RibbonItem_ShowHideTimeline, CamviewRibbonButtonImageIndex.ShowHideTimeline, false, false, true),
                new CamviewRibbonButton(1018, Resources.TimeLine_ShowZone, CamviewRibbonButtonImageIndex.ShowMarkedRegion, false),  
                new CamviewRibbonButton(1019, Resources.RibbonItem_Properties, CamviewRibbonButtonImageIndex.ShowProperties, false)
            };

            //create buttons
            var buttonitems = ribbonProvider.CreateButtons(ButtonPropertiesOnCommandsGroup, TabGroupGeneral);
            // Validates the general-command items the same way as the other groups. The seven
            // assignments below rely on the count matching exactly.
            if (buttonitems == null || buttonitems.Length != ButtonPropertiesOnCommandsGroup.Length || buttonitems.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid Items created for group {0} by ribbonProvider", TabGroupGeneral.Caption));

            //set references to buttons
            LiveAllItem = buttonitems[0];
            // AttachToEvents binds this item to view.BtnSelectAll_Click, while SelectAllItem on
            // the next line is bound to view.SelectAll_Click.
            ForceSelectItem = buttonitems[1];
            SelectAllItem = buttonitems[2];
            ClearCamsItem = buttonitems[3];
            // Position 4 is the toggle captioned show/hide timeline, which AttachToEvents binds to
            // OnLineDockChanged. Position 5, the zone button, is bound to OnMarkedRegionShow.
            DockTimeLineItem = buttonitems[4];
            ShowTimeLineItem = buttonitems[5];
            PropertiesItem = buttonitems[6];
        }
        /// <summary>
        /// The six top-level descriptors are the set-live button, the delete button, the speed
        /// slider, a seven-button playback group, a date-time picker and the master-camera
        /// drop-down.
        /// </summary>
        private void CreateSelectedCamCommandsGroupItems()
        {
            //construct button items

            //Speedslider 
            var trackbarItems = SpeedSliderControl.CreateTrackbarItems();

            // The trackbar item list is created once and shared. It is used for this slider and,
            // further down, for CreateSpeedCommander, so both work on the same set of speed steps.
            var speedslider = new CamViewRibbonSpeedSlider(1022, Resources.PlaySpeed, false, trackbarItems) { EditWidth = 300 };

            // The button group counts as one entry in this array. The outer length check therefore
            // expects six items, and the seven inner buttons are reached only through the cast
            // further down.
            ICamViewRibbonButtonProps[] ButtonPropertiesOnCommandsGroup = new ICamViewRibbonButtonProps[]
            {
                new CamviewRibbonButton(1020, Resources.SetCamsLive, CamviewRibbonButtonImageIndex.SetCamsLivePic, false),
                new CamviewRibbonButton(1021, Resources.RibbonItem_DeleteCams, CamviewRibbonButtonImageIndex.DeleteCamsPic, false),

                speedslider,

                new CamviewRibbonButtonGroup(1023, 
                    new ICamViewRibbonButtonProps [] { 
                        new CamviewRibbonButton(1000, Resources.RibbonItem_PrevEvent, CamviewRibbonButtonImageIndex.PreviousEventPic, false),
                        new CamviewRibbonButton(1000, Resources.RibbonItem_DecreaseSpeed, CamviewRibbonButtonImageIndex.DecreaseSpeed, false){IsRepeat= true},
                        new CamviewRibbonButton(1000, Resources.RibbonItem_PrevImage, CamviewRibbonButtonImageIndex.PlayRightPic, false){IsRepeat= true},
                        new CamviewRibbonButton(1000,  Resources.ReplayStart, CamviewRibbonButtonImageIndex.StartReplayPic, false),
                        new CamviewRibbonButton(1000,  Resources.RibbonItem_NextImage, CamviewRibbonButtonImageIndex.PlayLeftPic, false){IsRepeat= true},
                        new CamviewRibbonButton(1000, Resources.RibbonItem_IncreaseSpeed, CamviewRibbonButtonImageIndex.IncreaseSpeed, false){IsRepeat= true},
                        new CamviewRibbonButton(1000, Resources.RibbonItem_NextEvent, CamviewRibbonButtonImageIndex.NextEventPic, false)
                    }){ EditWidth = 300},

                new CamviewRibbonDatetimePicker(1024, DateTime.Now, Formats.DateTimeFormat, true, true){EditWidth = 160 },
                new CamviewRibbonDropDownButton(1025, Resources.SelectMasterCam, CamviewRibbonButtonImageIndex.SetMaster, 26, -1){ ActAsDropDown = true}
            };
            // The validation only checks the six top-level items. The seven inner buttons of the
            // group are not checked for count or null before they are indexed below.
            var buttonitems = ribbonProvider.CreateButtons(ButtonPropertiesOnCommandsGroup, TabGroupCamera);
            if (buttonitems == null || buttonitems.Length != ButtonPropertiesOnCommandsGroup.Length || buttonitems.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid Items created for group {0} by ribbonProvider", TabGroupCamera.Caption));
            SetCamsLiveItem = buttonitems[0];
            DeleteCamsItem = buttonitems[1];
            SpeedBarItem = buttonitems[2];

            // Receives the same slider item and trackbar list used above, linking the slider's
            // speed steps to the commander.
            RibbonSpeedCommander = ribbonProvider.CreateSpeedCommander(buttonitems[2], trackbarItems);

            // Position 3 must be a DevExpressRibbonButtonGroup, otherwise the cast throws. Its
            // buttons keep the descriptor order: previous event, slower, previous frame,
            // play/pause, next frame, faster, next event, which map to indices 0 to 6.
            PrevEventItem = ((DevExpressRibbonButtonGroup)buttonitems[3]).Buttons[0];
            DecreaseSpeedItem = ((DevExpressRibbonButtonGroup)buttonitems[3]).Buttons[1];
            PrevFrameItem = ((DevExpressRibbonButtonGroup)buttonitems[3]).Buttons[2];
            PlayItem = ((DevExpressRibbonButtonGroup)buttonitems[3]).Buttons[3];
            NextFrameItem = ((DevExpressRibbonButtonGroup)buttonitems[3]).Buttons[4];
            IncreaseSpeedItem = ((DevExpressRibbonButtonGroup)buttonitems[3]).Buttons[5];
            NextEventItem = ((DevExpressRibbonButtonGroup)buttonitems[3]).Buttons[6];
           
            // The time picker was created with DateTime.Now, so its initial value is the moment
            // the single instance was constructed.
            TimePickerItem = buttonitems[4];
            SelectMasterCamItem = buttonitems[5];

        }
       
        /// <summary>
        /// Each group object receives the provider and its parent group, so creating and placing
        /// its items happens inside that class rather than here.
        /// </summary>
        private void CreateInfoCommandsGroupItems()
        {
            CamviewInfoItem = new CamviewInfoItemGroup(ribbonProvider, TabGroupInfoCam, 1032, String.Empty, false);
            KeyFramesItem = new KeyframesInfoItemGroup(ribbonProvider, TabGroupInfoKeyframesOnly, 1033, String.Empty, false);
        }
        private void CreateMarkedRegionGroupItems()
        {
            //construct button items
            ICamViewRibbonButtonProps[] ButtonPropertiesOnCommandsGroup = new ICamViewRibbonButtonProps[]
            {
                new CamviewRibbonButton(1000, Resources.TimeLine_ClearZone, CamviewRibbonButtonImageIndex.ClearZone),
                new CamviewRibbonButton(1000, Resources.ZoomBetweenMarkers, CamviewRibbonButtonImageIndex.ZoomBetweenMarkers),
             
            };

            //create buttons
            var buttonitems = ribbonProvider.CreateButtons(ButtonPropertiesOnCommandsGroup, TabGroupMarkedRegion);
            // Two items are expected: position 0 clears the marked zone and position 1 zooms
            // between markers.
            if (buttonitems == null || buttonitems.Length != ButtonPropertiesOnCommandsGroup.Length || buttonitems.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid Items created for group {0} by ribbonProvider", TabGroupMarkedRegion.Caption));

            //set references to buttons
            DeleteMarkersItems = buttonitems[0];
            ZoomBetweenMarkersItem = buttonitems[1];
        }

        /// <summary>
        /// Three items are expected, in the order protect/unprotect, lock/unlock and export.
        /// </summary>
        private void CreateMarkerCommandGroupItems()
        {
            //construct button items
            ICamViewRibbonButtonProps[] ButtonPropertiesOnCommandsGroup = new ICamViewRibbonButtonProps[]
            {
                new CamviewRibbonButton(1000, Resources.TimeLine_ProtectUnprotect, CamviewRibbonButtonImageIndex.MarkerProtectPic),
                new CamviewRibbonButton(1000, Resources.TimeLine_LockUnlock, CamviewRibbonButtonImageIndex.MarkerLockPic),
                new CamviewRibbonButton(1000, Resources.Export, CamviewRibbonButtonImageIndex.ExportVideoPic)
            };

            // The same count and null check protects the three assignments below.
            var buttonitems = ribbonProvider.CreateButtons(ButtonPropertiesOnCommandsGroup, TabGroupMarkerCommands);
            if (buttonitems == null || buttonitems.Length != ButtonPropertiesOnCommandsGroup.Length || buttonitems.Any(tg => tg == null))
                throw new Exception(String.Format("Invalid Items created for group {0} by ribbonProvider", TabGroupMarkerCommands.Caption));

            //set references to buttons
            ProtectItem = buttonitems[0];
            LockItem = buttonitems[1];
            ExportItem = buttonitems[2];
        }
        //This functions activates the given page
        public void ActivatePlayerTab()
        {
            // Called by CreateOrGet each time, and also used as the fallback tab by CheckActiveTab
            // and HideMarkersTab.
            ribbonProvider.ActivateTab(TabPlayer);
        }

        //Hide the context and activate the home tab. Fine for any vies, as each view has its own page for adding toolsribbonpages
        public void HidePlayerContext()
        {
            // The context is hidden before the home tab is activated. This way the active tab ends
            // up outside the now-hidden context.
            PlayerContext.Hide();
            ribbonProvider.ActivateHomeTab();
        }

        //Activate the context and show the context menu
        public void ShowPlayerContext()
        {
            // Only shows the context and does not choose a tab. CheckActiveTab can be used
            // afterwards to move away from a tab that is not visible.
            PlayerContext.Show();
        }

        //check active tab
        public void CheckActiveTab()
        {
            // Falls back to the Player tab when the provider reports no active tab, or when the
            // active tab is not visible. One example is a Markers tab that was hidden while it was
            // active.
            var tab = ribbonProvider.GetActiveTab();
            if (tab == null || !tab.IsVisible)
                ribbonProvider.ActivateTab(TabPlayer);
        }

        public void ShowMarkersTab()
        {
            // The tab is shown before it is activated, since activation is meant for a visible
            // tab.
            TabMarkers.Show();
            ribbonProvider.ActivateTab(TabMarkers);
        }

        public void HideMarkersTab()
        {
            // Activating the Player tab right after hiding keeps the selection from staying on the
            // hidden Markers tab.
            TabMarkers.Hide();
            ribbonProvider.ActivateTab(TabPlayer);
        }

        //Attach the camview to ribbon Events.
        public void AttachToEvents(CamView view)
        {
            // A null view is ignored, so no handlers are added at all.
            if (view == null)
                return;

            // Each handler is a delegate bound to this view instance. DetachFromEvents must
            // therefore receive the same view object to remove it, and this class does not record
            // which view is currently attached.
            ZoomoutItem.AddButtonHandler(view.BtnZoomOut_Click);
            FlipHorItem.AddButtonHandler(view.btnFlip_Click);
           
            LiveAllItem.AddButtonHandler(view.BtnLiveAll_Click);
            ForceSelectItem.AddButtonHandler(view.BtnSelectAll_Click);
            SelectAllItem.AddButtonHandler(view.SelectAll_Click);
            ClearCamsItem.AddButtonHandler(view.ClearCams_Click);
            DockTimeLineItem.AddButtonHandler(view.OnLineDockChanged);
            ShowTimeLineItem.AddButtonHandler(view.OnMarkedRegionShow);
            PropertiesItem.AddButtonHandler(view.OnShowProperties);
            SetCamsLiveItem.AddButtonHandler(view.BtnSetCamsLive_Click);
            PlayItem.AddButtonHandler(view.BtnStartPauseReplay_Click);
            PrevFrameItem.AddButtonHandler(view.BtnPrevImageClicked);
            NextFrameItem.AddButtonHandler(view.BtnNextImageClicked);
            DecreaseSpeedItem.AddButtonHandler(view.BtnDecreaseSpeed_Click);
            IncreaseSpeedItem.AddButtonHandler(view.BtnIncreaseSpeed_Click);
            NextEventItem.AddButtonHandler(view.BtnNextEvent_Click);
            PrevEventItem.AddButtonHandler(view.BtnPrevEvent_Click);
            DeleteCamsItem.AddButtonHandler(view.BtnRemoveCams_Click);

            DeleteMarkersItems.AddButtonHandler(view.OnMarkedRegionClear);
            ZoomBetweenMarkersItem.AddButtonHandler(view.OnMarkedRegionZoom);
            ProtectItem.AddButtonHandler(view.OnMarkerProtectClicked);
            LockItem.AddButtonHandler(view.OnMarkerLockClicked);
            ExportItem.AddButtonHandler(view.OnExportVideoAllCams);

            // Each trackbar is given two handlers. All four share LightningRibbonValueChanged for
            // value changes, so that handler receives the changes of every lighting control. Each
            // one also has its own button handler for its default action.
            BrightnessItem.AddEditValueChangedHandler(view.LightningRibbonValueChanged);
            BrightnessItem.AddButtonHandler(view.OnBrightnessDefaultClicked);
            ContrastItem.AddEditValueChangedHandler(view.LightningRibbonValueChanged);
            ContrastItem.AddButtonHandler(view.OnContrastDefaultClicked);
            SaturationItem.AddEditValueChangedHandler(view.LightningRibbonValueChanged);
            SaturationItem.AddButtonHandler(view.OnSaturationDefaultClicked);
            HueItem.AddEditValueChangedHandler(view.LightningRibbonValueChanged);
            HueItem.AddButtonHandler(view.OnHueDefaultClicked);

            // The speed slider and the time picker report through value-changed handlers rather
            // than button clicks.
            SpeedBarItem.AddEditValueChangedHandler(view.RibbonSpeedChanged);
            TimePickerItem.AddEditValueChangedHandler(view.RibbonTimepickerValueChanged);

            // The info groups have their own attach methods, so they are wired through those
            // rather than through the button handler pattern above.
            CamviewInfoItem.AttachHandler(view.CamViewInfoChanged);
            KeyFramesItem.AttachHandler(view.CamViewKeyframesOnlyChanged);
        }

        //Detach the camview to ribbon Events.
        public void DetachFromEvents(CamView view)
        {
            // Mirrors AttachToEvents: a null view is ignored, and every handler added there is
            // removed here using the same view's methods.
            if (view == null)
                return;

            // The delegates are built from the same view methods as in AttachToEvents, so they
            // match the ones added there only when the same view instance is passed.
            ZoomoutItem.RemoveButtonHandler(view.BtnZoomOut_Click);
            FlipHorItem.RemoveButtonHandler(view.btnFlip_Click);
            
            LiveAllItem.RemoveButtonHandler(view.BtnLiveAll_Click);
            ForceSelectItem.RemoveButtonHandler(view.BtnSelectAll_Click);
            SelectAllItem.RemoveButtonHandler(view.SelectAll_Click);
            ClearCamsItem.RemoveButtonHandler(view.ClearCams_Click);
            DockTimeLineItem.RemoveButtonHandler(view.OnLineDockChanged);
            ShowTimeLineItem.RemoveButtonHandler(view.OnMarkedRegionShow);
            PropertiesItem.RemoveButtonHandler(view.OnShowProperties);
            SetCamsLiveItem.RemoveButtonHandler(view.BtnSetCamsLive_Click);
            PlayItem.RemoveButtonHandler(view.BtnStartPauseReplay_Click);
            PrevFrameItem.RemoveButtonHandler(view.BtnPrevImageClicked);
            NextFrameItem.RemoveButtonHandler(view.BtnNextImageClicked);
            DecreaseSpeedItem.RemoveButtonHandler(view.BtnDecreaseSpeed_Click);
            IncreaseSpeedItem.RemoveButtonHandler(view.BtnIncreaseSpeed_Click);
            NextEventItem.RemoveButtonHandler(view.BtnNextEvent_Click);
            PrevEventItem.RemoveButtonHandler(view.BtnPrevEvent_Click);
            DeleteCamsItem.RemoveButtonHandler(view.BtnRemoveCams_Click);

            DeleteMarkersItems.RemoveButtonHandler(view.OnMarkedRegionClear);
            ZoomBetweenMarkersItem.RemoveButtonHandler(view.OnMarkedRegionZoom);
            ProtectItem.RemoveButtonHandler(view.OnMarkerProtectClicked);
            LockItem.RemoveButtonHandler(view.OnMarkerLockClicked);
            ExportItem.RemoveButtonHandler(view.OnExportVideoAllCams);

            // The shared lighting value handler is removed from each of the four trackbars. The
            // per-item default-button handlers are removed separately below.
            BrightnessItem.RemoveEditValueChangedHandler(view.LightningRibbonValueChanged);
            ContrastItem.RemoveEditValueChangedHandler(view.LightningRibbonValueChanged);
            SaturationItem.RemoveEditValueChangedHandler(view.LightningRibbonValueChanged);
            HueItem.RemoveEditValueChangedHandler(view.LightningRibbonValueChanged);

            // These calls complete the removal of the second handler that AttachToEvents added to
            // each trackbar.
            BrightnessItem.RemoveButtonHandler(view.OnBrightnessDefaultClicked);
            ContrastItem.RemoveButtonHandler(view.OnContrastDefaultClicked);
            SaturationItem.RemoveButtonHandler(view.OnSaturationDefaultClicked);
            HueItem.RemoveButtonHandler(view.OnHueDefaultClicked);

            SpeedBarItem.RemoveEditValueChangedHandler(view.RibbonSpeedChanged);
            TimePickerItem.RemoveEditValueChangedHandler(view.RibbonTimepickerValueChanged);

            CamviewInfoItem.DetachHandler(view.CamViewInfoChanged);
            KeyFramesItem.DetachHandler(view.CamViewKeyframesOnlyChanged);

            // The commander is stored by CreateSelectedCamCommandsGroupItems without a null check,
            // so it is checked before its events are detached.
            if (RibbonSpeedCommander != null)
                RibbonSpeedCommander.DetachEvents();
        }

        /// <summary>
        /// These define the range and step sizes shared by the brightness, contrast, saturation and
        /// hue trackbars. As constants, they are already available to the constructor even though
        /// they are declared last.
        /// </summary>
        const int LightingMinimum = -80, LightingMaximum = 80, LightingLargeChange = 1, LightingSmallChange = 1;

    }
}
