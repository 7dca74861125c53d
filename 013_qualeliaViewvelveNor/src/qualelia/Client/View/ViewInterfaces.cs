// The host/view contracts of the viewer (qualelia.Client.View): a host hands services to the
// views it loads; a view saves/loads itself, shows properties and prints. Written from their
// callers in 005, 013 and 014.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.CaptureCAM;
using qualelia.Client.Data;

namespace qualelia.Client.View
{
    /// <summary>
    /// The program hosting a view.
    /// </summary>
    public enum HostType
    {
        Manager,
        Qpanel,
    }

    /// <summary>
    /// Keeps several views on one time (not provided by every host).
    /// </summary>
    public interface ITimeSynchronizer
    {
    }

    /// <summary>
    /// The host of a view: its data and the channel ids dragged into the view.
    /// </summary>
    public interface IViewHost
    {
        IDataProvider DataProvider { get; }
        string GetChannelIdFromClipboard(IDataObject dataObject);
    }

    /// <summary>
    /// A host that can build a channel tree for the view's dialogs.
    /// </summary>
    public interface IViewHost2 : IViewHost
    {
        IChannelTree CreateChannelTree();
    }

    /// <summary>
    /// A host that gives its services by type (null for a service it lacks).
    /// </summary>
    public interface IViewHost3 : IViewHost2
    {
        object GetService(Type type);
    }

    /// <summary>
    /// Commands a view can ask of its host.
    /// </summary>
    public enum HostCommand
    {
        SwitchToLayout,
        SwitchToLastSavedLayout,
    }

    /// <summary>
    /// Carries out host commands for a view.
    /// </summary>
    public interface IHostCommand
    {
        void DoCommand(HostCommand command, string argument);
    }

    /// <summary>
    /// The host's saved layouts by id and name; a scope ("OWN") narrows them.
    /// </summary>
    public interface IViewLayoutManager
    {
        Dictionary<Guid, string> GetLayouts();
        Dictionary<Guid, string> GetLayouts(string scope);
    }

    /// <summary>
    /// A view the joystick can be passed to.
    /// </summary>
    public interface IJoystickView
    {
    }

    /// <summary>
    /// Moves the joystick between the host's views.
    /// </summary>
    public interface IJoystickManager
    {
        void ActivateJoystickView(IJoystickView view);
        void ActivateNextJoystickView(IJoystickView view);
        void ActivatePrevJoystickView(IJoystickView view);
    }

    /// <summary>
    /// Shows the view's error reports in the host.
    /// </summary>
    public interface ICamviewReporter
    {
        void ReportError(CamviewMessage kind, string message);
    }

    /// <summary>
    /// Time of one data provider to advance to (indexed by provider id).
    /// </summary>
    public struct AdvanceInfo
    {
        public long AdvanceTime;
    }

    /// <summary>
    /// A view that saves and loads itself and takes channels.
    /// </summary>
    public interface IView : IDisposable
    {
        Control MainControl { get; }
        bool Hidden { get; set; }
        void SaveToXml(XmlTextWriter xmlOut);
        void LoadFromXml(XmlNode xmlIn);
        void AddChannel(string id);
    }

    /// <summary>
    /// A camera view.
    /// </summary>
    public interface ICamView : IView
    {
        void ActivateJoystick(string id);
    }

    public interface ICamView2 : ICamView
    {
    }

    public interface ICamView4
    {
    }

    public interface ICamView5
    {
    }

    /// <summary>
    /// Raised around the properties dialog of a view.
    /// </summary>
    public delegate void DynamicPropertiesEventHandler(IViewPreferencesNode node, IView view);

    public interface IViewWithProperties
    {
        void ShowProperties(IWin32Window parent);
    }

    public interface IViewWithProperties2 : IViewWithProperties
    {
        event DynamicPropertiesEventHandler BeforePropertiesShown;
        event DynamicPropertiesEventHandler PropertiesShown;
        event DynamicPropertiesEventHandler PropertiesApplied;
    }

    /// <summary>
    /// Kinds of command a view may take from its host.
    /// </summary>
    [Flags]
    public enum ViewCommandType
    {
        None = 0,
        SelectEvent = 1,
    }

    public interface IViewCommand
    {
        ViewCommandType Type { get; }
    }

    /// <summary>
    /// Jump to the time of an event row.
    /// </summary>
    public class EventRowCommand : IViewCommand
    {
        public EventRowCommand(DateTime stamp)
        {
            Stamp = stamp;
        }

        public ViewCommandType Type { get { return ViewCommandType.SelectEvent; } }

        public DateTime Stamp { get; private set; }
    }

    public interface ICommandableView
    {
        void ExecuteCommand(IViewCommand command);
        ViewCommandType SupportedCommandTypes { get; }
    }

    /// <summary>
    /// A control that prints itself.
    /// </summary>
    public interface IPrintable
    {
        Size PixelSize { get; }
        void Print(Graphics printGfx, Rectangle printRect);
    }

    /// <summary>
    /// Ids of channels dragged from the host's tree.
    /// </summary>
    [Serializable]
    public class ChannelDragObject
    {
        public ChannelDragObject(string[] ids)
        {
            Ids = ids;
        }

        public string[] Ids { get; private set; }
    }
}
