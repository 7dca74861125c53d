/*
 * Runs playback rules that fire on threshold crossings in channel data, and holds a toolstrip host
 * for a repeat button and a command sent to a server or to each of its cameras. A rule lives in
 * two forms. RuleSettings is the form written to and read from XML, and Rule is the runtime form.
 * CreateSettings and ApplySettings convert between them. At runtime a Trigger and its
 * OffsetProvider register with a TwoPassProvider by channel id, receive channel data through their
 * ChannelInfo setters, and turn each AdvanceTime call into a list of event times that Rule logs.
 * ServerCommand runs on worker tasks and records each result as an error message for the caller to
 * read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

using qualelia.CaptureCAM;
using qualelia.Client.Data;
using qualelia.Logging;
using qualelia.View.Utility;

#region Rules

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Stored form of a rule: the trigger settings, the layout name and one CommandSettings per
    /// camera slot. Id is -1 until Rule.CreateSettings assigns it.
    /// </summary>
    class RuleSettings
    {
        public int Id;
        public string Layout;

        public TriggerSettings Trigger;
        public List<CommandSettings> Commands;

        /// <summary>
        /// Used by LoadFromXml and Clone. It leaves Trigger and Layout unset, so those callers must
        /// fill them in.
        /// </summary>
        RuleSettings()
        {
            Id = -1;
            Commands = new List<CommandSettings>();
        }

        public RuleSettings(TriggerSettings ts)
            : this()
        {
            Layout = "";
            Trigger = ts;
        }

        /// <summary>
        /// Writes a Rule element holding the Trigger child, the Layout name and the commands in
        /// list order. Id is not written, so a loaded rule starts at -1.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Rule");

            Trigger.SaveToXml(xmlOut);
            XmlHelper.AddElement(xmlOut, "Layout", Layout);

            foreach (var c in Commands)
            {
                c.SaveToXml(xmlOut);
            }

            xmlOut.WriteEndElement();
        }
        /// <summary>
        /// xmlIn is the Rule element. The Trigger child is located by TriggerSettings.LoadFromXml,
        /// which falls back to defaults if it is missing, and every child Command element becomes a
        /// command in document order.
        /// </summary>
        public static RuleSettings LoadFromXml(XmlNode xmlIn)
        {
            var newSettings = new RuleSettings();

            newSettings.Trigger = TriggerSettings.LoadFromXml(xmlIn);
            // The fallback passed here is the Layout left unset by the private constructor, not an
            // empty string.
            newSettings.Layout = XmlHelper.LoadElementString(xmlIn, "Layout", newSettings.Layout);

            foreach (XmlNode xn in xmlIn.SelectNodes("child::Command"))
            {
                newSettings.Commands.Add(CommandSettings.LoadFromXml(xn));
            }

            return newSettings;
        }

        /// <summary>
        /// Deep copy: the trigger and each command are cloned, so editing the copy never changes
        /// this instance.
        /// </summary>
        public RuleSettings Clone()
        {
            var r = new RuleSettings();

            r.Id = Id;
            r.Layout = Layout;
            r.Trigger = Trigger.Clone();

            // Pre-sized to the source count because exactly that many clones are added.
            r.Commands = new List<CommandSettings>(Commands.Count);
            foreach (var c in Commands)
            {
                r.Commands.Add(c.Clone());
            }

            return r;
        }

        public override string ToString() { return Trigger.ToString(); }
    }

    //runtime part of rule
    class Rule
    {
        /// <summary>
        /// Set from settings on ApplySettings, and also overwritten when CreateSettings is called.
        /// </summary>
        int id;//registration and settings id
        /// <summary>
        /// Stays DateTime.MinValue until the trigger reports its first event.
        /// </summary>
        DateTime lastFired;

        Layout layout;
        Trigger trigger;
        List<Command> commands;

        public string TriggerName => trigger == null ? string.Empty : trigger.TriggerName;

        //construction
        #region
        public Rule()
        {
            id = -1;
            lastFired = DateTime.MinValue;

            layout = new Layout("");
            trigger = new Trigger();
            commands = new List<Command>();
        }
        #endregion

        //properties
        #region
        public int Id { get { return id; } }
        public Trigger Trigger { get { return trigger; } }
        public Layout Layout { get { return layout; } }
        public List<Command> Commands { get { return commands; } }
        public DateTime LastFired { get { return lastFired; } }
        #endregion

        /// <summary>
        /// timeRef is a tick count. Trigger events are logged in white, and after that each
        /// command's action is advanced and logged in light blue. Actions are advanced on every
        /// call, whether or not the trigger fired this time.
        /// </summary>
        public void AdvanceTime(long/*DateTime*/ timeRef, ScenarioLog log)
        {
            //easier for trigger to just give all triggers which it detects
            //so we can safely produce a log
        
            //trigger by value change
            var data = trigger.AdvanceTime(timeRef);
            // The trigger returns events in data order, so the last entry is the newest firing.
            if (data.Count > 0)
                lastFired = data[data.Count - 1];

            //create log
            for (int i = 0; i < data.Count; ++i)
            {
                log.Log(new LogEntry(this, data[i], Color.White,  qualelia.View.velveNor.Properties.Resources.RuleFired));
            }
            
            //behind camera selection
            foreach (Command com in commands)
            {
                // Each action keeps its own time state and is advanced to the same timeRef as the
                // trigger.
                data = com.Action.AdvanceTime(timeRef);
                for (int i = 0; i < data.Count; ++i)
                {
                    log.Log(new LogEntry(this, com.Action, data[i], Color.FromArgb(190, 230, 255), qualelia.View.velveNor.Properties.Resources.RuleFired));
                }
            }
        }

        //static settings handling
        #region
        public RuleSettings CreateSettings(int id)
        {
            // Besides building the settings, this stamps the given id onto the runtime rule, so
            // later settings and log entries carry the same id.
            var s = new RuleSettings(trigger.CreateSettings());

            s.Id = id;
            this.id = id; 

            //get layout name
            s.Layout = layout == null ? "" : layout.Name;

            //get rule commands
            foreach (var c in commands)
                s.Commands.Add(c.CreateSettings());

            //return
            return s;
        }

        /// <summary>
        /// The layout is looked up by name and may be null. The trigger receives a clone, so it
        /// owns settings that later edits to s cannot change. Commands are then reconciled against
        /// the layout: existing ones are reused in place, missing ones are created, and any left
        /// over are disposed, capped at the layout's leaf count.
        /// </summary>
        public void ApplySettings(ScenarioPlayer player, RuleSettings s)
        {
            this.id = s.Id;

            //get layout
            this.layout = player.GetLayout(s.Layout);

            //get trigger
            trigger.ApplySettings(player.Provider, s.Trigger.Clone());

            //get commands
            int si = 0;
            //while there's both old and new commands around
            int cameraCount = this.layout == null ? 0 : this.layout.LeafCount;
            // Example: 3 existing commands, a layout with 2 leaves and 4 setting commands. This
            // loop updates commands 0 and 1. The next loop adds nothing because si equals
            // cameraCount, and the last loop disposes command 2.
            while (si < commands.Count && si < cameraCount)
            {
                //if we have a command available to apply
                if (si < s.Commands.Count)
                    commands[si].ApplySettings(player.Provider, s.Commands[si]);
                else
                    break;
                // si counts the commands already matched. Both later loops continue from it.
                ++si;
            }

            //we still have new commands left -> create new and apply
            while (si < cameraCount && si < s.Commands.Count)
            {
                // Created only while there is both a camera slot and a setting left to fill it.
                var c = new Command();
                c.ApplySettings(player.Provider, s.Commands[si]);
                commands.Add(c);
                ++si;
            }

            //we still have old commands left -> remove! they are separate objects
            for (int i = commands.Count - 1; i >= si; --i)
            {
                // Disposing before removal releases the command's provider references. Iterating
                // backwards keeps the remaining indices valid. With a null layout, cameraCount is
                // 0 and every command is removed.
                commands[i].Dispose(player.Provider);
                commands.RemoveAt(i);
            }
        }
        #endregion

        public override string ToString()
        {
            // For display only. It shows the trigger text followed by the last firing time.
            return trigger.ToString() + " -> " + lastFired.ToString("dd/MM/yyy hh:mm:ss");
        }

        /// <summary>
        /// Releases the trigger's channel references and then each command's references. The
        /// command list itself is kept.
        /// </summary>
        public void Dispose(TwoPassProvider provider)
        {
            trigger.Dispose(provider);
            foreach(var c in commands)
                c.Dispose(provider);               
        }
    }

    /// <summary>
    /// Edge trigger definition: the channel id, the flank, and an optional analog threshold and
    /// time offset.
    /// </summary>
    class TriggerSettings : IEquatable<TriggerSettings>
    {
        public string Id;
        /// <summary>
        /// Tested bitwise against Up and Down, so a value with both bits set detects edges in both
        /// directions.
        /// </summary>
        public Flank Flank;//what event do we detect

        /// <summary>
        /// When set, Paint draws this name instead of the id, flank and value.
        /// </summary>
        public string Name;//name of p-value
        /// <summary>
        /// NaN marks a digital trigger, which uses a fixed threshold of 0.5 in Trigger.AdvanceTime.
        /// </summary>
        public double Value;//analog value of trigger
        //offset
        public bool UseStaticOffset;
        /// <summary>
        /// Used when UseStaticOffset is true. Otherwise the offset is read from the channel named
        /// by OffsetID.
        /// </summary>
        public TimeSpan Offset;
        public string OffsetID;


        public TriggerSettings()
        {
            Id = "";
            Name = "";
            Flank = Flank.Up;

            Value = double.NaN;

            UseStaticOffset = true;
            Offset = TimeSpan.FromSeconds(0);
            OffsetID = string.Empty;
        }

        public bool IsAnalog { get { return !double.IsNaN(Value); } }

        /// <summary>
        /// Offset is written as ticks, and flank is written as its integer value, to match
        /// LoadFromXml.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Trigger");

            XmlHelper.AddElement(xmlOut, "id", Id);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "value", Value);
            XmlHelper.AddElement(xmlOut, "flank", (int)Flank);
            XmlHelper.AddElement(xmlOut, "UseStaticOffset", UseStaticOffset);
            XmlHelper.AddElement(xmlOut, "Offset", Offset.Ticks);
            XmlHelper.AddElement(xmlOut, "OffsetID", OffsetID);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Takes the parent node (the Rule element) and looks for its Trigger child. If there is
        /// none, the defaults are returned.
        /// </summary>
        public static TriggerSettings LoadFromXml(XmlNode xmlIn)
        {
            var newLayout = new TriggerSettings();


            xmlIn = xmlIn["Trigger"];
            if (xmlIn != null)
            {
                newLayout.Id = XmlHelper.LoadElementString(xmlIn, "id", newLayout.Id);
                newLayout.Name = XmlHelper.LoadElementString(xmlIn, "Name", newLayout.Name);
                newLayout.Value = XmlHelper.LoadElementDouble(xmlIn, "value", newLayout.Value);
                newLayout.Flank = (Flank)XmlHelper.LoadElementInt(xmlIn, "flank", (int)newLayout.Flank);
                newLayout.UseStaticOffset = XmlHelper.LoadElementBool(xmlIn, "UseStaticOffset", newLayout.UseStaticOffset);
                // Offset ticks are read back through the double reader and truncated to long.
                newLayout.Offset = new TimeSpan((long)XmlHelper.LoadElementDouble(xmlIn, "Offset", newLayout.Offset.Ticks));
                newLayout.OffsetID = XmlHelper.LoadElementString(xmlIn, "OffsetID", newLayout.OffsetID);
            }

            return newLayout;
        }

        /// <summary>
        /// Every field is a value type or string, so a member-wise copy is a full copy.
        /// </summary>
        public TriggerSettings Clone()
        {
            return new TriggerSettings()
            {
                Id = Id,
                Name = Name,
                Value = Value,
                Flank = Flank,
                UseStaticOffset = UseStaticOffset,
                Offset = Offset,
                OffsetID = OffsetID
            };
        }

        /// <summary>
        /// Draws left to right inside bounds: the analog or digital icon, then either the id with
        /// flank arrows and value, or only the name. Each item is centred vertically. The previous
        /// clip is restored, and the return value is the width used. Example: with bounds.X = 10
        /// and a 16 px icon, x goes from 12 to 30 after the icon.
        /// </summary>
        public int Paint(Graphics gfx, Brush brush, Font font, Rectangle bounds)
        {
            var x = bounds.X + 2;

            // The clip is saved so that drawing can be confined to bounds and the caller's clip
            // restored afterwards.
            var clip = gfx.Clip;
            gfx.SetClip(bounds);

            Image image = IsAnalog ? qualelia.View.velveNor.Properties.Resources.img_analog : qualelia.View.velveNor.Properties.Resources.img_digital;
            var y = bounds.Y + (bounds.Height - image.Height) / 2;
            gfx.DrawImageUnscaled(image, x, y);
            x += image.Width + 2;

            if (String.IsNullOrEmpty(Name))
            {
                //normal name: [img][id][img][img][value]
                var size = TextRenderer.MeasureText(Id, font);
                y = bounds.Y + (bounds.Height - size.Height) / 2;
                gfx.DrawString(Id, font, brush, x, y);
                x += size.Width + 2;
                // When both flank bits are set, the falling arrow is drawn before the rising one.
                if ((this.Flank & Flank.Down) == Flank.Down)
                {
                    image = qualelia.View.velveNor.Properties.Resources.img_falling;
                    y = bounds.Y + (bounds.Height - image.Height) / 2;
                    gfx.DrawImageUnscaled(image, x, y);
                    x += image.Width + 2;
                }
                if ((this.Flank & Flank.Up) == Flank.Up)
                {
                    image = qualelia.View.velveNor.Properties.Resources.img_rising;
                    y = bounds.Y + (bounds.Height - image.Height) / 2;
                    gfx.DrawImageUnscaled(image, x, y);
                    x += image.Width + 2;
                }
                if (IsAnalog)
                {
                    var val = Value.ToString();
                    size = TextRenderer.MeasureText(val, font);
                    y = bounds.Y + (bounds.Height - size.Height) / 2;
                    gfx.DrawString(val, font, brush, x, y);
                    // No 2 px gap is added after the value because it is the last item.
                    x += size.Width;
                }
            }
            else
            {
                //name defined for analog: [img][Name]
                var size = TextRenderer.MeasureText(Name, font);
                y = bounds.Y + (bounds.Height - size.Height) / 2;
                gfx.DrawString(Name, font, brush, x, y);
                x += size.Width + 2;
            }

            gfx.Clip = clip;

            // Width consumed from the left edge, including the 2 px lead-in.
            return x - bounds.X;
        }

        public bool Equals(TriggerSettings s)
        {
            // Only the channel id, the flank and the value take part. double.Equals treats NaN as
            // equal to NaN, so two digital settings with the same flank and id are equal.
            return Flank == s.Flank && Value.Equals(s.Value) && Id == s.Id;
        }
        
        //used for display only!
        //this is not a value to be stored in XML
        public override string ToString()
        {
            // Any Name is placed directly before the Id with no separator. The flank is shown as
            // "/" for Up, "\" for Down and "\/" for any other value.
            string result = "";
            if (Name != null)
                result += Name;
            result += Id+ " ";

            if (Flank == Flank.Up)
                result += "/";
            else if (Flank == Flank.Down)
                result += "\\";
            else
                result += "\\/";
            
            if(IsAnalog)
                result += " " + Value.ToString();

            return result;
        }
    }

    /// <summary>
    /// Runtime edge detector on one channel. It keeps the last sample value and the time already
    /// scanned, so each AdvanceTime call reads only new data.
    /// </summary>
    class Trigger : TwoPassProvidable
    {
        /// <summary>
        /// NaN means no previous sample. Every comparison with NaN is false, so the first sample
        /// after a reset cannot fire.
        /// </summary>
        double vPrev;
        /// <summary>
        /// Begin = -1 means the first AdvanceTime call only records the start time and detects
        /// nothing.
        /// </summary>
        TimeRange range;
        IChannelInfo info;
        TriggerSettings settings;
        OffsetProvider offsetProvider;

        public string TriggerName => settings == null ? string.Empty : settings.Name;

        public Trigger() {
            info = null;
            vPrev = Double.NaN;
            range = new TimeRange(-1, -1);
            settings = new TriggerSettings();
            offsetProvider = new OffsetProvider();
        }

        /// <summary>
        /// Receives the channel data for the id registered in ApplySettings. While it is null,
        /// AdvanceTime detects nothing.
        /// </summary>
        public IChannelInfo ChannelInfo { set { info = value; } }

        //rule code
        public TriggerSettings CreateSettings()
        {
            return settings.Clone();
        }
        /// <summary>
        /// Detection state is reset only when the id, flank or value differs. A change to the name
        /// or offset keeps the scan position. The offset provider is updated first, and then the
        /// old channel reference is released and the new one added.
        /// </summary>
        public void ApplySettings(TwoPassProvider provider, TriggerSettings s)
        {
            bool equal = settings.Equals(s);
            if (!equal)
            {
                //if some critial value changed, don't store Analog value anymore
                range = new TimeRange(-1, -1);
                vPrev = Double.NaN;
            }

            //store new settings
            settings = s;

            //remove current monitored channel if present
            offsetProvider.ApplySettings(provider, s);
            if (info != null)
                provider.RemoveReference(info.Id);

            //set monitored channel to new channel (note: can be the old channel)
            provider.AddReference(s.Id, this);
        }

        /// <summary>
        /// Reads samples from range.Begin up to timeRef and applies a threshold, either the analog
        /// value or 0.5 for digital. Rising means prev &lt; threshold &lt;= current, and falling
        /// means prev &gt; threshold &gt;= current. Example: threshold 0.5, previous 0, current 1
        /// gives a rising event at that sample's x ticks minus the offset.
        /// </summary>
        public List<DateTime> AdvanceTime(long/*DateTime*/ timeRef)
        {
            var data = new List<DateTime>();
            if (range.Begin >= 0 && info != null && info.Valid)
            {
                //read data, data points included in returned range!!!
                range.End = timeRef;
                var it = info.Data.Read(ref range);

                //detect events
                if (it != null)
                {
                    // 0.5 sits between the 0 and 1 levels of a digital signal.
                    float val = settings.IsAnalog ? (float)settings.Value : 0.5f;
                    while (!it.IsEob())
                    {
                        // The else-if allows at most one event per sample.
                        if (vPrev < val && val <= it.CurrentValue && (settings.Flank & Flank.Up) == Flank.Up)
                            data.Add(new DateTime(it.CurrentX - offsetProvider.GetOffset(it.CurrentX)));
                        else if (vPrev > val && val >= it.CurrentValue && (settings.Flank & Flank.Down) == Flank.Down)
                            data.Add(new DateTime(it.CurrentX - offsetProvider.GetOffset(it.CurrentX)));

                        // NaN samples are skipped for history, so a gap does not break the edge
                        // comparison across it.
                        if(!float.IsNaN(it.CurrentValue))
                            vPrev = it.CurrentValue;
                        it.NextPoint();
                    }
                }
            }

            // Set on every call, even when nothing was read, so the next call continues from here.
            // After a reset, the first call only primes this value.
            range.Begin = timeRef;
            return data;//return time of events, 0=no events
        }

        /// <summary>
        /// Releases both channel references and resets detection, so a later reuse starts fresh.
        /// </summary>
        public void Dispose(TwoPassProvider provider)
        {
            offsetProvider.Dispose(provider);

            if (info != null)
            {
                provider.RemoveReference(info.Id);
                info = null;
                vPrev = Double.NaN;
                range = new TimeRange(-1, -1);
            }            
        }

        public override string ToString()
        {
            return settings.ToString();
        }
    }

    /// <summary>
    /// Supplies the time shift subtracted from trigger event times. It is either a fixed tick count
    /// or a channel value in seconds.
    /// </summary>
    class OffsetProvider : TwoPassProvidable
    {
        bool bUseStaticOffset;
        long staticOffsetTicks;

        IChannelInfo info;

        public OffsetProvider()
        {
            bUseStaticOffset = true;
            staticOffsetTicks = 0;
        }

        /// <summary>
        /// Any previous offset channel is released first. A new one is registered only when the
        /// offset is dynamic.
        /// </summary>
        public void ApplySettings(TwoPassProvider provider, TriggerSettings s)
        {
            bUseStaticOffset = s.UseStaticOffset;
            staticOffsetTicks = s.Offset.Ticks;

            if (info != null)
            {
                provider.RemoveReference(info.Id);
                info = null;
            }
            if (!bUseStaticOffset)
                provider.AddReference(s.OffsetID, this);
        }

        public void Dispose(TwoPassProvider provider)
        {
            if (info != null)
            {
                provider.RemoveReference(info.Id);
                info = null;
            }
        }

        public IChannelInfo ChannelInfo { set { info = value; } }

        /// <summary>
        /// Example: a dynamic channel value of 1.5 at the timestamp gives 15,000,000 ticks. With no
        /// channel attached, the result is 0.
        /// </summary>
        public long GetOffset(long timestamp)
        {
            if (bUseStaticOffset)
                return staticOffsetTicks;

            double offset = 0;
            if (info != null)
                offset = info.Data.GetValue(timestamp);

            return TimeSpan.FromSeconds(offset).Ticks;
        }
    }
}
#endregion

#region SpeedButton
namespace qualelia.View.velveNor
{
    /// <summary>
    /// Host for a speed button control for toolstrips.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    class SpeedRepeatButton : ToolStripControlHost
    {
        /// <summary>
        /// Same instance as base.Control, cast once in the constructor.
        /// </summary>
        RepeatButton button;
        EventHandler OnClickHandler;

        public SpeedRepeatButton()
            : base(new RepeatButton())
        {
            // base(new RepeatButton()) guarantees the type, and the check turns any mismatch into
            // an immediate failure.
            button = base.Control as RepeatButton;

            if (button == null)
            {
                throw new Exception("RepeatButton instance not referenced");
            }
        }

        /// <summary>
        /// The host width is taken from the image, so the image must be non-null.
        /// </summary>
        public void InitButton(Image image, string tooltipText, EventHandler onClickHandler)
        {
            button.Image = image;
            this.Width = image.Width;
            this.ToolTipText = tooltipText;
            OnClickHandler = onClickHandler;
        }

        /// <summary>
        /// The stored handler runs first, with the inner button as sender, and then the base raises
        /// the normal Click event.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (OnClickHandler != null)
                OnClickHandler(button, e);
            base.OnClick(e);
        }

        /// <summary>
        /// Exceptions thrown by the base dispose are swallowed so that disposing the strip does not
        /// fail.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && OnClickHandler != null)
            {
                OnClickHandler = null;
            }
            try
            {
                base.Dispose(disposing);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Hides the base Control property to expose the typed button.
        /// </summary>
        public new RepeatButton Control { get { return button; } }
        public float SkipImageFps
        {
            // Converts frames per second into a repeat interval in ms, truncated. For example, 3
            // fps gives 333 ms.
            set { button.RepeatInterval = (int)(1000 / value); }
        }
    }
}
#endregion

namespace qualelia.View.velveNor
{
    /// <summary>
    /// One command sent to one server. Without cameras it runs once for the whole server; with
    /// cameras it runs once per camera in parallel, tracking progress per camera.
    /// </summary>
    class ServerCommand
    {
        /// <summary>
        /// Per-camera status. It is written by worker tasks and continuations, and read through
        /// TryGetCameraProgress.
        /// </summary>
        class CameraProgress
        {
            public CamControl CamControl;
            public bool Finished;
            public string ErrorMessage;
            public CameraProgress(CamControl control)
            {
                CamControl = control;
                Finished = false;
                ErrorMessage = null;
            }
        }
        
        List<CameraProgress> Cameras;
        public string ServerAddress;
        int Command;
        string UserName;
        string Password;
        string CmdArg;
        bool ServerIsV4;
        public string ErrorMessage;
        long begin;
        long end;
        public object Tag;

        /// <summary>
        /// begin and end are tick values passed unchanged to the server call.
        /// </summary>
        public ServerCommand(string serverAddress, int command, string user, string password, string cmdArg, long dtBegin, long dtEnd, bool serverIsV4, Object tag = null)
        {
            ServerAddress = serverAddress;
            Command = command;
            UserName = user;
            Password = password;
            CmdArg = cmdArg;
            ServerIsV4 = serverIsV4;
            Tag = tag;
            ErrorMessage = null;

            begin = dtBegin;
            end = dtEnd;
            Cameras = new List<CameraProgress>();
        }

        /// <summary>
        /// Null controls are ignored, so CameraAmount counts only real cameras.
        /// </summary>
        public void AddCamera(CamControl control)
        {
            if(control == null)
                return;
            Cameras.Add(new CameraProgress(control));
        }

        /// <summary>
        /// Returns false with a message when the index is past the end. Otherwise it reports the
        /// camera's current status.
        /// </summary>
        public bool TryGetCameraProgress(int index, out bool finished, out string  errormsg)
        {
            if(Cameras.Count <= index)
            {
                finished = false;
                errormsg = "Index out of range";
                return false;
            }

            var cam = Cameras[index];
            finished = cam.Finished;
            errormsg = cam.ErrorMessage;
            return true;
        }

        /// <summary>
        /// Builds on the first overload, so the index check is done only once.
        /// </summary>
        public bool TryGetCameraProgress(int index, out bool finished, out string errormsg, out string camname)
        {
            if (!TryGetCameraProgress(index, out finished, out errormsg))
            {
                camname = string.Empty;
                return false;
            }
            var cam = Cameras[index];
            camname = cam.CamControl.GetCameraName();
            return true;
        }

        public int CameraAmount { get { return Cameras.Count; } }

        /// <summary>
        /// The server index is passed as task state and returned as the result, so the caller can
        /// tell which server finished.
        /// </summary>
        public Task<int> ExecuteAsync(System.Threading.CancellationToken cancelToken, int index, Action<int, int> cameraExectionFinishedCallback)
        {
            return Task.Factory.StartNew(state =>
            {
                var stateIndex = (int)state;
                Execute(cancelToken, stateIndex, cameraExectionFinishedCallback);
                return stateIndex;
            }, index, cancelToken);
        }

        /// <summary>
        /// A cached user entry for this server is preferred. Otherwise the stored credentials are
        /// wrapped and marked as authenticated.
        /// </summary>
        private CaptureCAM.LoginData GetLoginData()
        {
            var user = UsersCache.GetUser(ServerAddress) as UserCacheEntryEx;
            if (user != null)
            {
                return user.GetLoginData();
            }
            else
            {
                return new CaptureCAM.LoginData(UserName, Password) { IsAuthenticated = true };
            }
        }

        /// <summary>
        /// Runs synchronously on a worker task. Errors are not rethrown but stored in ErrorMessage,
        /// according to exception type. The client is always closed in finally.
        /// </summary>
        private void Execute(System.Threading.CancellationToken ct, int serverIndex, Action<int, int> cameraExectionFinishedCallback)
        {
            qualeliaLogger.DebugFormat("ExecuteServerCommand with id {0} for server {1} STARTED", Command, ServerAddress);
            CCCommandClient client = null;
            try
            {
                // The server-wide path sends null as the camera id, and a server fault is reported
                // through its detail message.
                if (Cameras.Count == 0)
                {
                    ct.ThrowIfCancellationRequested();
                    try
                    {
                        client = new CCCommandClient(ServerAddress);
                        if (ServerIsV4)
                        {
                            client.DoCommandV4(Command, null, GetLoginData(), CmdArg, begin, end);
                        }
                        else
                        {
                            client.DoCommand(Command, null, UserName, Password, CmdArg, begin, end);
                        }
                    }
                    catch (System.ServiceModel.FaultException<CCError> e)
                    {
                        ErrorMessage = e.Detail.ErrorMessage;
                    }
                    return;
                }
                var tasks = new Task[Cameras.Count];
                for (int i = 0; i < Cameras.Count; i++)
                {
                    // The loop index is passed as task state so each task reads its own camera and
                    // not the captured loop variable.
                    var t = Task.Factory.StartNew(state =>
                    {
                        int stateIndex = (int)state;
                        Execute(Cameras[stateIndex], ct, stateIndex);
                        return stateIndex;
                    }, i, ct);
                    // A task cancelled before it started never ran Execute, so its camera is
                    // marked here. The callback receives the server index and camera index, and is
                    // skipped for faulted tasks.
                    t.ContinueWith(ta =>
                    {
                        int camIndex = (int)ta.AsyncState;
                        if (ta.IsCanceled)
                        {
                            Cameras[camIndex].ErrorMessage = Properties.Resources.StatusForm_Error_Cancelled;
                            Cameras[camIndex].Finished = true;
                        }
                        if (!ta.IsFaulted && cameraExectionFinishedCallback != null)
                            cameraExectionFinishedCallback(serverIndex, ta.IsCanceled ? camIndex : ta.Result);
                    });
                    tasks[i] = t;
                }
                Task[] allTasks = tasks;
                // Blocks this worker until every camera task has ended, so the finished log
                // follows all cameras.
                Task.WaitAll(allTasks);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                // Service on server not found -> probably connected to older server version.
                if (ex.InnerException == null)
                    ErrorMessage = Properties.Resources.StatusForm_Error_OldServer;
                else
                    ErrorMessage = Properties.Resources.StatusForm_Error_NotConnected;
            }
            catch (OperationCanceledException)
            {
                // Reached when cancellation is requested before the server-wide call.
                qualeliaLogger.DebugFormat("Command with ID {0} was cancelled on server {1}", Command, ServerAddress);
                ErrorMessage = Properties.Resources.StatusForm_Error_Cancelled;
            }
            catch (Exception ex)
            {
                //Save error to be shown to the user afterwards
                ErrorMessage = ex.Message;
            }
            finally
            {
                // A client exists only on the server-wide path. The camera path closes its own
                // clients.
                if (client != null)
                    client.SafeClose();
                qualeliaLogger.DebugFormat("ExecuteServerCommand with id {0} for server {1} FINISHED", Command, ServerAddress);
            }
        }
        /// <summary>
        /// Cancellation is checked before connecting, after opening and after the command. Video
        /// segments are refreshed only after a successful command. Finished is set in finally, so
        /// progress reaches completion whatever the outcome.
        /// </summary>
        private void Execute(CameraProgress cam, System.Threading.CancellationToken ct, int camIndex)
        {
            CCCommandClient client = null;
            try
            {
                ct.ThrowIfCancellationRequested();
                client = new CCCommandClient(ServerAddress);
                client.Open();
                ct.ThrowIfCancellationRequested();
                if (ServerIsV4)
                {
                    client.DoCommandV4(Command, cam.CamControl.CameraId, GetLoginData(), CmdArg, begin, end);
                }
                else
                {
                    client.DoCommand(Command, cam.CamControl.CameraId, UserName, Password, CmdArg, begin, end);
                }
                ct.ThrowIfCancellationRequested();
                // Runs only once the command has succeeded and no cancellation was requested.
                cam.CamControl.UpdateVideoSegments();
            }
            catch (System.ServiceModel.FaultException<CCError> e)
            {
                cam.ErrorMessage = e.Detail.ErrorMessage;
            }
            catch (OperationCanceledException)
            {
                qualeliaLogger.DebugFormat("Command with ID {0} was cancelled on camera {1}", Command, cam.CamControl.CameraId);
                cam.ErrorMessage = Properties.Resources.StatusForm_Error_Cancelled;
            }
            catch (Exception ex)
            {
                //Save error to be shown to the user afterwards
                cam.ErrorMessage = ex.Message;
            }
            finally
            {
                // Set last so that a reader who sees Finished also sees any ErrorMessage already
                // set.
                cam.Finished = true;
                if (client != null)
                    client.SafeClose();
            }
        }
    }
}
