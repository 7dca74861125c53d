// The camera view's button images (qualelia.CaptureCAM): one image per CamviewRibbonButtonImageIndex,
// small (16x16) and large (32x32), in lists indexed by the enum value. The image files did not come with
// the code; every entry is a blank image of its size.
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Maps each named button image to a slot in two shared image lists, one of 16x16 images and
    /// one of 32x32 images. The enum value is the list index: None and Undefined are both -1, the
    /// first real entry BrightnessPic gets 0, each following name one more, and EndOfEnum equals
    /// the number of slots. CamviewRibbonButtonImages builds each list on first access under a lock
    /// and then keeps it in a static field. The Get methods turn an index into an image or icon and
    /// return null for -1 or any value outside the list.
    /// </summary>
    public enum CamviewRibbonButtonImageIndex
    {
        None = -1,
        Undefined = -1,
        BrightnessPic,
        BtnPause,
        BtnPlay,
        ButtonLiveSelectAll,
        CameraRemove,
        CameraTimeLine,
        CaptionLayoutLive,
        ClearCamsPic,
        ClearZone,
        ContrastPic,
        DecreaseSpeed,
        DeleteCamsPic,
        Export,
        ExportCameraSelection,
        ExportVideoPic,
        FlipPic,
        FolderOpen,
        ForceSelectPic,
        Hide,
        HuePic,
        IncreaseSpeed,
        LiveCam,
        LiveOrReplayToggle,
        LivePic,
        LockOff,
        LockUnlock,
        MarkerLockPic,
        MarkerProtectPic,
        MarkersActive,
        MediaPlayBack,
        NavigateBackward,
        NavigateForward,
        NextEventPic,
        NextImage,
        Pause,
        PauseStartReplay,
        Play,
        PlayLeftPic,
        PlayRightPic,
        PreviousEventPic,
        PreviousImage,
        Properties,
        PropsSmall,
        ProtectUnprotect,
        RemoveCam,
        RemoveOverlay,
        Replay,
        ReplayPause,
        ReplayPlay,
        Rotate0,
        Rotate180,
        Rotate270,
        Rotate90,
        RotatePic,
        Rotate_0,
        Rotate_180,
        Rotate_270,
        Rotate_90,
        SaturationPic,
        SelectAll,
        SelectMasterCamera,
        SelectPic,
        SetCamLive,
        SetCamsLive,
        SetCamsLivePic,
        SetMaster,
        SetMasterCam,
        Show,
        ShowHideTimeline,
        ShowLive,
        ShowMarkedRegion,
        ShowProperties,
        ShowTimeline,
        SimpleBlackLockBlue,
        SimpleBlackLockGreen,
        SingleGotoCurrent,
        StartReplayPic,
        StepBack,
        StepForward,
        TimeRange,
        Timeline,
        ZoomBetweenMarkers,
        ZoomIn,
        ZoomOut,
        ZoomToInOutSmall,
        ZoomoutSmall,
        img_accessdenied,
        img_brightness,
        img_contrast,
        img_ctrl_error,
        img_flip,
        img_hue,
        img_pause,
        img_replay,
        img_rotate,
        img_rotate_0,
        img_rotate_180,
        img_rotate_270,
        img_rotate_90,
        img_saturation,
        zoomin,
        zoomout,
        EndOfEnum,
    }

    public static class CamviewRibbonButtonImages
    {
        /// <summary>
        /// Guards the lazy creation, so two threads reading a list property at the same time still
        /// produce a single list.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static ImageList smallImages;
        private static ImageList largeImages;

        public static ImageList SmallImages
        {
            get { lock (syncRoot) { return smallImages ?? (smallImages = CreateList(16)); } }
        }

        public static ImageList LargeImages
        {
            get { lock (syncRoot) { return largeImages ?? (largeImages = CreateList(32)); } }
        }

        /// <summary>
        /// Adds one image for each slot from 0 up to, but not including, EndOfEnum, so a list
        /// position equals the enum's numeric value.
        /// </summary>
        private static ImageList CreateList(int size)
        {
            // 32-bit depth keeps an alpha channel in the stored images.
            var list = new ImageList() { ImageSize = new Size(size, size), ColorDepth = ColorDepth.Depth32Bit };
            for (int i = 0; i < (int)CamviewRibbonButtonImageIndex.EndOfEnum; i++)
                list.Images.Add(new Bitmap(size, size));
            return list;
        }

        private static Image GetImage(ImageList list, CamviewRibbonButtonImageIndex index)
        {
            int i = (int)index;
            // This check covers None and Undefined (-1), EndOfEnum (one past the last slot) and
            // any integer cast to the enum that falls outside the list.
            if (i < 0 || i >= list.Images.Count)
                return null;
            return list.Images[i];
        }

        public static Image GetSmallImage(CamviewRibbonButtonImageIndex index)
        {
            return GetImage(SmallImages, index);
        }

        public static Image GetLargeImage(CamviewRibbonButtonImageIndex index)
        {
            return GetImage(LargeImages, index);
        }

        /// <summary>
        /// Returns null when there is no small image; otherwise builds the icon from a new HICON
        /// taken from the 16x16 bitmap.
        /// </summary>
        public static Icon GetIcon(CamviewRibbonButtonImageIndex index)
        {
            var image = GetSmallImage(index) as Bitmap;
            return image == null ? null : Icon.FromHandle(image.GetHicon());
        }
    }
}
