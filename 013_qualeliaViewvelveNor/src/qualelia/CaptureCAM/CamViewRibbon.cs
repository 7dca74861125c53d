// The ribbon contract between the camera view and its host (qualelia.CaptureCAM): the view describes
// tabs, groups and items through the *Props types; a provider (013's DevExpressRibbonProvider, created by
// 005's LiveViewControl) builds them and hands back ICamViewRibbonItem handles.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Describes ribbon content as plain property objects and defines the handles a provider
    /// returns once it has built that content. The view fills CamviewRibbonButton objects and their
    /// subclasses, each carrying a bar item id, caption, image index and layout flags, and passes
    /// them to ICamViewRibbonProvider. Building goes top down: a context first, then tabs inside a
    /// context, groups inside a tab and buttons inside a group, each call taking the handle
    /// returned by the level above. The returned ICamViewRibbonItem handles are then used to read
    /// and set values, change check states, show or hide parts and attach the click, edit-value and
    /// check-change handlers declared here.
    /// </summary>
    public delegate void CamviewRibbonEditValueChanged(ICamViewRibbonItem item, object value);

    public delegate void CamviewRibbonCheckGroupItemCheckChanged(object sender, CamviewRibbonCheckGroupItemCheckChangedEventArgs e);

    /// <summary>
    /// Reports which entry of a check group changed and its new state; both values are set once by
    /// the constructor and are read-only afterwards.
    /// </summary>
    public class CamviewRibbonCheckGroupItemCheckChangedEventArgs : EventArgs
    {
        public int Index { get; private set; }
        public bool Checked { get; private set; }

        public CamviewRibbonCheckGroupItemCheckChangedEventArgs(int index, bool isChecked)
        {
            Index = index;
            Checked = isChecked;
        }
    }

    /// <summary>
    /// Builds the ribbon parts the camera view asks for.
    /// </summary>
    public interface ICamViewRibbonProvider
    {
        bool ProvidesRibbon { get; }
        ICamViewRibbonContext[] RibbonContexts { get; }
        /// <summary>
        /// Image indexes in the props (ImageIndex, SelectedItemImageIndex,
        /// UnselectedItemImageIndex) are positions in lists like these; CamviewRibbonButtonImages
        /// supplies a small and a large list, each indexed by the numeric
        /// CamviewRibbonButtonImageIndex value.
        /// </summary>
        void LoadImages(ImageList ilSmallImages, ImageList ilLargeImages);
        ICamViewRibbonItem GetActiveTab();
        ICamViewRibbonContext CreateContext(string caption, Color background, bool showContext);
        /// <summary>
        /// Each Create call takes the handle from the level above: a context here, a tab for
        /// CreateGroups and a group for CreateButtons, so contexts must exist before tabs and tabs
        /// before groups.
        /// </summary>
        ICamViewRibbonItem[] CreateTabs(string[] captions, ICamViewRibbonContext context);
        ICamViewRibbonItem[] CreateGroups(string[] captions, ICamViewRibbonItem tab);
        /// <summary>
        /// The array is typed as the base props interface but may hold any of the subclasses below:
        /// toggle, drop-down, trackbar, speed slider, date picker, button group or check group.
        /// </summary>
        ICamViewRibbonItem[] CreateButtons(ICamViewRibbonButtonProps[] buttonProps, ICamViewRibbonItem group);
        void ActivateTab(ICamViewRibbonItem tab);
        void ActivateHomeTab();
        /// <summary>
        /// speeds is a list of labelled positions of the same kind as
        /// ICamViewRibbonSpeedSliderProps.SpeedItems; by the time a speed slider exists, their
        /// Value fields are already scaled by TickFrequence.
        /// </summary>
        ISpeedCommander CreateSpeedCommander(ICamViewRibbonItem speedItem, List<CamviewRibbonTrackbarItem> speeds);
    }

    /// <summary>
    /// A context (coloured category) holding tabs.
    /// </summary>
    public interface ICamViewRibbonContext : IDisposable, IEquatable<ICamViewRibbonContext>, IEquatable<string>
    {
        Guid Id { get; }
        string Caption { get; set; }
        Color Background { get; set; }
        ICamViewRibbonItem[] Tabs { get; }
        void Show();
        void Hide();
    }

    /// <summary>
    /// A tab, group or item built by the provider.
    /// </summary>
    public interface ICamViewRibbonItem : IDisposable, IEquatable<ICamViewRibbonItem>, IEquatable<string>
    {
        Guid Id { get; }
        string Caption { get; set; }
        int BarItemId { get; }
        ICamViewRibbonItem Parent { get; }
        ICamViewRibbonItem[] Children { get; }
        bool Enabled { get; set; }
        bool IsVisible { get; }
        void AddChild(ICamViewRibbonItem child);
        ICamViewRibbonItem GetChild(string caption);
        void SetValue(object value);
        object GetValue();
        void SetImage(Image img);
        /// <summary>
        /// The two allow flags are passed with each call and carry the same meaning as
        /// AllowMultipleSelect and AllowNoSelection on ICamViewRibbonCheckGroupProps; the getter
        /// below returns bool?, so it can answer with no state at all.
        /// </summary>
        bool SetCheckItemCheckedState(int index, bool isChecked, bool allowMultipleSelect, bool allowNoSelect);
        bool? GetCheckItemCkeckedState(int index);
        void Show();
        void Hide();
        void AddButtonHandler(EventHandler handler);
        void RemoveButtonHandler(EventHandler handler);
        /// <summary>
        /// Unlike the button click, which uses a plain EventHandler, this handler receives the item
        /// handle itself together with the new value.
        /// </summary>
        void AddEditValueChangedHandler(CamviewRibbonEditValueChanged handler);
        void RemoveEditValueChangedHandler(CamviewRibbonEditValueChanged handler);
        void AddCheckgroupItemChangedHandler(CamviewRibbonCheckGroupItemCheckChanged handler);
        void RemoveCheckgroupItemChangedHandler(CamviewRibbonCheckGroupItemCheckChanged handler);
    }

    public interface ICamViewRibbonButtonProps
    {
        int BarItemId { get; }
        string Caption { get; }
        int ImageIndex { get; }
        bool IsLarge { get; }
        bool AddSeparatorBefore { get; }
        bool IsStatic { get; }
        bool IsRepeat { get; }
        /// <summary>
        /// This is nullable: trackbars built through CamViewRibbonTrackbar always carry a number,
        /// while CamViewRibbonSpeedSlider resets it to null.
        /// </summary>
        int? EditWidth { get; }
    }

    public interface ICamViewRibbonToggleButtonProps : ICamViewRibbonButtonProps
    {
        bool IsChecked { get; }
    }

    public interface ICamviewRibbonDropDownButtonProps : ICamViewRibbonButtonProps
    {
        bool ActAsDropDown { get; }
        int SelectedItemImageIndex { get; }
        int UnselectedItemImageIndex { get; }
    }

    public interface ICamViewRibbonTrackbarProps : ICamViewRibbonButtonProps
    {
        int Minimum { get; }
        int Maximum { get; }
        int LargeChange { get; }
        int SmallChange { get; }
    }

    public interface ICamViewRibbonSpeedSliderProps : ICamViewRibbonTrackbarProps
    {
        int TickFrequence { get; }
        List<CamviewRibbonTrackbarItem> SpeedItems { get; }
    }

    public interface ICamViewRibbonDatetimePickerProps : ICamViewRibbonButtonProps
    {
        DateTime CurrentTime { get; }
        string Format { get; }
        bool WithTimeSelection { get; }
    }

    public interface ICamViewRibbonButtonGroupProps : ICamViewRibbonButtonProps
    {
        ICamViewRibbonButtonProps[] ButtonProps { get; }
    }

    /// <summary>
    /// A check entry is a full button description plus its Index inside the group.
    /// </summary>
    public interface ICamViewCheckGroupItem : ICamViewRibbonButtonProps
    {
        int Index { get; }
    }

    public interface ICamViewRibbonCheckGroupProps : ICamViewRibbonButtonProps
    {
        ICamViewCheckGroupItem[] CheckItems { get; }
        bool AllowMultipleSelect { get; }
        bool AllowNoSelection { get; }
    }

    /// <summary>
    /// One labelled position of a speed trackbar; Tag holds the speed.
    /// </summary>
    public class CamviewRibbonTrackbarItem
    {
        /// <summary>
        /// Holds the labelled step count until a CamViewRibbonSpeedSlider is built over the item;
        /// that constructor multiplies it by TickFrequence in place, so the same object then holds
        /// the trackbar position.
        /// </summary>
        public int Value { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }

        public CamviewRibbonTrackbarItem(int value, string text, object tag)
        {
            Value = value;
            Text = text;
            Tag = tag;
        }
    }

    /// <summary>
    /// Base props class: BarItemId, Caption, ImageIndex and IsLarge are fixed by the constructor,
    /// while the separator, static, repeat and edit-width settings keep public setters, so
    /// subclasses and callers can set them after construction.
    /// </summary>
    public class CamviewRibbonButton : ICamViewRibbonButtonProps
    {
        public int BarItemId { get; private set; }
        public string Caption { get; private set; }
        public int ImageIndex { get; private set; }
        public bool IsLarge { get; private set; }
        public bool AddSeparatorBefore { get; set; }
        public bool IsStatic { get; set; }
        public bool IsRepeat { get; set; }
        public int? EditWidth { get; set; }

        public CamviewRibbonButton(int barItemId, string caption, CamviewRibbonButtonImageIndex imageIndex, bool isLarge)
        {
            BarItemId = barItemId;
            Caption = caption;
            // Stores the enum's numeric value, so None and Undefined both become -1, and
            // BrightnessPic, the first real image, becomes 0.
            ImageIndex = (int)imageIndex;
            IsLarge = isLarge;
        }

        /// <summary>
        /// The shorter overload builds a large button.
        /// </summary>
        public CamviewRibbonButton(int barItemId, string caption, CamviewRibbonButtonImageIndex imageIndex)
            : this(barItemId, caption, imageIndex, true)
        {
        }
    }

    public class CamviewRibbonToggleButton : CamviewRibbonButton, ICamViewRibbonToggleButtonProps
    {
        public bool IsChecked { get; private set; }

        public CamviewRibbonToggleButton(int barItemId, string caption, CamviewRibbonButtonImageIndex imageIndex, bool isLarge, bool isChecked)
            : base(barItemId, caption, imageIndex, isLarge)
        {
            IsChecked = isChecked;
        }

        /// <summary>
        /// Runs the five-argument constructor first, then sets the separator flag that constructor
        /// leaves false.
        /// </summary>
        public CamviewRibbonToggleButton(int barItemId, string caption, CamviewRibbonButtonImageIndex imageIndex, bool isLarge, bool isChecked, bool addSeparatorBefore)
            : this(barItemId, caption, imageIndex, isLarge, isChecked)
        {
            AddSeparatorBefore = addSeparatorBefore;
        }
    }

    public class CamviewRibbonDropDownButton : CamviewRibbonButton, ICamviewRibbonDropDownButtonProps
    {
        public bool ActAsDropDown { get; set; }
        public int SelectedItemImageIndex { get; private set; }
        public int UnselectedItemImageIndex { get; private set; }

        /// <summary>
        /// Drop-down buttons are always built small; ActAsDropDown starts false, and the two extra
        /// image indexes are plain ints that are stored as given.
        /// </summary>
        public CamviewRibbonDropDownButton(int barItemId, string caption, CamviewRibbonButtonImageIndex imageIndex, int selectedItemImageIndex, int unselectedItemImageIndex)
            : base(barItemId, caption, imageIndex, false)
        {
            SelectedItemImageIndex = selectedItemImageIndex;
            UnselectedItemImageIndex = unselectedItemImageIndex;
        }
    }

    public class CamViewRibbonTrackbar : CamviewRibbonButton, ICamViewRibbonTrackbarProps
    {
        public int Minimum { get; protected set; }
        public int Maximum { get; protected set; }
        public int LargeChange { get; protected set; }
        public int SmallChange { get; protected set; }

        /// <summary>
        /// Sets the whole range and always writes a non-null EditWidth, so a plain trackbar never
        /// has an unset edit width.
        /// </summary>
        public CamViewRibbonTrackbar(int barItemId, string caption, CamviewRibbonButtonImageIndex imageIndex, bool isLarge,
            int minimum, int maximum, int largeChange, int smallChange, bool addSeparatorBefore, int editWidth)
            : base(barItemId, caption, imageIndex, isLarge)
        {
            Minimum = minimum;
            Maximum = maximum;
            LargeChange = largeChange;
            SmallChange = smallChange;
            AddSeparatorBefore = addSeparatorBefore;
            EditWidth = editWidth;
        }

        /// <summary>
        /// Same as the full constructor with addSeparatorBefore passed as false.
        /// </summary>
        public CamViewRibbonTrackbar(int barItemId, string caption, CamviewRibbonButtonImageIndex imageIndex, bool isLarge,
            int minimum, int maximum, int largeChange, int smallChange, int editWidth)
            : this(barItemId, caption, imageIndex, isLarge, minimum, maximum, largeChange, smallChange, false, editWidth)
        {
        }
    }

    /// <summary>
    /// The speed trackbar: the item values (signed step counts) are spread TickFrequence apart, so
    /// the slider moves in fine steps between the labelled speeds.
    /// </summary>
    public class CamViewRibbonSpeedSlider : CamViewRibbonTrackbar, ICamViewRibbonSpeedSliderProps
    {
        /// <summary>
        /// The factor between one labelled speed step and trackbar units.
        /// </summary>
        public const int DefaultTickFrequence = 10;

        public int TickFrequence { get; private set; }
        public List<CamviewRibbonTrackbarItem> SpeedItems { get; private set; }

        /// <summary>
        /// The base call sets Minimum and Maximum to 0, LargeChange to DefaultTickFrequence and
        /// SmallChange to 1, so one large change moves exactly one labelled step and one small
        /// change moves a tenth of a step.
        /// </summary>
        public CamViewRibbonSpeedSlider(int barItemId, string caption, bool isLarge, List<CamviewRibbonTrackbarItem> speedItems)
            : base(barItemId, caption, CamviewRibbonButtonImageIndex.None, isLarge, 0, 0, DefaultTickFrequence, 1, 0)
        {
            // Clears the 0 that the base constructor wrote, so this slider carries no edit width.
            EditWidth = null;
            TickFrequence = DefaultTickFrequence;
            // A null list becomes empty, which skips the range step below and leaves Minimum and
            // Maximum at 0.
            SpeedItems = speedItems ?? new List<CamviewRibbonTrackbarItem>();
            // Scales the caller's item objects in place: values -2, 0 and 3 become -20, 0 and 30.
            // The list is kept as given, so a second slider built over the same items multiplies
            // them again (-200, 0, 300).
            foreach (var item in SpeedItems)
            {
                // Null entries are skipped but stay in SpeedItems.
                if (item != null)
                    item.Value *= TickFrequence;
            }
            // The range is taken from the first and last entries, so the list is read as ordered
            // from lowest to highest; with -20, 0 and 30 the trackbar spans -20 to 30.
            if (SpeedItems.Count > 0)
            {
                Minimum = SpeedItems[0].Value;
                Maximum = SpeedItems[SpeedItems.Count - 1].Value;
            }
        }
    }

    /// <summary>
    /// A small entry with empty caption and no image; CurrentTime is the starting value and Format
    /// is passed on as given.
    /// </summary>
    public class CamviewRibbonDatetimePicker : CamviewRibbonButton, ICamViewRibbonDatetimePickerProps
    {
        public DateTime CurrentTime { get; private set; }
        public string Format { get; private set; }
        public bool WithTimeSelection { get; private set; }

        public CamviewRibbonDatetimePicker(int barItemId, DateTime currentTime, string format, bool withTimeSelection, bool addSeparatorBefore)
            : base(barItemId, string.Empty, CamviewRibbonButtonImageIndex.None, false)
        {
            CurrentTime = currentTime;
            Format = format;
            WithTimeSelection = withTimeSelection;
            AddSeparatorBefore = addSeparatorBefore;
        }
    }

    /// <summary>
    /// Nests other props under one small entry with empty caption and no image; ButtonProps is
    /// stored as given, including null.
    /// </summary>
    public class CamviewRibbonButtonGroup : CamviewRibbonButton, ICamViewRibbonButtonGroupProps
    {
        public ICamViewRibbonButtonProps[] ButtonProps { get; private set; }

        public CamviewRibbonButtonGroup(int barItemId, ICamViewRibbonButtonProps[] buttonProps)
            : base(barItemId, string.Empty, CamviewRibbonButtonImageIndex.None, false)
        {
            ButtonProps = buttonProps;
        }
    }

    /// <summary>
    /// A small, imageless entry whose check items are stored as given; the two allow flags are the
    /// selection rules that SetCheckItemCheckedState also takes per call.
    /// </summary>
    public class CamviewRibbonCheckGroup : CamviewRibbonButton, ICamViewRibbonCheckGroupProps
    {
        public ICamViewCheckGroupItem[] CheckItems { get; private set; }
        public bool AllowMultipleSelect { get; private set; }
        public bool AllowNoSelection { get; private set; }

        public CamviewRibbonCheckGroup(int barItemId, string caption, bool addSeparatorBefore, ICamViewCheckGroupItem[] checkItems, bool allowMultipleSelect, bool allowNoSelection)
            : base(barItemId, caption, CamviewRibbonButtonImageIndex.None, false)
        {
            AddSeparatorBefore = addSeparatorBefore;
            CheckItems = checkItems;
            AllowMultipleSelect = allowMultipleSelect;
            AllowNoSelection = allowNoSelection;
        }
    }
}
