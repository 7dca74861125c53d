/*
 * Holds the persistent definition of a trigger: channel id, edge direction, threshold, display
 * name, and either a fixed offset or an offset channel. A NaN Value marks a digital trigger, and
 * any other value is the analog threshold. The settings are saved as a Trigger element and loaded
 * back with defaults for missing fields, and Clone copies them field by field. Paint draws them as
 * a compact cell of icons and text, and Trigger.ApplySettings calls Equals to decide whether edge
 * detection must restart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.View.velveNor.Properties;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    internal class TriggerSettings : IEquatable<TriggerSettings>
    {
        public string Id;               // Trigger Signal Id
        public Flank Flank;             // Trigger Signal flank at which the time is recorded up, down or both?
        public string Name;             // Trigger name

        public double Value;		// If value = NaN then digital, else analog

        public bool UseStaticOffset;
        public TimeSpan Offset;
        /// <summary>
        /// Used only when UseStaticOffset is false; the channel's value is read as seconds.
        /// </summary>
        public string OffsetID; // channel ID for dynamic offset

        public TriggerSettings()
        {
            Id = "";
            Name = "";
            Flank = Flank.Up;
            Value = Double.NaN;
            UseStaticOffset = true;
            Offset = TimeSpan.FromSeconds(0);
            OffsetID = string.Empty;
        }

        public bool IsAnalog { get { return !double.IsNaN(Value); } }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Trigger");
            XmlHelper.AddElement(xmlOut, "id", Id);
            XmlHelper.AddElement(xmlOut, "Name", this.Name);    //from version 1.3.0
            XmlHelper.AddElement(xmlOut, "value", Value);
            XmlHelper.AddElement(xmlOut, "flank", (int)Flank);
            XmlHelper.AddElement(xmlOut, "UseStaticOffset", UseStaticOffset);
            XmlHelper.AddElement(xmlOut, "Offset", Offset.Ticks);
            XmlHelper.AddElement(xmlOut, "OffsetID", OffsetID);
            xmlOut.WriteEndElement();
        }

        public static TriggerSettings LoadFromXml(XmlNode xmlIn)
        {
            TriggerSettings s = new TriggerSettings();
            // Reads from the Trigger child of the given node; when that child is missing, every
            // field keeps its constructor default.
            xmlIn = xmlIn["Trigger"];
            if (xmlIn != null)
            {
                s.Id = XmlHelper.LoadElementString(xmlIn, "id", s.Id);
                s.Name = XmlHelper.LoadElementString(xmlIn, "Name", s.Name);
                s.Value = XmlHelper.LoadElementDouble(xmlIn, "value", s.Value);
                s.Flank = (Flank)XmlHelper.LoadElementInt(xmlIn, "flank", (int)s.Flank);
                s.UseStaticOffset = XmlHelper.LoadElementBool(xmlIn, "UseStaticOffset", s.UseStaticOffset);
                // The tick count is read as a double and truncated to long, matching the tick
                // count written by SaveToXml.
                s.Offset = new TimeSpan((long)XmlHelper.LoadElementDouble(xmlIn, "Offset", s.Offset.Ticks));
                s.OffsetID = XmlHelper.LoadElementString(xmlIn, "OffsetID", s.OffsetID);
            }

            return s;
        }

        public TriggerSettings Clone()
        {
            return new TriggerSettings()
            {
                Id = this.Id,
                Name = this.Name,
                Value = this.Value,
                Flank = this.Flank,
                UseStaticOffset = this.UseStaticOffset,
                Offset = this.Offset,
                OffsetID = this.OffsetID
            };
        }

        /// <summary>
        /// Draws left to right inside bounds, clipped to them, and returns the width used, measured
        /// from bounds.X. Each item is centered vertically: for bounds.Y 10, height 20 and a
        /// 16-pixel image, y is 12.
        /// </summary>
        public int Paint(Graphics gfx, Brush brush, Font font, Rectangle bounds)
        {
            const int border = 2;
            const int image_border = 2;

            int x = bounds.X + border;
            int y;

            // The caller's clip region is saved here and restored at the end, so drawing outside
            // this cell is unaffected.
            Region sv = gfx.Clip;
            gfx.SetClip(bounds);

            Image image_analog = Resources.img_analog;
            Image image_digital = Resources.img_digital;
            Image image_falling = Resources.img_falling;
            Image image_rising = Resources.img_rising;
            SizeF text_size;

            // The analog/digital image
            Image image_alog = (this.IsAnalog ? image_analog : image_digital);
            y = bounds.Y + (bounds.Height - image_alog.Height) / 2;
            gfx.DrawImageUnscaled(image_alog, x, y);
            x += image_alog.Width + image_border;


            // Without a name the cell shows the id, the flank icons (falling first, then rising,
            // both when both flags are set) and any analog threshold; with a name, only the name
            // follows the analog/digital icon.
            if (Name == null || Name.Length == 0)
            {
                // The id
                text_size = TextRenderer.MeasureText(Id, font);
                y = bounds.Y + (int)((bounds.Height - text_size.Height) / 2.0F);
                gfx.DrawString(Id, font, brush, x, y);
                x += (int)text_size.Width + image_border;

                // Falling flank image
                if ((Flank & Flank.Down) == Flank.Down)
                {
                    image_alog = image_falling;
                    y = bounds.Y + (bounds.Height - image_alog.Height) / 2;
                    gfx.DrawImageUnscaled(image_alog, x, y);
                    x += image_alog.Width + image_border;
                }


                // Rising flank image
                if ((Flank & Flank.Up) == Flank.Up)
                {
                    image_alog = image_rising;
                    y = bounds.Y + (bounds.Height - image_alog.Height) / 2;
                    gfx.DrawImageUnscaled(image_alog, x, y);
                    x += image_alog.Width + image_border;
                }



                // The analog value
                if (this.IsAnalog)
                {
                    string text = this.Value.ToString();
                    text_size = TextRenderer.MeasureText(text, font);
                    y = bounds.Y + (int)((bounds.Height - text_size.Height) / 2.0F);
                    gfx.DrawString(text, font, brush, x, y);
                    // No trailing gap follows the last item, so the returned width ends at the
                    // value text.
                    x += (int)text_size.Width;
                }
            }
            else // we use the name instead of the id
            {
                text_size = TextRenderer.MeasureText(Name, font);
                y = bounds.Y + (int)((bounds.Height - text_size.Height) / 2.0F);
                gfx.DrawString(Name, font, brush, x, y);
                x += (int)text_size.Width + image_border;
            }

            gfx.Clip = sv;

            // Example: with bounds.X 100 and a final x of 160, this returns 60.
            return (x - bounds.X);
        }

        /// <summary>
        /// The name and offset fields are left out, so two settings that differ only there compare
        /// equal.
        /// </summary>
        public bool Equals(TriggerSettings s)
        {
            // Two digital triggers compare equal since double.Equals treats NaN as equal to NaN;
            // analog triggers match by value.
            return ((Flank == s.Flank) && Value.Equals(s.Value) && (Id == s.Id));
        }

        public override string ToString()
        {
            string trigger = "";

            if (Name != null)
                trigger += Name;                // user gave a name to channel 

            // Name and Id are joined without a separator. Example: an empty Name, Id "ch1", Flank
            // Up and Value 2.5 give "ch1 / 2.5"; a digital trigger with both flanks gives "ch1
            // \/".
            trigger += Id + " ";
            if (Flank == Flank.Up)
                trigger += "/";	// Text straight=⁄ doesn't show up for some reason

            else if (Flank == Flank.Down)
                trigger += "\\";
            else
                trigger += "\\/";

            if (IsAnalog)
                trigger += " " + Value.ToString();

            return trigger;
        }
    }
}
