/*
 * Holds the docking and quick-access toolbar layout for two modes, server configuration and live
 * view, and saves it to and loads it from XML. ManagerLayoutConfig keeps every value in a
 * name-keyed dictionary seeded with defaults, and its protected SaveToXml and LoadFromXml handle
 * the shared server-overview and toolbar elements. ServerModeConfig and ViewModeConfig are lazily
 * created singletons that add their own toolbar defaults and id bounds, and they wrap the shared
 * elements in a ServerConfig or LiveView element. DockConverter and VisibilityConverter map
 * DevExpress docking enums to the lower-case strings stored in the properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;
using DevExpress.XtraBars.Docking;
using qualelia.CaptureCAM.Utility;
using qualelia.View.Utility;

namespace qualelia.CaptureCAM.LayoutConfiguration
{
    /// <summary>
    /// Base of the mode configs, in which every property getter casts a props entry, so each key
    /// must exist before its first read. The base seeds the four server-overview keys, and the
    /// QuickAccessToolbarItems key must be added by the subclass constructor; otherwise reading it
    /// throws KeyNotFoundException.
    /// </summary>
    public abstract class ManagerLayoutConfig
    {
        /*default values*/
        private const int defaultFloatWidth = 200;
        private const int defaultFloatHeight = 200;
        private const int defaultFloatX = 10;
        private const int defaultFloatY = 157;

        /// <summary>
        /// Backing store for all properties, keyed by the PropName constants. Values are boxed, so
        /// getters unbox them with a cast, and a stored value of the wrong type would throw
        /// InvalidCastException.
        /// </summary>
        protected Dictionary<string, object> props;

        /// <summary>
        /// Seeds the defaults: the overview is visible, docked left and floating at (10, 157) with
        /// size 200 x 200. Subclass constructors run after this and add their own keys.
        /// </summary>
        protected ManagerLayoutConfig()
        {
            props = new Dictionary<string, object>();
            props.Add(ServerOverviewVisibilityPropName, "visible");
            props.Add(ServerOverviewDockPropName, "left");
            props.Add(ServerOverviewFloatLocationPropName, new Point(defaultFloatX, defaultFloatY));
            props.Add(ServerOverviewFloatSizePropName, new Size(defaultFloatWidth, defaultFloatHeight));
        }


        #region General docking properties

        #region Props

        /// <summary>
        /// Holds "visible", "hidden" or "autohide" as produced by VisibilityConverter. Any other
        /// string is stored as given and converts back to DockVisibility.Visible.
        /// </summary>
        private const string ServerOverviewVisibilityPropName = "ServerOverviewVisibility";
        [TypeConverter(typeof(VisibilityConverter))]
        public string ServerOverviewVisibility
        {
            get { return (string)props[ServerOverviewVisibilityPropName]; }
            set
            {
                // Setters store a value only when it differs, and no change event is raised either
                // way.
                if ((string)props[ServerOverviewVisibilityPropName] != value)
                    props[ServerOverviewVisibilityPropName] = value;
            }
        }

        private const string ServerOverviewFloatSizePropName = "ServerOverviewFloatSize";
        public Size ServerOverviewFloatSize
        {
            get { return (Size)props[ServerOverviewFloatSizePropName]; }
            set
            {
                if ((Size)props[ServerOverviewFloatSizePropName] != value)
                    props[ServerOverviewFloatSizePropName] = value;
            }
        }

        private const string ServerOverviewFloatLocationPropName = "ServerOverviewFloatLocation";
        public Point ServerOverviewFloatLocation
        {
            get { return (Point)props[ServerOverviewFloatLocationPropName]; }
            set
            {
                if ((Point)props[ServerOverviewFloatLocationPropName] != value)
                    props[ServerOverviewFloatLocationPropName] = value;
            }
        }

        /// <summary>
        /// Holds "left", "right", "top", "bottom", "fill" or "float". Any other string is stored as
        /// given and converts back to DockingStyle.Left.
        /// </summary>
        private const string ServerOverviewDockPropName = "ServerOverviewDock";
        [TypeConverter(typeof(DockConverter))]
        public string ServerOverviewDock
        {
            get { return (string)props[ServerOverviewDockPropName]; }
            set { if ((string)props[ServerOverviewDockPropName] != value) props[ServerOverviewDockPropName] = value; }
        }

        #endregion

        #endregion

        #region Quick access toolbar

        #region props
        // Has to be used due to UI with checkbox only
        protected abstract int QATIdNone { get; }
        /// <summary>
        /// These are exclusive bounds: SaveToXml writes only ids strictly between QATIdNone and
        /// QATIdEndOfEnum.
        /// </summary>
        protected abstract int QATIdEndOfEnum { get; }
               
        /// <summary>
        /// Protected so that each subclass constructor can add this key with its own default set.
        /// </summary>
        protected const string QuickAccessToolbarItemsPropName = "QuickAccessToolbarItems";
        public HashSet<int> QuickAccessToolbarItems
        {
            get { return (HashSet<int>)props[QuickAccessToolbarItemsPropName]; }
            // The comparison is by reference, so assigning a different set with the same ids still
            // replaces the stored set.
            set { if (props[QuickAccessToolbarItemsPropName] != value) props[QuickAccessToolbarItemsPropName] = value; }
        }

        #endregion

        #endregion

        #region Save and load

        /// <summary>
        /// Writes the shared elements into the writer's currently open element, so the caller must
        /// open the mode element first, as the subclass SaveToXml does. The output is
        /// ServerOverview with Visibility, Dock, FloatLocation (X, Y) and FloatSize (Width,
        /// Height), then QuickAccessToolbar/Items with one ItemId per kept id.
        /// </summary>
        protected void SaveToXml(XmlTextWriter writer)
        {
            //Serverview
            writer.WriteStartElement("ServerOverview");
            XmlHelper.AddElement(writer, "Visibility", ServerOverviewVisibility);
            XmlHelper.AddElement(writer, "Dock", ServerOverviewDock);
            writer.WriteStartElement("FloatLocation");
            XmlHelper.AddElement(writer, "X", ServerOverviewFloatLocation.X);
            XmlHelper.AddElement(writer, "Y", ServerOverviewFloatLocation.Y);
            writer.WriteEndElement();
            writer.WriteStartElement("FloatSize");
            XmlHelper.AddElement(writer, "Width", ServerOverviewFloatSize.Width);
            XmlHelper.AddElement(writer, "Height", ServerOverviewFloatSize.Height);
            writer.WriteEndElement();
            writer.WriteEndElement();

            //Quick access toolbar
            writer.WriteStartElement("QuickAccessToolbar");
            writer.WriteStartElement("Items");
            foreach (var qat in QuickAccessToolbarItems)
            {
                // Out-of-range ids are dropped silently. In view mode (bounds 1000 and 1045), ids
                // 1001 through 1044 are kept while 1000 and 1045 are not. In server mode (2000 and
                // 2001) no integer fits, so Items is written empty.
                if (qat > QATIdNone && qat < QATIdEndOfEnum) XmlHelper.AddElement(writer, "ItemId", qat);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();

        }

        /// <summary>
        /// Reads the shared elements from root, which must be the mode element itself. A missing
        /// ServerOverview leaves all four overview values unchanged, and a missing FloatLocation or
        /// FloatSize leaves that one value unchanged.
        /// </summary>
        protected void LoadFromXml(XmlNode root)
        {
            XmlNode root_server = root["ServerOverview"];
            if (root_server != null)
            {
                {
                    // The third arguments repeat the constructor defaults "visible" and "left".
                    ServerOverviewVisibility = XmlHelper.LoadElementString(root_server, "Visibility", "visible");
                    ServerOverviewDock = XmlHelper.LoadElementString(root_server, "Dock", "left");
                    XmlNode root_floatLoc = root_server["FloatLocation"];
                    if (root_floatLoc != null)
                    {
                        // These calls pass the default constants as the third argument, not the
                        // current coordinates or size.
                        int x = XmlHelper.LoadElementInt(root_floatLoc, "X", defaultFloatX);
                        int y = XmlHelper.LoadElementInt(root_floatLoc, "Y", defaultFloatY);
                        ServerOverviewFloatLocation = new Point(x, y);
                    }

                    XmlNode root_floatSize = root_server["FloatSize"];
                    if (root_floatSize != null)
                    {
                        int w = XmlHelper.LoadElementInt(root_floatSize, "Width", defaultFloatWidth);
                        int h = XmlHelper.LoadElementInt(root_floatSize, "Height", defaultFloatHeight);
                        ServerOverviewFloatSize = new Size(w, h);
                    }
                }
            }

            // Loadfrom QuickAccessToolBar

            XmlNode quickAccessToolbar = root["QuickAccessToolbar"];
            if (quickAccessToolbar != null)
            {
                XmlNode items = quickAccessToolbar["Items"];
                if (items != null)
                {
                    // Collects ids into a fresh set, so parsed ids never mix with the ids already
                    // stored.
                    HashSet<int> QAT = new HashSet<int>();
                    var elements = XmlHelper.LoadChildElementsAsStringList(items);
                    foreach (string item in elements)
                    {
                        try
                        {
                            // int.Parse throws on non-numeric or out-of-range text; the catch logs
                            // the error and skips that entry, so one bad ItemId does not stop the
                            // rest. Duplicate ids collapse in the set.
                            QAT.Add(int.Parse(item));
                        }
                        catch (Exception e)
                        {
                            Logging.HandleSilent(e, "ManagerConfig LoadFromXml", e.Message);
                        }
                    }
                    // An Items element with no valid id keeps the current set, for example the
                    // view-mode defaults 1001 and 1002. Ids are not range-checked here, only when
                    // saving.
                    if (QAT.Count > 0) QuickAccessToolbarItems = QAT;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Layout for server configuration mode, stored under a ServerConfig element.
    /// </summary>
    public class ServerModeConfig : ManagerLayoutConfig 
    {
        #region Instance
         /// <summary>
         /// Created on the first read of Instance, with no locking.
         /// </summary>
         static ServerModeConfig instance;
         private ServerModeConfig()
             : base()
         {
             // Server mode starts with no toolbar items, and this key must exist before
             // QuickAccessToolbarItems can be read.
             props.Add(QuickAccessToolbarItemsPropName, new HashSet<int>{}); 
         }

         public static ServerModeConfig Instance
         {
             get
             {
                 if (instance == null)
                     instance = new ServerModeConfig();
                 return instance;
             }
         }
        #endregion

         // Has to be used due to UI with checkbox only
         protected override int QATIdNone { get { return  2000; } }
          protected override int QATIdEndOfEnum { get { return 2001; } }
        
          #region Save and load
         /// <summary>
         /// Public entry point with the same name as the protected base method; it wraps the shared
         /// output in a ServerConfig element.
         /// </summary>
         public void SaveToXml(XmlTextWriter writer)
         {
             writer.WriteStartElement("ServerConfig");
             base.SaveToXml(writer);
             writer.WriteEndElement();
         }

         /// <summary>
         /// Accepts either the ServerConfig element itself or a parent with a ServerConfig child;
         /// the indexer takes the first such child. Otherwise it throws ArgumentException with
         /// message "Node" and parameter name "ServerConfig". A null root throws
         /// NullReferenceException at root.Name.
         /// </summary>
         public void LoadFromXml(XmlNode root)
         {
             const string ServerConfig = "ServerConfig";
             if (root.Name != ServerConfig)
             {
                 root = root[ServerConfig];
                 if (root == null)
                     throw new ArgumentException("Node",ServerConfig);
             }
             base.LoadFromXml(root);
         }
         #endregion
    }


    /// <summary>
    /// Layout for live view mode, stored under a LiveView element, with the extra
    /// SwitchToLiveOnStartup flag.
    /// </summary>
    public class ViewModeConfig : ManagerLayoutConfig 
    {
        #region Instance
        private static ViewModeConfig instance;

        private ViewModeConfig()
            : base()
        {
            props.Add(QuickAccessToolbarItemsPropName, new HashSet<int> { 1001,1002 }); //preview and screen grab options
            // Defaults to off. The key must exist before LoadFromXml, which reads the current
            // value to pass as the third argument.
            props.Add(SwitchToLiveOnStartupPropName, false);

        }

        public static ViewModeConfig Instance
        {
            get
            {
                if (instance == null)
                    instance = new ViewModeConfig();
                return instance;
            }
        }
        #endregion

        // Has to be used due to UI with checkbox only
        protected override int QATIdNone { get { return 1000; } }
        protected override int QATIdEndOfEnum { get { return 1045; } }

        #region Props liveView only

        private const string SwitchToLiveOnStartupPropName = "SwitchToLiveOnStartup";
        public bool SwitchToLiveOnStartup
        {
            get { return (bool)props[SwitchToLiveOnStartupPropName]; }
            set { if ((bool)props[SwitchToLiveOnStartupPropName] != value) props[SwitchToLiveOnStartupPropName] = value; }
        }

        #endregion

        #region Save and load
        /// <summary>
        /// Writes the flag after the shared elements, inside LiveView, as an element named
        /// SwitchToLiveOnStartup.
        /// </summary>
        public void SaveToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("LiveView");
            base.SaveToXml(writer);
            XmlHelper.AddElement(writer, SwitchToLiveOnStartupPropName, SwitchToLiveOnStartup);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses the same node lookup as ServerModeConfig.LoadFromXml, but for LiveView. The flag is
        /// loaded after the shared elements, with its current value as the third argument.
        /// </summary>
        public void LoadFromXml(XmlNode root)
        {
            const string ServerConfig = "LiveView";
            if (root.Name != ServerConfig)
            {
                root = root[ServerConfig];
                if (root == null)
                    throw new ArgumentException("Node", ServerConfig);
            }
            base.LoadFromXml(root);
            SwitchToLiveOnStartup = XmlHelper.LoadElementBool(root, SwitchToLiveOnStartupPropName, SwitchToLiveOnStartup);
        }
        #endregion
    }


    /// <summary>
    /// Translates between DevExpress DockingStyle values and the lower-case strings held in
    /// ServerOverviewDock. Here ConvertFrom yields the string and ConvertTo yields the enum.
    /// </summary>
    public class DockConverter : TypeConverter
    {
        /// <summary>
        /// Returns a new converter on every access.
        /// </summary>
        public static DockConverter Instance { get {return new DockConverter();} }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(DockingStyle)) return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(DockingStyle)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Any style without its own case maps to "left", and input that is not a DockingStyle goes
        /// to the base TypeConverter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is DockingStyle)
            {
                switch ((DockingStyle)value)
                {
                    case DockingStyle.Bottom: return "bottom";
                    case DockingStyle.Fill: return "fill";
                    case DockingStyle.Float: return "float";
                    case DockingStyle.Left: return "left";
                    case DockingStyle.Right: return "right";
                    case DockingStyle.Top: return "top";
                    default: return "left";
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
        /// <summary>
        /// Casts value to string, so a non-string value throws InvalidCastException, while null and
        /// unknown strings fall to the default and give Left. Matching is case-sensitive, so "Top"
        /// yields Left rather than Top.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(DockingStyle))
            {
                switch ((string)value)
                {
                    case "bottom": return DockingStyle.Bottom;
                    case "fill": return DockingStyle.Fill;
                    case "float": return DockingStyle.Float;
                    case "left": return DockingStyle.Left;
                    case "right": return DockingStyle.Right;
                    case "top": return DockingStyle.Top;
                    default: return DockingStyle.Left;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Follows the same pattern as DockConverter, for DockVisibility and ServerOverviewVisibility.
    /// </summary>
    public class VisibilityConverter : TypeConverter
    {
        /// <summary>
        /// Returns a new converter on every access.
        /// </summary>
        public static VisibilityConverter Instance { get { return new VisibilityConverter(); } }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(DockVisibility)) return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(DockVisibility)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is DockVisibility)
            {
                switch ((DockVisibility)value)
                {
                    case DockVisibility.Visible: return "visible";
                    case DockVisibility.Hidden: return "hidden";
                    case DockVisibility.AutoHide: return "autohide";
                    default: return "visible";
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
        /// <summary>
        /// Matching is case-sensitive: "Hidden" does not match "hidden" and yields Visible. Null or
        /// unknown strings also give Visible, and a non-string value throws InvalidCastException.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(DockVisibility))
            {
                switch ((string)value)
                {
                    case "visible": return DockVisibility.Visible;
                    case "hidden": return DockVisibility.Hidden;
                    case "autohide": return DockVisibility.AutoHide;
                    default: return DockVisibility.Visible;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
