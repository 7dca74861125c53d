/*
 * Adapts a DevExpress RibbonControl to the camera-view ribbon interfaces. Callers build contexts
 * (page categories), then tabs (pages), groups and items, and each call returns ICamViewRibbonItem
 * wrappers that the next call takes as its parent. LoadImages should run before items are created:
 * it appends the caller's image lists after the ribbon's own images and records the offsets that
 * SetBaritemInRibbonGroup adds to every item's image index. CreateRibbonItem picks a builder from
 * the props type. A static two-image check collection is shared across instances through a
 * live-instance counter, and Dispose restores the ribbon's original image lists and disposes the
 * contexts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.Logging;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Skins;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Built with a null ribbon, the ribbon-building and tab methods return null or do nothing;
    /// ProvidesRibbon reports that case.
    /// </summary>
    public class DevExpressRibbonProvider : ICamViewRibbonProvider, IDisposable
    {
        /// <summary>
        /// Indexes into icCheckImages, which follow the AddImage order: the unchecked image is
        /// added first and the checked image second.
        /// </summary>
        private const int UnCheckImageIndex = 0;
		private const int CheckImageIndex = 1;

        /// <summary>
        /// Shared by every gallery of every instance; set to null when the last live provider is
        /// disposed and rebuilt by the next constructor.
        /// </summary>
        private static ImageCollection icCheckImages;
        /// <summary>
        /// Incremented by each constructor and decremented at most once per instance in Dispose.
        /// </summary>
        private static int liveProviders;
        /// <summary>
        /// Runs once per type; the instance constructor repeats this setup only when a Dispose has
        /// released the collection.
        /// </summary>
        static DevExpressRibbonProvider() 
        {
            icCheckImages = new ImageCollection();
            icCheckImages.ImageSize = new Size(16, 16);
            icCheckImages.AddImage(Properties.Resources.UnCheckButtons_16x16);
            icCheckImages.AddImage(Properties.Resources.CheckButtons_16x16);
        }

        /// <summary>
        /// Keeps Checked and the shown image in step, so the gallery draws the check image from the
        /// state; a null item is ignored.
        /// </summary>
        private static void SetGalleryItemState(GalleryItem item, bool bIsChecked)
		{
			if (item == null)
            {
				return;
            }

			item.Checked = bIsChecked;
			item.ImageIndex = bIsChecked ? CheckImageIndex : UnCheckImageIndex;
		}

        /// <summary>
        /// Applies selection rules to a gallery group. With both multiple selection and no
        /// selection allowed, the item simply flips. Otherwise a checked item is unchecked only if
        /// an empty selection is allowed or another item is still checked. An unchecked item
        /// becomes checked, and in single-select mode every other checked item is cleared. Example
        /// in single-select mode with no empty selection, where A is checked and B is not: clicking
        /// A leaves A checked; clicking B checks B and unchecks A.
        /// </summary>
        public static void ToggleItemState(bool allowMultipleSelect, bool allowNoSelection, GalleryItem gItem)
		{
			if (gItem == null || gItem.GalleryGroup == null)
            {
                return;
            }

			// Items without a group are skipped above, because the rules need the sibling items.
			GalleryItemGroup gGroup = gItem.GalleryGroup;
			// Handle multiple-selection and no-selection state.
			if (allowMultipleSelect && allowNoSelection)
			{
				DevExpressRibbonProvider.SetGalleryItemState(gItem, !gItem.Checked);
                return;
			}
            if (gItem.Checked)
            {
                // Siblings are told apart by caption, so items that share a caption count as the
                // same item here.
                if (allowNoSelection || gGroup.Items.Any(gIt => gIt.Caption != gItem.Caption && gIt.Checked))
                {
                    DevExpressRibbonProvider.SetGalleryItemState(gItem, false);
                }
            }
            else
            {
                DevExpressRibbonProvider.SetGalleryItemState(gItem, true);
                if (!allowMultipleSelect)
                {
                    // The query is copied to a list before items are changed, so the loop runs
                    // over a fixed snapshot of the other checked items.
                    foreach (GalleryItem gIt in gGroup.Items.Where(gIt => gIt.Caption != gItem.Caption && gIt.Checked).ToList())
                    {
                        // Uncheck all of the previously checked items.
                        DevExpressRibbonProvider.SetGalleryItemState(gIt, false);
                    }
                }
            }
		}

        #region properties/vars
        /// <summary>
        /// One context per caption, reused by CreateContext and disposed in Dispose.
        /// </summary>
        private List<ICamViewRibbonContext> contexts = new List<ICamViewRibbonContext>();
        public ICamViewRibbonContext[] RibbonContexts
        {
            get
            {
                // Returns a copy, so callers cannot add or remove contexts in the internal list.
                return contexts.ToArray();
            }
        }

        private RibbonControl ribbon;
        /// <summary>
        /// Set by ActivateTab, cleared by ActivateHomeTab and replayed by ReactivateActiveTab.
        /// </summary>
        private ICamViewRibbonItem lastActiveTab;
        /// <summary>
        /// The ribbon's image lists as they were before LoadImages replaced them; Dispose puts them
        /// back.
        /// </summary>
        private object orgSmallImages;
        private object orgLargeImages;
        /// <summary>
        /// Owned by this instance and assigned to the group caption of every gallery it creates;
        /// disposed in Dispose.
        /// </summary>
        private System.Drawing.Font galleryCaptionFont = new System.Drawing.Font("Tahoma", 7, System.Drawing.FontStyle.Bold);
        /// <summary>
        /// Count of the ribbon's original small images, added to every item's ImageIndex.
        /// InitImages also writes into it as scratch space, so LoadImages saves and restores it.
        /// </summary>
        private int imageIndexOffset = 0;
        /// <summary>
        /// Count of the ribbon's original large images, added to every item's LargeImageIndex.
        /// </summary>
        private int largeImageIndexOffset = 0;
        /// <summary>
        /// Keeps a repeated Dispose from decrementing liveProviders more than once.
        /// </summary>
        private bool checkImagesReleased = false;
        #endregion

        #region constructor/init
        public DevExpressRibbonProvider(RibbonControl camviewRibbon)
        {
            // A null ribbon is accepted; ProvidesRibbon then returns false.
            this.ribbon = camviewRibbon;
            // The collection is null only after the last provider was disposed, so a new provider
            // rebuilds it with the same two images in the same order.
            if (icCheckImages == null)
            {
                icCheckImages = new ImageCollection();
                icCheckImages.ImageSize = new Size(16, 16);
                icCheckImages.AddImage(Properties.Resources.UnCheckButtons_16x16);
                icCheckImages.AddImage(Properties.Resources.CheckButtons_16x16);
            }
            liveProviders++;
        }

        /// <summary>
        /// Builds a list that holds the ribbon's original images first and the caller's images
        /// after them, so the caller's image i ends up at offset + i. As a side effect it writes
        /// the original image count into imageIndexOffset. Example: an ImageList of 12 images plus
        /// a caller list of 5 gives 17 images with offset 12, so caller image 3 becomes index 15.
        /// On any exception it returns false with a null result, and the caller keeps the ribbon's
        /// current list.
        /// </summary>
        private bool InitImages(object refImg, System.Windows.Forms.ImageList viewRibbonList, out object newImg)
        {
            // if no ribbon was passed to the camview, there is no need to add extra images to the EMbeddedforms ribbon
            // because the ribbon isn't there
            if (viewRibbonList == null)
            {
                // No caller images to add: the original is returned as is and imageIndexOffset is
                // left untouched.
                newImg = refImg;
                return true;
            }
            try
            {
                // if the original ribbon.Images was an imagelist
                System.Windows.Forms.ImageList rbnImageList = refImg as System.Windows.Forms.ImageList;
                // WinForms ImageList path: the new list takes the caller's ImageSize, and the
                // original images are copied in before the caller's.
                if (rbnImageList != null)
                {
                    // the imageIndexOffset is imagecount of the current imagelist
                    imageIndexOffset = rbnImageList.Images.Count;
                    // create new imagelist with the target size
                    System.Windows.Forms.ImageList newImageList = new System.Windows.Forms.ImageList() { ImageSize = viewRibbonList.ImageSize };
                    // add original images
                    for (int i = 0; i < rbnImageList.Images.Count; i++)
                    {
                        newImageList.Images.Add(rbnImageList.Images[i]);
                    }
                    // add camview images
                    for (int i = 0; i < viewRibbonList.Images.Count; i++)
                    {
                        newImageList.Images.Add(viewRibbonList.Images[i]);
                    }
                    newImg = newImageList;
                    return true;
                }

                // DevExpress path: a SharedImageCollection is unwrapped to its ImageSource, and a
                // plain ImageCollection is used directly. If refImg is null or another type, the
                // new collection holds only the caller's images and the offset is not changed.
                ImageCollection newRbnImageList = new ImageCollection() { ImageSize = viewRibbonList.ImageSize };
                ImageCollection imgCol = null;
                if (refImg is SharedImageCollection)
                {
                    imgCol = (refImg as SharedImageCollection).ImageSource;
                }
                if (imgCol == null)
                {
                    // if the original ribbon.Images was an DevExpress Imagecollection
                    imgCol = refImg as ImageCollection;
                }
                // if the original ribbon.Images was an DevExpress Imagecollection
                if (imgCol != null)
                {
                    // Both collections must have the same image size. A mismatch throws into the
                    // catch below, so the method returns false before imageIndexOffset is changed.
                    if (imgCol.ImageSize != viewRibbonList.ImageSize)
                    {
                        throw new Exception(String.Format("Original size {0}x{1} does not correspond with target size {2}x{3}", imgCol.ImageSize.Width, imgCol.ImageSize.Height, viewRibbonList.ImageSize.Width, viewRibbonList.ImageSize.Height));
                    }
                    imageIndexOffset = imgCol.Images.Count;
                    // add original images
                    newRbnImageList.Images.AddRange(imgCol.Images);
                }
                // add camview images
                newRbnImageList.Images.AddRange(viewRibbonList.Images);
                newImg = newRbnImageList;

                return true;
            }
            catch (Exception e)
            {
                // Failure leaves newImg null and returns false, which tells LoadImages not to
                // assign a new list.
                e.HandleException("DevExpressRibbonProvider InitImages");
                newImg = null;
                return false;
            }
        }

        /// <summary>
        /// Loading images is dependent on changing the image index of the qualelia.CaptureCAM.ICamViewRibbonButtonProps
        /// Because we can not assume that the RibbonControl images are preloaded, we need to know whether or not they are there and how many
        /// </summary>
        /// <param name="ilSmallImages"></param>
        /// <param name="ilLargeImages"></param>
        public void LoadImages(System.Windows.Forms.ImageList ilSmallImages, System.Windows.Forms.ImageList ilLargeImages)
        {
            if (this.ribbon == null)
            {
                return;
            }

            // init small images
            this.orgSmallImages = this.ribbon.Images;
            object newSmallImgs = null;
            bool bSmallInitiated = InitImages(this.ribbon.Images, ilSmallImages, out newSmallImgs);
            // On failure the ribbon keeps its original small images.
            if (bSmallInitiated) this.ribbon.Images = newSmallImgs;
            // InitImages reports its offset through imageIndexOffset, so the small offset is saved
            // and the field is reset to 0 before the large call. After that call the field holds
            // the large offset, which is moved to largeImageIndexOffset, and the saved small
            // offset is put back. Example: 10 original small images and 4 large ones give
            // imageIndexOffset 10 and largeImageIndexOffset 4.
            int smallImageIndexOffset = this.imageIndexOffset;
            this.imageIndexOffset = 0;

            // init large images
            this.orgLargeImages = this.ribbon.LargeImages;
            object newLargeImgs = null;
            bool bLargeInitiated = InitImages(this.ribbon.LargeImages, ilLargeImages, out newLargeImgs);
            if (bLargeInitiated) this.ribbon.LargeImages = newLargeImgs;
            this.largeImageIndexOffset = this.imageIndexOffset;
            this.imageIndexOffset = smallImageIndexOffset;
        }
        #endregion

        #region interface implementation
        public bool ProvidesRibbon
        {
            get
            {
                return this.ribbon != null;
            }
        }

        public ICamViewRibbonItem GetActiveTab()
        {
            if (this.ribbon == null)
            {
                return null;
            }

            // Each call wraps the ribbon's currently selected page in a new wrapper object.
            return new DevExpressRibbonItem<RibbonPage>(this.ribbon.SelectedPage);
        }

        /// <summary>
        /// Returns the context registered under this caption, creating it if needed. An existing
        /// context gets the new background and visibility instead of being duplicated. Returns null
        /// when there is no ribbon, when the caption is null or empty, or when an exception is
        /// logged.
        /// </summary>
        public ICamViewRibbonContext CreateContext(string caption, Color background, bool showContext)
        {
            if (this.ribbon == null || string.IsNullOrEmpty(caption))
            {
                return null;
            }

            try
            {
                // Each stored context is matched against the caption through its
                // IEquatable<string> implementation, so every context added to the list must
                // implement it.
                ICamViewRibbonContext context = contexts.FirstOrDefault(ctx => ((IEquatable<string>)ctx).Equals(caption));
                if (context != null)
                {
                    context.Background = background;
                    if (showContext)
                        context.Show();
                    else
                        context.Hide();
                    return context;
                }

                // The new category is added to the ribbon before it is tracked, so a failure in
                // Add keeps it out of the list.
                RibbonPageCategory rbnContext = new RibbonPageCategory();
                context = new DevExpressRibbonContext(rbnContext, caption, background, showContext);
                this.ribbon.PageCategories.Add(rbnContext);
                contexts.Add(context);
                return context;
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "DevExpressRibbonProvider CreateContext");
                return null;
            }
        }

        /// <summary>
        /// Returns one tab item per caption, in caption order. Without a DevExpress context, each
        /// page goes straight into the ribbon's Pages. With one, an existing tab of that caption in
        /// the context is reused; otherwise the page is handed to the context. Any exception logs
        /// and returns null for the whole call, and pages already added stay in the ribbon.
        /// </summary>
        public ICamViewRibbonItem[] CreateTabs(string[] captions, ICamViewRibbonContext context)
        {
            if (this.ribbon == null || captions == null)
            {
                return null;
            }

            try
            {
                ICamViewRibbonItem[] retVal = new ICamViewRibbonItem[captions.Length];
                for (int i = 0; i < captions.Length; ++i)
                {
                    string caption = captions[i];
                    DevExpressRibbonContext devContext = context as DevExpressRibbonContext;
                    ICamViewRibbonItem tabItem = null;
                    if (devContext == null)
                    {
                        RibbonPage tab = CreateRibbonTab(caption, out tabItem);
                        this.ribbon.Pages.Add(tab);
                    }
                    else
                    {
                        if (!devContext.TryGetTab(caption, out tabItem))
                        {
                            RibbonPage tab = CreateRibbonTab(caption, out tabItem);
                            // The wrapper returned by AddTab replaces the one CreateRibbonTab
                            // produced, so callers get the context's item.
                            tabItem = devContext.AddTab(tab, caption);
                        }
                    }
                    retVal[i] = tabItem;
                }
                return retVal;
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "DevExpressRibbonProvider CreateTab");
                return null;
            }

        }

        /// <summary>
        /// Returns one group item per caption under the given tab. A group the tab already has
        /// under that caption (found through GetChild) is reused; otherwise a new RibbonPageGroup
        /// is added to the page and wrapped with the tab as its parent. The tab must wrap a
        /// RibbonPage; any other wrapper throws, and the call logs and returns null.
        /// </summary>
        public ICamViewRibbonItem[] CreateGroups(string[] captions, ICamViewRibbonItem tab)
        {
            if (this.ribbon == null || captions == null || tab == null)
                return null;

            try
            {
                RibbonPage rbnTab = tab is DevExpressRibbonItem<RibbonPage> ? ((DevExpressRibbonItem<RibbonPage>)tab).Item : null;
                if (rbnTab == null)
                {
                    throw new Exception(String.Format("Could not find RibbonPage from tab, caption = <<{0}>>", tab.Caption));
                }
                ICamViewRibbonItem[] retVal = new ICamViewRibbonItem[captions.Length];
                for (int i = 0; i < captions.Length; ++i)
                {
                    string caption = captions[i];
                    ICamViewRibbonItem pageGroup = tab.GetChild(caption);
                    if (pageGroup != null)
                    {
                        retVal[i] = pageGroup;
                        continue;
                    }

                    RibbonPageGroup rbnGroup = new RibbonPageGroup(caption);
                    rbnTab.Groups.Add(rbnGroup);
                    retVal[i] = new DevExpressRibbonItem<RibbonPageGroup>(rbnGroup, caption, tab);
                }
                return retVal;
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "DevExpressRibbonProvider CreateGroups");
                return null;
            }
        }

        /// <summary>
        /// Returns one item per props entry under the given group. A null props entry yields a null
        /// slot with a warning. An existing child with the same caption is returned instead of a
        /// new item, and everything else is built by CreateRibbonItem. The group must wrap a
        /// RibbonPageGroup; otherwise the call logs and returns null.
        /// </summary>
        public ICamViewRibbonItem[] CreateButtons(ICamViewRibbonButtonProps[] buttonProps, ICamViewRibbonItem group)
        {
            if (this.ribbon == null || buttonProps == null || group == null)
            {
                return null;
            }

            try
            {
                DevExpressRibbonItem<RibbonPageGroup> devGroup = group as DevExpressRibbonItem<RibbonPageGroup>;
                if (devGroup == null || devGroup.Item == null)
                {
                    throw new Exception(String.Format("Could not find RibbonPageGroup from group, caption = <<{0}>>", group.Caption));
                }
                ICamViewRibbonItem[] retVal = new ICamViewRibbonItem[buttonProps.Length];
                for (int i = 0; i < buttonProps.Length; ++i)
                {
                    ICamViewRibbonButtonProps props = buttonProps[i];
                    if (props == null)
                    {
                        qualeliaLogger.Log(Level.Warning, "Empty ICamViewRibbonButtonProps passed: no tab item is created");
                        retVal[i] = null;
                        continue;
                    }
                    ICamViewRibbonItem baritem = group.GetChild(props.Caption);
                    if (baritem != null)
                    {
                        retVal[i] = baritem;
                        continue;
                    }

                    retVal[i] = CreateRibbonItem(props, devGroup);
                }
                return retVal;
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "DevExpressRibbonProvider CreateButtons");
                return null;
            }
        }

        public void ActivateTab(ICamViewRibbonItem tab)
        {
            if (this.ribbon == null)
            {
                return;
            }

            // Only page wrappers are selected and remembered; any other item is ignored, and
            // lastActiveTab keeps its previous value.
            if (tab is DevExpressRibbonItem<RibbonPage>)
            {
                this.ribbon.SelectedPage = ((DevExpressRibbonItem<RibbonPage>)tab).Item;
                lastActiveTab = tab;
            }
        }

        public void ActivateHomeTab()
        {
            if (this.ribbon == null)
            {
                return;
            }

            // Cleared first, so ReactivateActiveTab does nothing until another ActivateTab call.
            lastActiveTab = null;
            try
            {
                this.ribbon.SelectedPage = null;
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "DevExpressRibbonProvider ActivateHomeTab");
                this.ribbon.SelectedPage = null;
            }
        }

        /// <summary>
        /// Needs no ribbon: it returns null unless speedItem is a speed slider built by
        /// CreateTrackbarRibbonItem, and in that case it hands the speed list to the slider.
        /// </summary>
        public ISpeedCommander CreateSpeedCommander(ICamViewRibbonItem speedItem, List<CamviewRibbonTrackbarItem> speeds)
        {
            DevExpressRibbonSpeedslider speedSlider = speedItem as DevExpressRibbonSpeedslider;
            if (speedSlider != null)
            {
                speedSlider.SetSpeedCollection(speeds);
            }
            return speedSlider;
        }

        #endregion

        public BarItemLink GetHoveredBarItemLink()
        {
            if (this.ribbon == null)
            {
                return null;
            }

            // Control.MousePosition is in screen coordinates, so it is converted to the ribbon's
            // client coordinates before the hit test.
            RibbonHitInfo hitInfo = this.ribbon.CalcHitInfo(this.ribbon.PointToClient(Control.MousePosition));
            // Only a hit on an item returns its link; hits on captions, pages or empty space give
            // null.
            if (hitInfo.HitTest != RibbonHitTest.Item)
            {
                return null;
            }
            return hitInfo.Item;
        }

        #region Create items

        /// <summary>
        /// Only builds the page and its wrapper; the caller decides whether it goes into the ribbon
        /// or into a context.
        /// </summary>
        private RibbonPage CreateRibbonTab(string caption, out ICamViewRibbonItem tabItem)
        {
            RibbonPage page = new RibbonPage(caption);
            tabItem = new DevExpressRibbonItem<RibbonPage>(page, caption);
            return page;
        }

        /// <summary>
        /// Chooses the builder in a fixed order: trackbar, date picker and button group by props
        /// type, then the IsStatic and IsRepeat flags, then the check-group type, and finally a
        /// plain button. The first match wins, so a check-group props with IsStatic set becomes
        /// static text. Each branch creates the bar item with its wrapper and then links it into
        /// the page group through SetBaritemInRibbonGroup.
        /// </summary>
        private ICamViewRibbonItem CreateRibbonItem(ICamViewRibbonButtonProps props, DevExpressRibbonItem<RibbonPageGroup> groupItem)
        {
            if(props == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonButtonProps passed");
            }

            if (groupItem == null || groupItem.Item == null)
            {
                throw new Exception("Unreferenced groupItem passed");
            }

            RibbonPageGroup group = groupItem.Item;

            if (props is ICamViewRibbonTrackbarProps)
            {
                ICamViewRibbonItem tbItem = null;
                BarEditItem barItemTrackbar = CreateTrackbarRibbonItem((ICamViewRibbonTrackbarProps)props, groupItem, out tbItem);
                SetBaritemInRibbonGroup(barItemTrackbar, props, group);
                return tbItem;
            }

            if (props is ICamViewRibbonDatetimePickerProps)
            {
                ICamViewRibbonItem dtpItem = null;
                BarEditItem barItemDtPicker = CreateDateTimeRibbonItem((ICamViewRibbonDatetimePickerProps)props, groupItem, out dtpItem);
                SetBaritemInRibbonGroup(barItemDtPicker, props, group);
                return dtpItem;
            }

            if (props is ICamViewRibbonButtonGroupProps)
            {
                ICamViewRibbonItem grpItem = null;
                BarEditItem barItemGrp = CreateButtonGroupRibbonItem((ICamViewRibbonButtonGroupProps)props, groupItem, out grpItem);
                SetBaritemInRibbonGroup(barItemGrp, props, group);
                return grpItem;
            }


            if (props.IsStatic)
            {
                ICamViewRibbonItem statItem = null;
                BarStaticItem barItemStat = CreateStaticText(props.Caption, groupItem, out statItem);
                SetBaritemInRibbonGroup(barItemStat, props, group);
                return statItem;
            }

            if (props.IsRepeat)
            {
                ICamViewRibbonItem btnItem = null;
                DevExpressRepeatBarButtonItem barItemBtn = CreateRepeatButtonItem(props, groupItem, out btnItem);
                SetBaritemInRibbonGroup(barItemBtn, props, group);
                return btnItem;
            }

            if (props is ICamViewRibbonCheckGroupProps)
            {
                ICamViewRibbonItem galItem = null;
                RibbonGalleryBarItem barItemGal = CreateGalleryItem((ICamViewRibbonCheckGroupProps)props, groupItem, out galItem);
                SetBaritemInRibbonGroup(barItemGal, props, group);
                return galItem;
            }
            {
                ICamViewRibbonItem btnItem = null;
                BarButtonItem barItemBtn = CreateButtonItem(props, groupItem, out btnItem);
                SetBaritemInRibbonGroup(barItemBtn, props, group);
                return btnItem;
            }

        }

        /// <summary>
        /// Toggle props make a check-style button whose Down state starts at IsChecked. Dropdown
        /// props attach a popup menu and a DevExpressRibbonDropDownButton whose callback adds and
        /// removes menu entries at run time. Toggle is tested first, so props that are both become
        /// a toggle. Other props get a generic wrapper around the button.
        /// </summary>
        private BarButtonItem CreateButtonItem(ICamViewRibbonButtonProps props, ICamViewRibbonItem groupItem, out ICamViewRibbonItem btnItem)
        {
            if (props == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonButtonProps passed");
            }
            if (groupItem == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonItem for the ribbongroup passed");
            }

            BarButtonItem barItem = new BarButtonItem(this.ribbon.Manager, props.Caption);
            ICamViewRibbonItem retVal = null;

            ICamViewRibbonToggleButtonProps toggleProps = props as ICamViewRibbonToggleButtonProps;
            if (toggleProps != null)
            {
                barItem.ButtonStyle = BarButtonStyle.Check;
                barItem.Down = toggleProps.IsChecked;
            }
            else
            {
                ICamviewRibbonDropDownButtonProps dropDownButtonProps = props as ICamviewRibbonDropDownButtonProps;
                if (dropDownButtonProps != null)
                {
                    barItem.ActAsDropDown = dropDownButtonProps.ActAsDropDown;
                    barItem.ButtonStyle = BarButtonStyle.DropDown;
                    PopupMenu mnuDropdown = new PopupMenu();
                    mnuDropdown.Ribbon = ribbon;
                    barItem.DropDownControl = mnuDropdown;

                    DevExpressRibbonDropDownButton ddCommander = new DevExpressRibbonDropDownButton(barItem, props.Caption, groupItem, dropDownButtonProps.SelectedItemImageIndex, dropDownButtonProps.UnselectedItemImageIndex, props.BarItemId);
                    // The commander calls this with Add or Remove for a dynamic item; items
                    // without a Tag are ignored.
                    ddCommander.InitCallback((DynamicDropDownItemAction cbType, DynamicDropDownItem item) =>
                    {
                        if (item == null || item.Tag == null)
                        {
                            return;
                        }

                        switch (cbType)
                        {
                            case DynamicDropDownItemAction.Add:
                                if (item != null)
                                {
                                    // Looks for a free bar-item id, counting down from
                                    // int.MaxValue. Example: if int.MaxValue and int.MaxValue - 1
                                    // are taken, the new item gets int.MaxValue - 2. If every id
                                    // down to 0 is taken, iId ends at -1 and the item is not
                                    // added.
                                    int iId = int.MaxValue;
                                    BarItem bItem = this.ribbon.Items.FindById(iId);
                                    while (bItem != null && iId >= 0)
                                    {
                                        --iId;
                                        bItem = this.ribbon.Items.FindById(iId);
                                    }
                                    if (iId < 0)
                                    {
                                        return;
                                    }

                                    BarButtonItem visualBarItem = new BarButtonItem();
                                    visualBarItem.Id = iId;
                                    visualBarItem.Name = "DynamicCamviewDropDownButton" + iId.ToString();
                                    visualBarItem.Tag = item.Tag;
                                    // A click on the menu entry is forwarded to the dynamic item's
                                    // own click event.
                                    visualBarItem.ItemClick += (sender, e) =>
                                    {
                                        item.RaiseItemClick();
                                    };
                                    visualBarItem.Caption = item.Caption;
                                    if (item.ImageIndex != CamviewRibbonButtonImageIndex.None)
                                    {
                                        visualBarItem.Glyph = CamviewRibbonButtonImages.GetSmallImage(item.ImageIndex);
                                    }

                                    // The item goes into the ribbon's Items and the menu links and
                                    // is then registered, so a later Remove can find this visual
                                    // item.
                                    this.ribbon.Items.Add(visualBarItem);
                                    mnuDropdown.ItemLinks.Add(visualBarItem);
                                    ddCommander.RegisterItem(item, visualBarItem);
                                }
                                break;
                            case DynamicDropDownItemAction.Remove:
                                BarButtonItem existingVisualItem = null;
                                if (ddCommander.GetVisualItem(item, out existingVisualItem))
                                {
                                    if (existingVisualItem.Links != null && existingVisualItem.Links.Count > 0)
                                    {
                                        // The links are copied to an array first, so the removal
                                        // loop runs over a fixed snapshot rather than over the
                                        // item's Links while they are removed and disposed.
                                        BarItemLink[] btnLinks = new BarItemLink[existingVisualItem.Links.Count];
                                        for (int i = 0; i < existingVisualItem.Links.Count; ++i)
                                        {
                                            btnLinks[i] = existingVisualItem.Links[i];
                                        }
                                        foreach (var btnLink in btnLinks)
                                        {
                                            mnuDropdown.ItemLinks.Remove(btnLink);
                                            btnLink.Dispose();
                                        }
                                    }

                                    this.ribbon.Items.Remove(existingVisualItem);
                                    existingVisualItem.ItemClick -= (sender, e) =>
                                    {
                                        item.RaiseItemClick();
                                    };
                                    existingVisualItem.Dispose();
                                    existingVisualItem = null;
                                    // After unregistering, a second Remove for the same item finds
                                    // no visual item and does nothing.
                                    ddCommander.UnregisterItem(item);
                                }
                                break;
                        }
                    });
                    retVal = ddCommander;
                }
            }

            // Plain and toggle buttons, which got no commander above, get the generic wrapper.
            if (retVal == null)
            {
                retVal = new DevExpressRibbonItem<BarButtonItem>(barItem, props.Caption, groupItem, props.BarItemId);
            }
            btnItem = retVal;
            return barItem;
        }

        private DevExpressRepeatBarButtonItem CreateRepeatButtonItem(ICamViewRibbonButtonProps props, ICamViewRibbonItem groupItem, out ICamViewRibbonItem btnItem)
        {
            if (props == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonButtonProps passed");
            }
            if (groupItem == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonItem for the ribbongroup passed");
            }


            // The button comes from DevExpressRepeatBarButtonItem, and its wrapper keeps the
            // props' BarItemId.
            DevExpressRepeatBarButtonItem barItem = new DevExpressRepeatBarButtonItem(ribbon.Manager, props.Caption);
            ICamViewRibbonItem retVal = new DevExpressRibbonItem<DevExpressRepeatBarButtonItem>(barItem, props.Caption, groupItem, props.BarItemId);
            btnItem = retVal;
            return barItem;
        }

        private BarStaticItem CreateStaticText(string caption, ICamViewRibbonItem groupItem, out ICamViewRibbonItem txtItem)
        {
            BarStaticItem barItem = new BarStaticItem();
            barItem.Caption = caption;
            // Static text gets a wrapper without a BarItemId.
            ICamViewRibbonItem retVal = new DevExpressRibbonItem<BarStaticItem>(barItem, caption, groupItem);
            txtItem = retVal;
            return barItem;
        }

        /// <summary>
        /// The trackbar repository item is registered in the ribbon's RepositoryItems and takes its
        /// range and step sizes from the props. Speed-slider props also get ticks, value tooltips
        /// and one label per non-null speed entry, plus a DevExpressRibbonSpeedslider commander.
        /// The repository item and the commander reference each other through trBar.SpeedSlider.
        /// Either way, the wrapper's RepItem points at the repository item.
        /// </summary>
        private BarEditItem CreateTrackbarRibbonItem(ICamViewRibbonTrackbarProps tbProps, ICamViewRibbonItem groupItem, out ICamViewRibbonItem tbItem)
        {
            if (tbProps == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonTrackbarProps passed");
            }
            if (groupItem == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonItem for the ribbongroup passed");
            }


            DevExpressRepositoryItemTrackbar trBar = new DevExpressRepositoryItemTrackbar();
            ribbon.RepositoryItems.Add(trBar);
            trBar.LabelAppearance.Options.UseTextOptions = true;
            trBar.LabelAppearance.TextOptions.HAlignment = HorzAlignment.Far;
            trBar.TickStyle = System.Windows.Forms.TickStyle.None;
            trBar.EditValueChangedFiringMode = EditValueChangedFiringMode.Default;
            trBar.Minimum = tbProps.Minimum;
            trBar.Maximum = tbProps.Maximum;
            trBar.LargeChange = tbProps.LargeChange;
            trBar.SmallChange = tbProps.SmallChange;

            BarEditItem barItem = new BarEditItem((BarManager) ribbon.Manager, (RepositoryItem)trBar);
            // Every trackbar starts at value 0, whatever the props' Minimum and Maximum are.
            barItem.EditValue = 0;

            DevExpressRibbonItem<BarEditItem> retVal = null;
            ICamViewRibbonSpeedSliderProps speedTbProps = tbProps as ICamViewRibbonSpeedSliderProps;
            if (speedTbProps != null)
            {
                trBar.ShowLabels = true;
                trBar.TickStyle = TickStyle.BottomRight;
                trBar.TickFrequency = speedTbProps.TickFrequence;
                trBar.ShowValueToolTip = true;
                trBar.LabelAppearance.Font = new Font("Tahoma", 6);
                for (int i = 0; i < speedTbProps.SpeedItems.Count; ++i)
                {
                    CamviewRibbonTrackbarItem spdItem = speedTbProps.SpeedItems[i];
                    if (spdItem != null)
                    {
                        // Each label sits at its entry's Value on the track; null entries are
                        // skipped.
                        trBar.Labels.Add(new TrackBarLabel(spdItem.Text, spdItem.Value, true));
                    }
                }

                // Custom control in the group, set the group height properly
                barItem.EditHeight = 40;

                // The commander becomes the returned wrapper, so CreateSpeedCommander can later
                // recognise it by type.
                DevExpressRibbonSpeedslider spdCmdr = new DevExpressRibbonSpeedslider(barItem, tbProps.Caption, groupItem, speedTbProps);
                trBar.SpeedSlider = spdCmdr;
                retVal = spdCmdr;
            }
            else
            {
                retVal = new DevExpressRibbonItem<BarEditItem>(barItem, tbProps.Caption, groupItem, tbProps.BarItemId);
            }
            retVal.RepItem = trBar;
            tbItem = retVal;
            return barItem;
        }

        /// <summary>
        /// Calendar cells for Saturdays that are active and in the normal state get a black
        /// foreground, except the cell for today. A Saturday that is not today turns black; today,
        /// even on a Saturday, keeps its default look.
        /// </summary>
        private class CustomCellStyleProvider : ICalendarCellStyleProvider
        {
            public void UpdateAppearance(CalendarCellStyle cell)
            {
                if (cell.Date.DayOfWeek == DayOfWeek.Saturday
                    && cell.Active
                    && cell.State == ObjectState.Normal
                    )
                {
                    var today = DateTime.Today;
                    // Day of year and year together identify today's date without comparing times.
                    if (cell.Date.DayOfYear != today.DayOfYear || cell.Date.Year != today.Year)
                    {
                        cell.Appearance.ForeColor = Color.Black;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a date editor in the ribbon with the props' display format, a date-time mask and
        /// a combo button, showing time editing only when WithTimeSelection is set. The
        /// DevExpressRibbonDateEditItem commander gets three callbacks that all work on the item's
        /// first link. The first opens the picker and returns its editor, the second decides
        /// whether a value may be written, and the third hides the editor again. A missing first
        /// link raises an exception that each callback catches, returning null or false.
        /// </summary>
        private BarEditItem CreateDateTimeRibbonItem(ICamViewRibbonDatetimePickerProps dtProps, ICamViewRibbonItem groupItem, out ICamViewRibbonItem dtpItem)
        {
            if (dtProps == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonDatetimePickerProps passed");
            }
            if (groupItem == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonItem for the ribbongroup passed");
            }


            DevExpress.XtraEditors.Repository.RepositoryItemDateEdit itemDtPicker = new RepositoryItemDateEdit();
            ribbon.RepositoryItems.Add(itemDtPicker);
            itemDtPicker.CalendarTimeEditing = dtProps.WithTimeSelection ? DefaultBoolean.True : DefaultBoolean.False;
            itemDtPicker.DisplayFormat.FormatString = dtProps.Format;
            itemDtPicker.DisplayFormat.FormatType = FormatType.Custom;
            itemDtPicker.Mask.MaskType = MaskType.DateTime;
            // hack: when using datetime mask <d> or <D> does not work, <G> does work.
            // so select a datetime editmask, but show only the date
            itemDtPicker.EditMask = dtProps.WithTimeSelection ? "G" : "D";
            itemDtPicker.CellStyleProvider = new CustomCellStyleProvider();
            itemDtPicker.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(ButtonPredefines.Combo));

            // The edit value starts at the props' CurrentTime.
            BarEditItem bei = new BarEditItem(ribbon.Manager, itemDtPicker){EditValue = dtProps.CurrentTime};

            DevExpressRibbonDateEditItem dtCmdr = new DevExpressRibbonDateEditItem(bei, dtProps.Caption, groupItem, 
                () => 
                {
                    // Focusing the first link and showing its editor opens the calendar; the
                    // active editor is returned, or null if the link is not an edit link.
                    try
                    {
                        // open dropdown calendar when artificially giving focus to the editcontrol
                        bei.Links[0].Focus();
                        BarEditItemLink bLink = bei.Links[0] as BarEditItemLink;
                        if (bLink == null)
                        {
                            return null;
                        }
                        bLink.ShowEditor();
                        return bLink.ActiveEditor;
                    }
                    catch (Exception ex)
                    {
                        ex.HandleException("DevExpressRibbonDateEditItem getPickerFunc");
                        return null;
                    }
                }, 
                () => 
                {
                    // Returns true only when the editor is open and the selection does not reach
                    // the end of the text. If no editor is open, it opens one and returns false.
                    // If the selection ends at the text end, the caret moves to the start and the
                    // call returns false. Example: with 10 characters of text, a caret at 4 with
                    // no selection gives 4 != 10 and returns true, while a caret at 10 resets to 0
                    // and returns false. An editor that is not a TextEdit also returns true.
                    try
                    {
                        // check if any characters are selected in the edit box: if so, do nothing
                        // only provide values to the control if nothing is selected
                        BarEditItemLink bLink = bei.Links[0] as BarEditItemLink;
                        if (bLink == null)
                        {
                            return false; 
                        }
                        if (bLink.ActiveEditor == null)
                        {
                            // open datetime picker control first: further actions will happen in OnPopupCloseUp handler
                            bLink.ShowEditor();
                            return false;
                        }
                        else
                        {
                            TextEdit edt = bLink.ActiveEditor as TextEdit;
                            if (edt != null && edt.SelectionStart + edt.SelectionLength == edt.Text.Length)
                            {
                                edt.SelectionStart = 0;
                                return false;
                            }
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        ex.HandleException("DevExpressRibbonDateEditItem pickerSetFocusHandler");
                        return false; 
                    }
                }, 
                () => 
                {
                    try
                    {
                        // the date value has been retrieved: hide the temporarily opened dropdown
                        BarEditItemLink bLink = bei.Links[0] as BarEditItemLink;
                        if (bLink != null)
                            bLink.HideEditor();
                    }
                    catch (Exception ex)
                    {
                        ex.HandleException("DevExpressRibbonDateEditItem pickerValueUpdatedHandler");
                    }
                }
                , dtProps.BarItemId);
            dtCmdr.RepItem = itemDtPicker;
            dtpItem = dtCmdr;
            return bei;
        }


        /// <summary>
        /// Shows a set of glyph buttons inside one ButtonEdit whose text box is hidden. Each button
        /// gets a bold HTML tooltip with its caption and keeps its props in Tag. A press on a
        /// button whose props have IsRepeat starts the ClickRepeater for that button. The result is
        /// wrapped in DevExpressRibbonButtonGroup together with the repository item and the props.
        /// </summary>
        private BarEditItem CreateButtonGroupRibbonItem(ICamViewRibbonButtonGroupProps props, ICamViewRibbonItem groupItem, out ICamViewRibbonItem buttonGroupItem)
        {
            if (props == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonButtonGroupProps passed");
            }
            if (props.ButtonProps == null)
            {
                throw new Exception("No items for the group passed");
            }
			if (groupItem == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonItem for the ribbongroup passed");
            }


			RepositoryItemButtonEdit buttonGroup = new RepositoryItemButtonEdit();
			ribbon.RepositoryItems.Add(buttonGroup);
            buttonGroup.ButtonPressed += (sender, e) =>
            {
                // The cast relies on every button carrying its props in Tag, as set in the loop
                // below.
                if (((ICamViewRibbonButtonProps)e.Button.Tag).IsRepeat)
                {
                    ClickRepeater.Instance.Repeat(e.Button);
                }
            };
			buttonGroup.TextEditStyle = TextEditStyles.HideTextEditor;
            // Clears the buttons the repository item starts with, so the group holds only the
            // buttons added from ButtonProps.
            buttonGroup.Buttons.Clear();
            foreach (var buttonProps in props.ButtonProps)
            {
                var html = new SuperToolTipSetupArgs();
                html.Contents.Text = "<b>" + buttonProps.Caption + "</b>";
                html.AllowHtmlText = DefaultBoolean.True;
                SuperToolTip btnTip = new SuperToolTip();
                btnTip.Setup(html);
                // The glyph comes from CamviewRibbonButtonImages by the props' ImageIndex; no
                // image offset applies here, unlike SetBaritemInRibbonGroup.
                EditorButton btn = new EditorButton(ButtonPredefines.Glyph, CamviewRibbonButtonImages.GetSmallImage((CamviewRibbonButtonImageIndex)buttonProps.ImageIndex), btnTip);
                btn.Tag = buttonProps;
                buttonGroup.Buttons.Add(btn);
            }
	
			BarEditItem editItem = new BarEditItem(ribbon.Manager, buttonGroup);
			
			buttonGroupItem = new DevExpressRibbonButtonGroup(editItem, groupItem, buttonGroup, props);
			return editItem;
        }

        /// <summary>
        /// Releases the instance resources in order: the gallery caption font, this instance's
        /// share of the check images, every context and the ClickRepeater instance, and then it
        /// restores the ribbon's image lists. An exception at any step is logged and the remaining
        /// steps are skipped.
        /// </summary>
        public void Dispose()
        {
            try
            {
                galleryCaptionFont.Dispose();

                if (!checkImagesReleased)
                {
                    checkImagesReleased = true;
                    // The collection is disposed only when the last live provider goes. Example:
                    // with two providers, the first Dispose brings the count to 1 and keeps the
                    // images, and the second brings it to 0 and releases them.
                    if (--liveProviders == 0 && icCheckImages != null)
                    {
                        icCheckImages.Dispose();
                        icCheckImages = null;
                    }
                }

                // call dispose on all contexts explicitly to clean up unused resources
                foreach (DevExpressRibbonContext ctx in contexts)
                {
                    ctx.Dispose();
                }
                ClickRepeater.Instance.Dispose();
                if (this.ribbon != null)
                {
                    // Puts back the lists captured by LoadImages, detaching the merged lists
                    // created by InitImages.
                    this.ribbon.Images = this.orgSmallImages;
                    this.ribbon.LargeImages = this.orgLargeImages;
                }
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "DevExpressRibbonProvider Dispose");
            }
        }

		/// <summary>
		/// Builds a two-row gallery of check items, one per CheckItems entry, all starting with the
		/// unchecked image from the shared collection. ItemCheckMode is None, so the checked state
		/// shows through the images that SetGalleryItemState swaps. The props are stored on the
		/// wrapper's Properties.
		/// </summary>
		private RibbonGalleryBarItem CreateGalleryItem(ICamViewRibbonCheckGroupProps props, ICamViewRibbonItem groupItem, out ICamViewRibbonItem galleryItem)
		{
			if (props == null)
			{
				throw new Exception("Unreferenced ICamViewRibbonCheckGroupProps passed");
			}
			if (props.CheckItems == null)
            {
				throw new Exception("No items for the group passed");
            }
			if (groupItem == null)
            {
				throw new Exception("Unreferenced ICamViewRibbonItem for the ribbongroup passed");
            }

			RibbonGalleryBarItem barItem = new RibbonGalleryBarItem();

            barItem.Gallery.Appearance.GroupCaption.Font = this.galleryCaptionFont;
            barItem.Gallery.Appearance.GroupCaption.Options.UseFont = true; // Set lower font for the caption.
            barItem.Gallery.CheckDrawMode = CheckDrawMode.ImageLeft; // Draw check marks near image on the left.
			barItem.Gallery.CheckSelectedItemViaKeyboard = true;
            barItem.Gallery.RowCount = 2; // The array will be folded as shown below:
                                          // [...., n/2],
                                          // [n/2+1, ..., n]

			if(props.CheckItems.Length > 0)
            {
				// Columns are n/2 rounded up, so the items fill two rows. Example: 5 items give 3
				// columns, with 3 items in the first row and 2 in the second. With no items
				// ColumnCount keeps its default.
				int columns = (int)Math.Ceiling(props.CheckItems.Length / 2.0);
				barItem.Gallery.ColumnCount = columns;
			}

			barItem.Gallery.ItemCheckMode = ItemCheckMode.None;
            barItem.Gallery.DistanceItemImageToText = 0;
            barItem.Gallery.DrawImageBackground = false;

            GalleryItemGroup groupDevExpres = new GalleryItemGroup();
            groupDevExpres.Caption = props.Caption;
            groupDevExpres.CaptionAlignment = GalleryItemGroupCaptionAlignment.Left;
            // Every gallery uses the shared check collection, so UnCheckImageIndex and
            // CheckImageIndex refer to the same two images everywhere.
            barItem.Gallery.Images = icCheckImages;
			for (int i = 0; i < props.CheckItems.Length; i++)
			{
				GalleryItem checkItem = new GalleryItem();
				string imageCaption = props.CheckItems[i].Caption;
				checkItem.Caption = imageCaption;
				checkItem.ImageIndex = UnCheckImageIndex;
				groupDevExpres.Items.Add(checkItem);
			}
            barItem.Gallery.Groups.Add(groupDevExpres);
            barItem.Gallery.ItemImageLocation = DevExpress.Utils.Locations.Left; // Set the images' location. 
            // The group caption is shown only when the props give one.
            barItem.Gallery.ShowGroupCaption = !string.IsNullOrEmpty(props.Caption); // Show the caption.
			barItem.Gallery.ShowItemText = true;
			barItem.Gallery.ShowItemImage = true;
            // The negative paddings pull the image and text closer inside each item.
            barItem.Gallery.ItemImagePadding = new SkinPaddingEdges(0, 0, 0, -3);
            barItem.Gallery.ItemTextPadding = new SkinPaddingEdges(0, -1, 0, -1);

			DevExpressRibbonItem<RibbonGalleryBarItem> retVal = new DevExpressRibbonItem<RibbonGalleryBarItem>(barItem, props.Caption, groupItem, props.BarItemId);
			retVal.Properties = props;
			galleryItem = retVal;
			return barItem;
		}

        /// <summary>
        /// Sets the item's image indexes, its size and its edit width, then links it into the page
        /// group. The props' ImageIndex counts from the start of the caller's image lists, so the
        /// offsets from LoadImages are added. Example: ImageIndex 3 with small offset 12 and large
        /// offset 4 gives ImageIndex 15 and LargeImageIndex 7.
        /// </summary>
        private void SetBaritemInRibbonGroup(BarItem barItem, ICamViewRibbonButtonProps props, RibbonPageGroup pageGroup)
        {
            if (barItem == null)
            {
                throw new Exception("Unreferenced BarItem passed");
            }
            if (props == null)
            {
                throw new Exception("Unreferenced ICamViewRibbonButtonProps passed");
            }
            if (pageGroup == null)
            {
                throw new Exception("Unreferenced RibbonPageGroup passed");
            }

            barItem.ImageIndex = props.ImageIndex + this.imageIndexOffset;
            barItem.LargeImageIndex = props.ImageIndex + this.largeImageIndexOffset;

            if (!props.IsLarge)
            {
                // Items that are not large are shown small with their text.
                barItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText; // just show 16x16 icon when the item is not the primary one 
            }

            if (props.EditWidth.HasValue)
            {
                // EditWidth applies only when it is positive and the item is a BarEditItem; other
                // items ignore it.
                if (props.EditWidth.Value > 0)
                {
                    BarEditItem beiTool = barItem as BarEditItem;
                    if (beiTool != null)
                        beiTool.EditWidth = props.EditWidth.Value;
                }
            }


            // AddSeparatorBefore sets the link's begin-group flag, which puts a separator before
            // the item.
            pageGroup.ItemLinks.Add(barItem, props.AddSeparatorBefore);
        }

		#endregion

        /// <summary>
        /// Selects the tab remembered by the last ActivateTab call. It does nothing if no tab was
        /// activated or if ActivateHomeTab ran after it.
        /// </summary>
        public void ReactivateActiveTab()
        {
            if (lastActiveTab != null)
            {
                this.ActivateTab(lastActiveTab);
            }
        }
    }

}
