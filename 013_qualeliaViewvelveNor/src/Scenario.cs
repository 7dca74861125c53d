// The viewer's own scenario types that came without their files: the action a rule's command
// runs on its camera, its settings, the scenario log, layout painting and the small enums of the
// tiles and cameras. Written from their callers in 013 and 014.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Side of a tile a dragged camera is dropped on.
    /// </summary>
    public enum Side
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
    }

    /// <summary>
    /// Direction a group of tiles is laid out in (stored as its integer value).
    /// </summary>
    public enum Align
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// State of a camera tile (stored as its integer value).
    /// </summary>
    public enum CamState
    {
        Disconnected,
        Connected,
        Live,
        Replay,
        Paused,
        Busy,
        NoRecords,
        AccessDenied,
        Error,
    }

    /// <summary>
    /// Steps of switching to a rule's layout: the cameras are added, then the commands start.
    /// </summary>
    internal enum ScenarioConstructionStates
    {
        None,
        AddCams,
        Start,
    }

    /// <summary>
    /// What a command does with its camera when the rule fires.
    /// </summary>
    internal enum ActionMode
    {
        Live,
        Offset,
        Trigger,
    }

    /// <summary>
    /// Pens, brushes and font to paint a layout preview with; LeafCounter numbers the tiles.
    /// </summary>
    internal class LayoutPaintArgs
    {
        public static readonly StringFormat Format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        public Graphics Gfx;
        public Font Font;
        public Pen ForePen;
        public Pen SidePen;
        public Brush BackBrush;
        public Brush ForeBrush;
        public bool DrawText;
        public bool DrawNumbers;
        public int LeafCounter;
    }

    /// <summary>
    /// Settings of a command's action, written inside its "Command" element.
    /// </summary>
    internal class ActionSettings
    {
        public ActionMode Mode;
        public TriggerSettings Trigger;
        public TimeSpan Offset;
        public double Speed;
        public int BackToLiveTime;

        public ActionSettings()
        {
            Mode = ActionMode.Live;
            Trigger = new TriggerSettings();
            Offset = TimeSpan.FromSeconds(2);
            Speed = 1;
            BackToLiveTime = 0;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "mode", (int)Mode);
            XmlHelper.AddElement(xmlOut, "offset", Offset.Ticks);
            XmlHelper.AddElement(xmlOut, "speed", Speed);
            XmlHelper.AddElement(xmlOut, "backToLive", BackToLiveTime);
            Trigger.SaveToXml(xmlOut);
        }

        public static ActionSettings LoadFromXml(XmlNode xmlIn)
        {
            ActionSettings s = new ActionSettings();
            s.Mode = (ActionMode)XmlHelper.LoadElementInt(xmlIn, "mode", (int)s.Mode);
            s.Offset = new TimeSpan(XmlHelper.LoadElementInt64(xmlIn, "offset", s.Offset.Ticks));
            s.Speed = XmlHelper.LoadElementDouble(xmlIn, "speed", s.Speed);
            s.BackToLiveTime = XmlHelper.LoadElementInt(xmlIn, "backToLive", s.BackToLiveTime);
            s.Trigger = TriggerSettings.LoadFromXml(xmlIn);
            return s;
        }

        public ActionSettings Clone()
        {
            ActionSettings s = (ActionSettings)MemberwiseClone();
            s.Trigger = Trigger.Clone();
            return s;
        }

        /// <summary>
        /// Draws the mode; a trigger action also draws its trigger.
        /// </summary>
        public void Paint(Graphics gfx, Brush brush, Font font, Rectangle bounds)
        {
            string text = Mode == ActionMode.Live ? Resources.ShowLive
                : Mode == ActionMode.Offset ? Resources.OffsetMsgText + " " + Offset.ToString()
                : Resources.TriggerMsgText;
            gfx.DrawString(text, font, brush, bounds, LayoutPaintArgs.Format);
            if (Mode == ActionMode.Trigger)
            {
                int width = (int)gfx.MeasureString(text, font).Width;
                Rectangle rest = new Rectangle(bounds.X + width, bounds.Y, Math.Max(0, bounds.Width - width), bounds.Height);
                Trigger.Paint(gfx, brush, font, rest);
            }
        }

        public override string ToString()
        {
            return Mode.ToString();
        }
    }

    /// <summary>
    /// One entry of the scenario log: a rule (and action) that fired at a time.
    /// </summary>
    internal class LogEntry
    {
        public LogEntry(Rule rule, DateTime stamp, Color color, string message)
            : this(rule, null, stamp, color, message)
        {
        }

        public LogEntry(Rule rule, Scenario.Action action, DateTime stamp, Color color, string message)
        {
            IdRule = rule == null ? -1 : rule.Id;
            Trigger = action != null ? action.Settings.Trigger : (rule != null && rule.Trigger != null ? rule.Trigger.CreateSettings() : null);
            Type = action != null ? action.Mode.ToString() : string.Empty;
            Stamp = stamp;
            Color = color;
            Message = message;
        }

        public int IdRule { get; private set; }
        public DateTime Stamp { get; private set; }
        public string Type { get; private set; }
        public TriggerSettings Trigger { get; private set; }
        public Color Color { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>
    /// Collects log entries (from the time thread) and shows them with the rules.
    /// </summary>
    internal class ScenarioLog
    {
        private readonly object sync = new object();
        private readonly List<LogEntry> pending = new List<LogEntry>();
        private readonly BindingList<LogEntry> entries = new BindingList<LogEntry>();

        public void Log(LogEntry entry)
        {
            lock (sync)
                pending.Add(entry);
        }

        /// <summary>
        /// Moves the collected entries into the shown list (on the GUI thread).
        /// </summary>
        public void Flush()
        {
            LogEntry[] moved;
            lock (sync)
            {
                moved = pending.ToArray();
                pending.Clear();
            }
            foreach (LogEntry entry in moved)
                entries.Add(entry);
        }

        public void ShowDialog(IViewHost3 host, IWin32Window owner, ScenarioSettings settings)
        {
            Flush();
            using (Form form = new Form())
            using (ControlRules rules = new ControlRules(host, settings, entries))
            {
                form.Text = Resources.ScenarioLog;
                form.Size = new Size(800, 600);
                form.StartPosition = FormStartPosition.CenterParent;
                rules.Dock = DockStyle.Fill;
                form.Controls.Add(rules);
                Timer flushTimer = new Timer { Interval = 500 };
                flushTimer.Tick += (s, e) => Flush();
                flushTimer.Start();
                form.ShowDialog(owner);
                flushTimer.Dispose();
            }
        }
    }
}

namespace qualelia.View.velveNor.Scenario
{
    /// <summary>
    /// The action of a command: go live, go live with an offset, or replay from where its trigger
    /// fired. Named after the callers' "Action"; kept in its own namespace so the viewer's other
    /// files keep System.Action.
    /// </summary>
    internal class Action
    {
        private ActionSettings settings;
        private readonly Trigger trigger;
        private DateTime lastFired;

        public Action()
        {
            settings = new ActionSettings();
            trigger = new Trigger();
            lastFired = DateTime.MinValue;
        }

        public ActionSettings Settings { get { return settings; } }
        public ActionMode Mode { get { return settings.Mode; } }
        public TimeSpan Offset { get { return settings.Offset; } }
        public double Speed { get { return settings.Speed; } }
        public int BackToLiveTime { get { return settings.BackToLiveTime; } }
        public DateTime LastFired { get { return lastFired; } }
        public bool HasFired { get { return lastFired != DateTime.MinValue; } }

        public void ApplySettings(TwoPassProvider provider, ActionSettings s)
        {
            settings = s;
            lastFired = DateTime.MinValue;
            trigger.ApplySettings(provider, s.Trigger);
        }

        /// <summary>
        /// Only a trigger action watches its signal; the last firing is the replay start.
        /// </summary>
        public List<DateTime> AdvanceTime(long timeRef)
        {
            return Fired(settings.Mode == ActionMode.Trigger ? trigger.AdvanceTime(timeRef) : new List<DateTime>());
        }

        public List<DateTime> AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            return Fired(settings.Mode == ActionMode.Trigger ? trigger.AdvanceTime(advanceInfos) : new List<DateTime>());
        }

        private List<DateTime> Fired(List<DateTime> dates)
        {
            if (dates.Count > 0)
                lastFired = dates[dates.Count - 1];
            return dates;
        }

        public void Dispose(TwoPassProvider provider)
        {
            trigger.Dispose(provider);
        }
    }
}
