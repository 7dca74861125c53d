using System;
using System.Linq;
using System.Drawing;
using DevExpress.XtraBars.Ribbon;
using qualelia.CaptureCAM;
using System.Collections.Generic;
using qualelia.Logging;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// This class represents a Ribbon Context in the Ribbon. It inherits the ICamViewRibbonContext interface.
    /// </summary>
    public class DevExpressRibbonContext : ICamViewRibbonContext
    {
        #region PRIVATE VARIABLES

        /// <summary>
        /// The RibbonPageCategory object which this Context represents.
        /// </summary>
        private RibbonPageCategory dxCat;
        private readonly List<ICamViewRibbonItem> tabList = new List<ICamViewRibbonItem>();
        private string text = string.Empty;
        private Color backcolor = Color.Empty;

        #endregion

        /// <summary>
        /// Gets the RibbonPageCategory object.
        /// </summary>
        public RibbonPageCategory RibbonCategory
        {
            get { return dxCat; }
        }

        #region CTOR

        /// <summary>
        /// Constructs the DevExpressRibbonContext
        /// </summary>
        /// <param name="cat">The encapsulated RibbonPageCategory object.</param>
        /// <param name="caption">The initial caption</param>
        /// <param name="background">The initial background color</param>
        /// <param name="isVisible">The initial visibility state.</param>
        public DevExpressRibbonContext(RibbonPageCategory cat, string caption, Color background, bool isVisible)
        {
            // Every other member uses dxCat without checks, so a null category is refused here.
            if (cat == null)
                throw new Exception("DevExpressRibbonContext ctor Unreferenced RibbonPageCategory passed.");

            dxCat = cat;
            // A new Guid per instance, so two contexts with the same caption still have different
            // Ids.
            Id = Guid.NewGuid();
            Caption = caption;
            Background = background;
            dxCat.Visible = isVisible;
        }

        #endregion

        #region INTERNAL METHODS
        /// <summary>
        /// Attempts to get a (reference to an) existing tab, based on the given caption.
        /// </summary>
        /// <param name="caption">The caption of the tab to look for.</param>
        /// <param name="tab">The resulting tab object, if found.</param>
        /// <returns>True if a matching tab was found.</returns>
        internal bool TryGetTab(string caption, out ICamViewRibbonItem tab)
        {
            // Matches by casting each tab to IEquatable of string; a tab type not implementing it
            // throws InvalidCastException here.
            tab = tabList.FirstOrDefault(t => ((IEquatable<string>)t).Equals(caption));
            // The first match wins when several tabs share a caption.
            return tab != null;
        }

        /// <summary>
        /// Adds a tab to this context and returns a reference to the newly created tab.
        /// </summary>
        /// <param name="tab">The DevExpress Ribbonpage to add to the tablist.</param>
        /// <param name="caption">The caption for the new tab.</param>
        /// <returns>Returns the newly created tab. Or null if the creation failed.</returns>
        internal ICamViewRibbonItem AddTab(RibbonPage tab, string caption)
        {
            if (tab == null)
                return null;

            var page = new DevExpressRibbonItem<RibbonPage>(tab, caption);
            // The page goes into the category before the list, so Tabs and the category pages stay
            // in the same order.
            dxCat.Pages.Add(tab);
            tabList.Add(page);
            return page;
        }
        #endregion

        #region ICamViewRibbonContext Properties
        /// <summary>
        /// Gets the ID of this context.
        /// </summary>
        public Guid Id
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the caption for this object.
        /// </summary>
        public string Caption
        {
            get { return text; }
            set
            {
                // Setting the same caption skips the write to the category.
                if (text != value)
                {
                    text = value;
                    dxCat.Text = text;
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color for this object.
        /// </summary>
        public Color Background
        {
            get { return backcolor; }
            set
            {
                if (backcolor != value)
                {
                    backcolor = value;
                    dxCat.Color = backcolor;
                }
            }
        }

        /// <summary>
        /// Displays this Context Ribbon Tab.
        /// </summary>
        public void Show()
        {
            dxCat.Visible = true;
        }

        /// <summary>
        /// Hides this Context Ribbon Tab.
        /// </summary>
        public void Hide()
        {
            dxCat.Visible = false;
        }

        /// <summary>
        /// Gets an array of child Tab objects.
        /// </summary>
        public ICamViewRibbonItem[] Tabs
        {
            // Returns a copy, so callers cannot change the internal tab list through it.
            get { return tabList.ToArray(); }
        }
        #endregion

        #region IEquatable methods

        public bool Equals(ICamViewRibbonContext other)
        {
            if (other == null)
                return false;

            // Contexts are equal when their captions match, ignoring case; Id plays no part.
            return Equals(other.Caption);
        }

        public bool Equals(string other)
        {
            // Null and empty never match, even when this context's caption is empty.
            if (string.IsNullOrEmpty(other))
                return false;

            return string.Equals(Caption, other, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region IDisposable methods
        public void Dispose()
        {
            try
            {
                // Disposes a copy of the list, so no tab is removed from tabList, and a second
                // Dispose call would dispose the same tabs again.
                var t = Tabs;
                if (t != null)
                {
                    foreach (ICamViewRibbonItem it in t)
                    {
                        if (it != null)
                            ((IDisposable)it).Dispose();
                    }
                }

                dxCat.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so tabs after a failing one and the
                // category may stay undisposed.
                qualeliaLogger.Log(ex, "DevExpressRibbonContext Dispose");
            }
        }
        #endregion
    }

}
