/*
 * Wraps a DevExpress ribbon component (a bar item, a ribbon page or another component) behind the
 * ICamViewRibbonItem interface, so callers can read and set values, captions, images, visibility
 * and enabled state without touching DevExpress types. Callers' handlers are attached through
 * small wrapper objects that translate DevExpress events (item clicks, trackbar and date-edit
 * value changes, gallery check changes) into the application's own delegate signatures. Each
 * wrapper is kept in a per-kind list keyed by the caller's delegate, which lets a handler be added
 * only once and later be found again to unsubscribe the exact DevExpress delegate. Items form a
 * tree: the full constructor registers the new item with its parent, and Dispose walks down
 * through the children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.Logging;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors.Controls;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// This class wraps a DevExpress instance
    /// </summary>
    public class DevExpressRibbonItem<T> : ICamViewRibbonItem, IDisposable, IEquatable<ICamViewRibbonItem>, IEquatable<string>
        where T : Component
    {
        /// <summary>
        /// This wrapper class that contains a DevExpress-Handler with his corresponding qualelia-handler.
        /// The DevExpress-Handler removes the qualelia-handler when calling Dispose.
        /// </summary>
        private abstract class DxEditorHandler : IDisposable
        {
            /// <summary>
            /// The caller's delegate; Add/Remove methods look wrappers up by reference equality
            /// against this value.
            /// </summary>
            public CamviewRibbonEditValueChanged QualeliaHandler { get; private set; }
            /// <summary>
            /// Set by each derived class to its own method, so the same delegate instance can later
            /// be passed to both += and -= on the repository item.
            /// </summary>
            public EventHandler DxHandlerValueChanged { get; protected set; }
            protected ICamViewRibbonItem CamViewItem { get; private set; }

            /// <summary>
            /// True only while UpdateBarEditItem pushes a value back into the bar item; the
            /// value-changed handlers check it through HandleEditChangedEvent.
            /// </summary>
            bool isUpdatingBarEditItem;

            protected bool HandleEditChangedEvent
            {
                get { return !isUpdatingBarEditItem; }
            }

            protected DxEditorHandler(CamviewRibbonEditValueChanged handler, ICamViewRibbonItem qualeliaItem)
            {
                this.QualeliaHandler = handler;
                this.CamViewItem = qualeliaItem;
            }

            /// <summary>
            /// Writes the value back through the wrapped item's SetValue with the flag raised, so
            /// an EditValueChanged this handler receives synchronously during that write is ignored
            /// instead of invoking the caller's handler a second time. The finally block clears the
            /// flag even if SetValue throws, otherwise every later event would be dropped.
            /// </summary>
            protected void UpdateBarEditItem(object value)
            {
                try
                {
                    isUpdatingBarEditItem = true;
                    if (CamViewItem != null)
                    {
                        CamViewItem.SetValue(value);
                    }
                }
                finally
                {
                    isUpdatingBarEditItem = false;
                }
            }

            /// <summary>
            /// Only drops the delegate references; it does not detach anything from DevExpress
            /// events, and handlers reading null here return early.
            /// </summary>
            public virtual void Dispose()
            {
                this.QualeliaHandler = null;
                this.DxHandlerValueChanged = null;
            }
        }

        private class DxTrackBarHandler : DxEditorHandler
        {
            public DxTrackBarHandler(CamviewRibbonEditValueChanged handler, ICamViewRibbonItem qualeliaItem)
                : base(handler, qualeliaItem)
            {
                DxHandlerValueChanged = OnDxHandler;
            }

            /// <summary>
            /// Runs when the trackbar repository item changes. For a speed slider the raw EditValue
            /// is first mapped through OnSliderValueChanged and the mapped value is passed on
            /// without being written back; for any other item the raw value is forwarded and then
            /// stored in the bar item.
            /// </summary>
            private void OnDxHandler(object sender, EventArgs e)
            {
                // Bails out during a write-back, after Dispose (null handler), or when no owning
                // item was given.
                if (!(HandleEditChangedEvent && CamViewItem != null && QualeliaHandler != null)) { return; }

                var tbSender = sender as TrackBarControl;
                if (tbSender != null)
                {
                    var speedslider = CamViewItem as DevExpressRibbonSpeedslider;
                    var newValue = (speedslider != null) ? speedslider.OnSliderValueChanged(tbSender.EditValue) : tbSender.EditValue;

                    QualeliaHandler.Invoke(CamViewItem, newValue);
                    if (speedslider == null)
                    {
                        UpdateBarEditItem(newValue);
                    }
                }
            }
        }

        /// <summary>
        /// Listens to three date-edit events: plain value changes, the Delete button, and the popup
        /// closing with an accepted value.
        /// </summary>
        private class DxDateEditHandler : DxEditorHandler
        {
            public ButtonPressedEventHandler DxHandlerButtonClicked { get; set; }

            public CloseUpEventHandler DxHandlerCloseUp { get; set; }

            public DxDateEditHandler(CamviewRibbonEditValueChanged handler, ICamViewRibbonItem qualeliaItem)
                : base(handler, qualeliaItem)
            {
                DxHandlerValueChanged = OnValueChanged;
                DxHandlerButtonClicked = OnButtonClicked;
                DxHandlerCloseUp = OnCloseUp;
            }

            private void OnValueChanged(object sender, EventArgs e)
            {
                if (!(HandleEditChangedEvent && QualeliaHandler != null && CamViewItem != null)) { return; }

                var dateEdit = sender as DateEdit;
                if (dateEdit != null)
                {
                    QualeliaHandler.Invoke(CamViewItem, dateEdit.EditValue);
                    UpdateBarEditItem(dateEdit.EditValue);
                }
            }

            /// <summary>
            /// Only the Delete button kind is handled; DoValidate runs before EditValue is read, so
            /// the value forwarded and stored is the one after validation.
            /// </summary>
            private void OnButtonClicked(object sender, ButtonPressedEventArgs e)
            {
                if (!(HandleEditChangedEvent && QualeliaHandler != null && CamViewItem != null)) { return; }

                if (e.Button != null && e.Button.Kind == ButtonPredefines.Delete)
                {
                    var dateEdit = sender as DateEdit;
                    if (dateEdit != null)
                    {
                        dateEdit.DoValidate();
                        QualeliaHandler.Invoke(CamViewItem, dateEdit.EditValue);
                        UpdateBarEditItem(dateEdit.EditValue);
                    }
                }
            }

            /// <summary>
            /// Acts only when the popup was accepted and the editor's current DateTime equals the
            /// accepted one, for example the user picks the date already shown; that case is then
            /// forwarded through OnValueChanged, which also applies the write-back guard and null
            /// checks. Non-DateTime values on either side are ignored.
            /// </summary>
            private void OnCloseUp(object sender, CloseUpEventArgs e)
            {
                if (!e.AcceptValue) { return; }
                var dateEdit = sender as DateEdit;

                if (dateEdit != null
                    && dateEdit.EditValue is DateTime
                    && e.Value is DateTime
                    && (DateTime)dateEdit.EditValue == (DateTime)e.Value)
                {
                    OnValueChanged(sender, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Clears the button delegate on top of the base class fields; the CloseUp delegate
            /// keeps its reference.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();
                DxHandlerButtonClicked = null;
            }
        }

        /// <summary>
        /// This wrapper class that contains a DevExpress-Handler with his corresponding qualelia-handler.
        /// The DevExpress-Handler removes the qualelia-handler when calling Dispose.
        /// </summary>
        private class DxButtonHandler : IDisposable
        {
            public EventHandler QualeliaHandler { get; private set; }
            public ItemClickEventHandler DxHandler { get; private set; }

            public DxButtonHandler(EventHandler handler, ItemClickEventHandler buttonHandler)
            {
                this.QualeliaHandler = handler;
                this.DxHandler = buttonHandler;
            }

            public void Dispose()
            {
                QualeliaHandler = null;
                DxHandler = null;
            }
        }


        /// <summary>
        /// Bridges a RibbonGalleryBarItem to the check-group props: clicks toggle items under the
        /// props' selection rules, and check changes are reported with the index of the matching
        /// check item.
        /// </summary>
        private class DxGalleryItemHandler : IDisposable
        {
            public CamviewRibbonCheckGroupItemCheckChanged QualeliaHandler { get; private set; }
            public GalleryItemEventHandler DxHandler { get; private set; }
            public GalleryItemClickEventHandler DxClickHandler { get; private set; }
            ICamViewRibbonCheckGroupProps props;

            public DxGalleryItemHandler(ICamViewRibbonCheckGroupProps galleryProps, CamviewRibbonCheckGroupItemCheckChanged handler)
            {
                this.QualeliaHandler = handler;
                DxHandler = OnGalleryItemCheckChanged;
                DxClickHandler = OnGalleryItemClicked;
                this.props = galleryProps;
            }

            /// <summary>
            /// Maps the DevExpress item to a props check item by exact (case-sensitive) caption
            /// match; the first match wins, and a gallery item whose caption has no match raises
            /// nothing. The reported index is the check item's own Index, not its position in the
            /// gallery.
            /// </summary>
            private void OnGalleryItemCheckChanged(object sender, GalleryItemEventArgs e)
            {
                if (QualeliaHandler != null && props != null && props.CheckItems != null && e.Item != null)
                {
                    var item = props.CheckItems.FirstOrDefault(ci => ci != null && ci.Caption == e.Item.Caption);
                    if (item != null)
                    {
                        var eventArgs = new CamviewRibbonCheckGroupItemCheckChangedEventArgs(item.Index, e.Item.Checked);
                        QualeliaHandler.Invoke(sender, eventArgs);
                    }
                }
            }

            /// <summary>
            /// Delegates the actual check toggling to the provider, passing whether several items
            /// may be checked at once and whether none may be checked.
            /// </summary>
            private void OnGalleryItemClicked(object sender, GalleryItemClickEventArgs e)
            {
                if (props != null)
                {
                    DevExpressRibbonProvider.ToggleItemState(props.AllowMultipleSelect, props.AllowNoSelection, e.Item);
                }
            }

            public void Dispose()
            {
                this.QualeliaHandler = null;
                this.DxHandler = null;
                this.DxClickHandler = null;
            }
        }


            #region fields
        /// <summary>
        /// Raw wrapped component; always set through the Item property so barItem stays in sync.
        /// </summary>
        private T _item;
        private List<ICamViewRibbonItem> _children = new List<ICamViewRibbonItem>();
        private string _caption = String.Empty;

        /// <summary>
        /// One wrapper per distinct caller delegate for each event kind; these lists give duplicate
        /// detection on add and the DevExpress delegate to unsubscribe on remove.
        /// </summary>
        private List<DxButtonHandler> ButtonHandlersList = new List<DxButtonHandler>();
        private List<DxTrackBarHandler> TrackBarHandlersList = new List<DxTrackBarHandler>();
        private List<DxDateEditHandler> DateEditHandlersList = new List<DxDateEditHandler>();
        private List<DxGalleryItemHandler> GalleryHandlersList = new List<DxGalleryItemHandler>();
        #endregion fields


        #region DevExpressRibbonItem constructor
        /// <summary>
        /// Item is assigned first because BarItemId writes into the cached bar item; when T is not
        /// a BarItem the id is not stored and the getter reports 1000. A non-null parent gets this
        /// item added to its children, deduplicated by the freshly generated Id.
        /// </summary>
        public DevExpressRibbonItem(T item, string caption, ICamViewRibbonItem parent, int barItemId = 1000)
        {
            this.Item = item;
            this.Id = Guid.NewGuid();
            this._caption = caption;
            this.Parent = parent;
            BarItemId = barItemId;
            if (parent != null)
            {
                parent.AddChild(this);
            }
        }

        public DevExpressRibbonItem(T item, string caption)
            : this(item, caption, null, 1000)
        {}

        /// <summary>
        /// Only stores the item: no Id is generated, the caption stays empty, BarItemId is not
        /// written and no parent is registered.
        /// </summary>
        public DevExpressRibbonItem(T item)
        {
            this.Item = item;
        }

        #endregion DevExpressRibbonItem constructor


        #region protected methods

        /// <summary>
        /// A check-style button accepts only a boxed bool, which sets its pressed state; a repeat
        /// button accepts only a boxed int, which becomes its repeat interval. An edit item takes
        /// any value, null included. For any other combination, e.g. a plain button given a string,
        /// nothing changes.
        /// </summary>
        private void SetValue(BarItem dxItem, Object value)
        {
            BarButtonItem barButton = dxItem as BarButtonItem;
            if (barButton != null)
            {
                if (barButton.ButtonStyle == BarButtonStyle.Check && value != null && value.GetType() == typeof(bool))
                {
                    barButton.Down = (bool)value;
                    return;
                }
                DevExpressRepeatBarButtonItem repeatBtn = barButton as DevExpressRepeatBarButtonItem;
                if (repeatBtn != null && value != null && value.GetType() == typeof(int))
                {
                    repeatBtn.ChangeInterval((int)value);
                    return;
                }
            }

            var uiItem = dxItem as BarEditItem;
            if (uiItem != null)
            {
                uiItem.EditValue = value;
                return;
            }
        }

        /// <summary>
        /// Mirrors SetValue for reading: check buttons report Down, edit items their EditValue, and
        /// everything else, including repeat buttons, returns null.
        /// </summary>
        private object GetValue(BarItem dxItem)
        {
            BarButtonItem barButton = dxItem as BarButtonItem;
            if (barButton != null)
            {
                if (barButton.ButtonStyle == BarButtonStyle.Check)
                {
                    return barButton.Down;
                }
            }
            var uiItem = dxItem as BarEditItem;
            if (uiItem != null)
            {
                return uiItem.EditValue;
            }
            return null;
            
        }

        /// <summary>
        /// A delegate already registered is skipped. The click is adapted by a lambda that drops
        /// ItemClickEventArgs and passes EventArgs.Empty; that lambda instance is stored in the
        /// list because only the same instance can later be removed from ItemClick. If the wrapped
        /// item is a repeat button, the handler is additionally attached to its OnBarClicked event.
        /// </summary>
        private void AddButtonHandler(BarItem dxItem, EventHandler handler)
        {
            if (dxItem == null || handler == null) { return; }
            if (ButtonHandlersList.Any(h => h.QualeliaHandler == handler)) { return; }

            ItemClickEventHandler dxHandler =
                (sender, e) => handler(sender, EventArgs.Empty);
            dxItem.ItemClick += dxHandler;

            ButtonHandlersList.Add(new DxButtonHandler(handler, dxHandler));

            DevExpressRepeatBarButtonItem repeatBarBtn = _item as DevExpressRepeatBarButtonItem;
            if (repeatBarBtn != null)
            {
                repeatBarBtn.OnBarClicked += handler;
            }
        }

        /// <summary>
        /// Only acts when the item is a BarButtonItem; the stored lambda is unsubscribed and its
        /// wrapper dropped, and the repeat-button subscription is removed whether or not a wrapper
        /// was found.
        /// </summary>
        private void RemoveButtonHandler(BarItem dxItem, EventHandler handler)
        {
            if (dxItem == null || handler == null) { return; }

            var item = dxItem as BarButtonItem;
            if (item != null)
            {
                var dxHandler = ButtonHandlersList.FirstOrDefault(h => h.QualeliaHandler == handler);
                if (dxHandler != null)
                {
                    item.ItemClick -= dxHandler.DxHandler;
                    ButtonHandlersList.Remove(dxHandler);
                }

                DevExpressRepeatBarButtonItem repeatBarBtn = _item as DevExpressRepeatBarButtonItem;
                if (repeatBarBtn != null)
                {
                    repeatBarBtn.OnBarClicked -= handler;
                }
            }
        }

        /// <summary>
        /// Each distinct caller delegate gets its own DxTrackBarHandler bound to this item,
        /// subscribed to the repository item's EditValueChanged.
        /// </summary>
        private void AddTrackbarHandler(DevExpressRepositoryItemTrackbar tbRep, CamviewRibbonEditValueChanged handler)
        {
            if (tbRep != null && handler != null)
            {
                if (TrackBarHandlersList.Any(h => h.QualeliaHandler == handler)) { return; }

                var newHandler = new DxTrackBarHandler(handler, this);
                TrackBarHandlersList.Add(newHandler);
                tbRep.EditValueChanged += newHandler.DxHandlerValueChanged;
            }
        }

        private void RemoveTrackbarHandler(DevExpressRepositoryItemTrackbar tbRep, CamviewRibbonEditValueChanged handler)
        {
            if (tbRep != null && handler != null)
            {
                var dxeHandler = TrackBarHandlersList.FirstOrDefault(h => h.QualeliaHandler == handler);
                if (dxeHandler != null)
                {
                    tbRep.EditValueChanged -= dxeHandler.DxHandlerValueChanged;
                    TrackBarHandlersList.Remove(dxeHandler);
                }
            }
        }

        /// <summary>
        /// All three date-edit delegates of one wrapper are attached together, so
        /// RemoveDateEditHandler can detach them as a set.
        /// </summary>
        private void AddDateEditHandler(RepositoryItemDateEdit dtRep, CamviewRibbonEditValueChanged handler)
        {
            if (dtRep != null && handler != null)
            {
                if (DateEditHandlersList.Any(h => h.QualeliaHandler == handler)) { return; }

                var newHandler = new DxDateEditHandler(handler, this);
                DateEditHandlersList.Add(newHandler);
                dtRep.EditValueChanged += newHandler.DxHandlerValueChanged;
                dtRep.ButtonClick += newHandler.DxHandlerButtonClicked;
                dtRep.CloseUp += newHandler.DxHandlerCloseUp;
            }
        }


        private void RemoveDateEditHandler(RepositoryItemDateEdit dtRep, CamviewRibbonEditValueChanged handler)
        {
            if (dtRep != null && handler != null)
            {
                var dxeHandler = DateEditHandlersList.FirstOrDefault(h => h.QualeliaHandler == handler);
                if (dxeHandler != null)
                {
                    dtRep.EditValueChanged -= dxeHandler.DxHandlerValueChanged;
                    dtRep.ButtonClick -= dxeHandler.DxHandlerButtonClicked;
                    dtRep.CloseUp -= dxeHandler.DxHandlerCloseUp;
                    DateEditHandlersList.Remove(dxeHandler);
                }
            }
        }

        /// <summary>
        /// Both the click and the checked-changed delegates of one wrapper are attached; a handler
        /// already in the list is ignored even if different props are given.
        /// </summary>
        private void AddGalleryItemHandler(RibbonGalleryBarItem gallery, ICamViewRibbonCheckGroupProps props, CamviewRibbonCheckGroupItemCheckChanged handler)
        {
            if (handler != null && props != null && gallery != null)
            {
                if (GalleryHandlersList.Any(h => h.QualeliaHandler == handler)) { return; }

                var newHandler = new DxGalleryItemHandler(props, handler);
                GalleryHandlersList.Add(newHandler);

                gallery.GalleryItemClick += newHandler.DxClickHandler;
                gallery.GalleryItemCheckedChanged += newHandler.DxHandler;
            }
        }


        private void RemoveGalleryItemHandler(RibbonGalleryBarItem gallery, CamviewRibbonCheckGroupItemCheckChanged handler)
        {
            if (handler != null && gallery != null)
            {
                var galleryHandler = GalleryHandlersList.FirstOrDefault(h => h.QualeliaHandler == handler);
                if (galleryHandler != null)
                {
                    gallery.GalleryItemClick -= galleryHandler.DxClickHandler;
                    gallery.GalleryItemCheckedChanged -= galleryHandler.DxHandler;
                    GalleryHandlersList.Remove(galleryHandler);
                }
            }
        }

        /// <summary>
        /// Can be used by child class to raise the EditValueChanged Event externaly.
        /// </summary>
        protected void RaiseEditValueChanged(object value)
        {
            if (TrackBarHandlersList != null && TrackBarHandlersList.Count > 0)
            {
                foreach (DxTrackBarHandler handler in TrackBarHandlersList)
                {
                    if (handler != null)
                    {
                        // Copies the delegate before the null check so it cannot become null
                        // between the check and the call.
                        var qualeliaHandlerLocal = handler.QualeliaHandler;
                        if (qualeliaHandlerLocal != null)
                        {
                            qualeliaHandlerLocal(this, value);
                        }
                    }
                }
            }
        }

        #endregion protected methods


        #region public methods
        /// <summary>
        /// Order matters: wrapper delegates are cleared first, then the DevExpress item, then each
        /// child recursively. Any exception is logged and swallowed, so an exception from
        /// Item.Dispose leaves the children undisposed.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                RemoveHandlers();

                if (Item != null)
                {
                    Item.Dispose();
                }
                foreach (var child in _children)
                {
                    child.Dispose();
                }
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "DevExpressRibbonItem<T> dispose");
            }
        }

        /// <summary>
        /// Each list is processed in turn inside one try block; an exception is logged and the
        /// remaining lists are skipped.
        /// </summary>
        private void RemoveHandlers()
        {
            try
            {
                RemoveHandlers(ButtonHandlersList);
                RemoveHandlers(TrackBarHandlersList);
                RemoveHandlers(DateEditHandlersList);
                RemoveHandlers(GalleryHandlersList);
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "DevExpressRibbonItem<T> RemoveHandlers");
            }
        }

        /// <summary>
        /// Disposes every non-null wrapper in place; the lists keep their entries and the
        /// DevExpress events keep their subscriptions.
        /// </summary>
        private void RemoveHandlers<THandler>(List<THandler> collection)
            where THandler : IDisposable
        {
            if (collection == null) { return; }

            foreach (var item in collection)
            {
                if (item != null) 
                {
                    item.Dispose();
                }
            }
        }


        /// <summary>
        /// Compares the caption of the items.
        /// </summary>
        public bool Equals(ICamViewRibbonItem other)
        {
            if (other == null) { return false; }

            return Equals(other.Caption);
        }

        /// <summary>
        /// Compares a caption string with the item.
        /// </summary>
        public bool Equals(string other)
        {
            // A null or empty string never matches; otherwise the comparison ignores case, so
            // "Zoom" equals "zoom".
            if (String.IsNullOrEmpty(other)) { return false; }
            return String.Equals(this.Caption, other, StringComparison.OrdinalIgnoreCase);
        }

        #endregion public methods


        #region properties
        /// <summary>
        /// Reads and writes the DevExpress bar item's Id; when nothing is wrapped or the item is
        /// not a BarItem the getter falls back to 1000 and the setter does nothing.
        /// </summary>
        public int BarItemId
        {
            get { return (barItem == null) ? 1000 : barItem.Id; }
            private set { if (barItem != null) { barItem.Id = value; } }
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// Parent item in the hierarchy.
        /// </summary>
        public ICamViewRibbonItem Parent { get; private set; }

        /// <summary>
        /// List of child items.
        /// </summary>
        public ICamViewRibbonItem[] Children
        {
            // Returns a copy, so callers cannot add or remove children through it; AddChild is the
            // only way in.
            get { return _children.ToArray(); }
        }

        /// <summary>
        /// Caption of the item, changing this will change the caption of the DevExpress item as well
        /// </summary>
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                // The DevExpress caption is only written when the value actually changes, and only
                // if a bar item is wrapped.
                if (_caption != value)
                {
                    _caption = value;
                    if (barItem != null)
                    {
                        barItem.Caption = value;
                    }
                }
            }
        }

        /// <summary>
        /// Cached cast of the wrapped item; null for non-bar components such as a RibbonPage, in
        /// which case most members do nothing or return defaults.
        /// </summary>
        private BarItem barItem;
        /// <summary>
        /// The DevExpress item that this class wraps.
        /// </summary>
        public T Item
        {
            get { return _item; }
            private set
            {
                _item = value;

                barItem = _item as BarItem;
            }
        }

        private RepositoryItem repItem;
        /// <summary>
        /// The DevExpress Repository item that is wrapped by this class.
        /// </summary>
        public RepositoryItem RepItem
        {
            get { return repItem; }
            // When this instance is a speed slider and the repository item is the trackbar type,
            // the slider's tooltip handler is subscribed on each assignment.
            set
            {
                repItem = value;

                var speedSlider = this as DevExpressRibbonSpeedslider;
                var trackbarRepItem = repItem as DevExpressRepositoryItemTrackbar;

                if (speedSlider != null && trackbarRepItem != null)
                {
                    trackbarRepItem.BeforeShowValueToolTip += speedSlider.BeforeShowValueToolTip;
                }
            }
        }


        /// <summary>
        /// The properties of this instance.
        /// </summary>
        public ICamViewRibbonButtonProps Properties { get; set; }

        /// <summary>
        /// This property indicates if the item and all his children are enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                // Reports false when no bar item is wrapped, e.g. for a ribbon page.
                return (barItem != null && barItem.Enabled);
            }
            set
            {
                if (barItem != null)
                {
                    // The XOR is true only when the states differ, so e.g. setting true on an
                    // enabled item writes nothing to DevExpress.
                    if (barItem.Enabled ^ value) 
                    {
                        barItem.Enabled = value;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a child item to the list of children. This method should generally be called by the child with the parent as argument.
        /// </summary>
        public void AddChild(ICamViewRibbonItem child)
        {
            // Duplicates are detected by Id, not by reference or caption; a null child is ignored.
            if (child != null && _children.All(ch => ch.Id != child.Id))
            {
                _children.Add(child);
            }
        }

        /// <summary>
        /// Sets the value of the item for a check types.
        /// </summary>
        public void SetValue(Object value)
        {
            if (barItem == null) { return; }

            // Dispatches on the concrete DevExpress type; see the private overload for which value
            // types each item kind accepts.
            SetValue(barItem, value);
        }

        /// <summary>
        /// Gets the value of the item for check types.
        /// </summary>
        public object GetValue()
        {
            if (barItem == null) { return null; }

            return GetValue(barItem);
        }

        /// <summary>
        /// Sets the image of the item.
        /// </summary>
        public void SetImage(Image img)
        {
            // Replaces the large image if one is already set, otherwise the small one; an item
            // that starts with only a small image never gets a large one here.
            if (barItem != null)
            {
                if (barItem.LargeGlyph != null)
                {
                    barItem.LargeGlyph = img;
                }
                else
                {
                    barItem.Glyph = img;
                }
            }
        }



        /// <summary>
        /// Gets a child by caption.
        /// </summary>
        public ICamViewRibbonItem GetChild(string caption)
        {
            // The first non-null child that reports itself equal to the caption string wins.
            return _children.FirstOrDefault(child => child != null && child.Equals(caption));
        }

        /// <summary>
        /// Works only on a gallery bar item and only on the first group of its gallery. With two
        /// items in that group, index 2 returns false. The toggle happens only when the requested
        /// state differs from the current one; true is returned in both cases, false for invalid
        /// input or a logged exception.
        /// </summary>
        public bool SetCheckItemCheckedState(int index, bool isChecked, bool allowMultipleSelect, bool allowNoSelect)
        {
            if (index < 0) { return false; }

            var galleryItem = barItem as RibbonGalleryBarItem;
            if (galleryItem == null) { return false; }

            try
            {
                GalleryItemGroup group = galleryItem.Gallery.Groups.FirstOrDefault();
                if (group == null || group.Items.Count <= index) { return false; }
                
                GalleryItem item = group.Items[index];
                if (item == null) { return false; }

                // the ToggleItemState() can handle the "if" statement inside, but thats skipping one necessary step, so its not nice that way
                if (isChecked ^ item.Checked)
                {
                    // ToggleItemState applies the selection rules, so other items in the group may
                    // change too.
                    DevExpressRibbonProvider.ToggleItemState(allowMultipleSelect, allowNoSelect, group.Items[index]);
                }

                return true;
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "DevExpressRibbonItem SetCheckItemCheckedState");
                return false;
            }
        }

        /// <summary>
        /// Returns null instead of a state when the item is not a gallery, the index is negative or
        /// past the first group's items, or reading throws.
        /// </summary>
        public bool? GetCheckItemCkeckedState(int index)
        {
            if (index < 0) { return null; }

            var galleryItem = barItem as RibbonGalleryBarItem;
            if (galleryItem == null) { return null; }

            try
            {
                GalleryItemGroup group = galleryItem.Gallery.Groups.FirstOrDefault();
                if (group == null || group.Items.Count <= index) { return null; }

                return group.Items[index].Checked;
            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "DevExpressRibbonItem SetCheckItemCheckedState");
                return null;
            }
        }

        /// <summary>
        /// Shows the control.
        /// </summary>
        public void Show()
        {
            // A bar item is shown by setting its visibility to Always; a ribbon page by its
            // Visible flag; any other component is left as it is.
            if (barItem != null)
            {
                barItem.Visibility = BarItemVisibility.Always;
            }
            else 
            {
                RibbonPage page = _item as RibbonPage;
                if (page != null)
                {
                    page.Visible = true;
                }
            }
        }

        /// <summary>
        /// Hides the control.
        /// </summary>
        public void Hide()
        {
            if (barItem != null)
            {
                barItem.Visibility = BarItemVisibility.Never;
            }
            else
            {
                RibbonPage page = _item as RibbonPage;
                if (page != null)
                {
                    page.Visible = false;
                }
            }
        }

        /// <summary>
        /// Indicates wether the item is visible or not.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // Only BarItemVisibility.Always counts as visible; any other visibility setting
                // reads as hidden.
                if (barItem != null)
                {
                    return barItem.Visibility == BarItemVisibility.Always;
                }
                else
                {
                    RibbonPage page = _item as RibbonPage;
                    return (page != null && page.Visible);
                }
            }
        }

        #region button handler
        /// <summary>
        /// Adds a click handler to the wrapped bar item.
        /// </summary>
        public void AddButtonHandler(EventHandler handler)
        {
            // Does nothing when the wrapped component is not a bar item.
            if (barItem == null) { return; }

            AddButtonHandler(barItem, handler);
        }

        /// <summary>
        /// Removes a click handler from the wrapped bar item.
        /// </summary>
        public void RemoveButtonHandler(EventHandler handler)
        {
            if (barItem == null) { return; }

            RemoveButtonHandler(barItem, handler);
        }
        #endregion button handler

        #region editor handler
        /// <summary>
        /// Adds an event handler to the proper repository item, such as for slider controls and date edit controls.
        /// </summary>
        /// <param name="handler"></param>
        public void AddEditValueChangedHandler(CamviewRibbonEditValueChanged handler)
        {
            // The repository item decides the hookup: trackbar types take precedence over date
            // edits, and any other repository type, or a missing RepItem, leaves the handler
            // unattached.
            if (barItem == null || handler == null || RepItem == null) { return; }

            var trackbar = RepItem as DevExpressRepositoryItemTrackbar;
            if (trackbar != null)
            {
                AddTrackbarHandler(trackbar, handler);
                return;
            }

            var dtEdit = RepItem as RepositoryItemDateEdit;
            if (dtEdit != null)
            {
                AddDateEditHandler(dtEdit, handler);
                return;
            }
        }

        /// <summary>
        /// Removes an event handler from the proper repository item.
        /// </summary>
        public void RemoveEditValueChangedHandler(CamviewRibbonEditValueChanged handler)
        {
            if (barItem == null || handler == null || RepItem == null) { return; }

            var trackbar = RepItem as DevExpressRepositoryItemTrackbar;
            if (trackbar != null)
            {
                RemoveTrackbarHandler(trackbar, handler);
                return;
            }

            var dtEdit = RepItem as RepositoryItemDateEdit;
            if (dtEdit != null)
            {
                RemoveDateEditHandler(dtEdit, handler);
                return;
            }
        }
        #endregion editor handler

        #region group item handler
        /// <summary>
        /// Requires a gallery bar item and Properties implementing ICamViewRibbonCheckGroupProps;
        /// the props are captured by the wrapper at this point.
        /// </summary>
        public void AddCheckgroupItemChangedHandler(CamviewRibbonCheckGroupItemCheckChanged handler)
        {
            if (barItem == null || handler == null || Properties == null) { return; }

            var gallery = barItem as RibbonGalleryBarItem;
            var galleryProps = Properties as ICamViewRibbonCheckGroupProps;

            if (gallery != null && galleryProps != null)
            {
                AddGalleryItemHandler(gallery, galleryProps, handler);
            }
        }

        public void RemoveCheckgroupItemChangedHandler(CamviewRibbonCheckGroupItemCheckChanged handler)
        {
            // Unlike adding, removal does not need Properties, since the wrapper is found by the
            // caller's delegate alone.
            if (barItem == null || handler == null) { return; }

            var gallery = barItem as RibbonGalleryBarItem;
            if (gallery != null)
            {
                RemoveGalleryItemHandler(gallery, handler);
            }
        }
        #endregion group item handler

        #endregion properties
    }
}
