// Reads and writes the simple elements of the viewer's and the Manager's XML settings
// (qualelia.View.Utility). Numbers are written invariant; colours as ARGB, fonts through
// FontConverter, points as "X;Y".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace qualelia.View.Utility
{
    public static class XmlHelper
    {
        /// <summary>
        /// Invariant format, so files written under one culture read the same under any other, with
        /// a point and not a comma for decimals.
        /// </summary>
        public static readonly NumberFormatInfo NumberFormat = CultureInfo.InvariantCulture.NumberFormat;

        public static void AddElement(XmlWriter writer, string name, string value)
        {
            // A null value is written as an empty element, so it reads back as "" and not as a
            // default.
            writer.WriteElementString(name, value ?? string.Empty);
        }

        public static void AddElement(XmlWriter writer, string name, bool value)
        {
            // Written in lower case; LoadElementBool reads it with bool.TryParse, which ignores
            // case.
            writer.WriteElementString(name, value ? "true" : "false");
        }

        public static void AddElement(XmlWriter writer, string name, int value)
        {
            writer.WriteElementString(name, value.ToString(NumberFormat));
        }

        public static void AddElement(XmlWriter writer, string name, long value)
        {
            writer.WriteElementString(name, value.ToString(NumberFormat));
        }

        public static void AddElement(XmlWriter writer, string name, double value)
        {
            // Round-trip format "R", so LoadElementDouble gets the same double back.
            writer.WriteElementString(name, value.ToString("R", NumberFormat));
        }

        public static void AddElement(XmlWriter writer, string name, Color value)
        {
            // A colour is written as a signed ARGB number (opaque white is -1), which
            // LoadElementColor reads back.
            writer.WriteElementString(name, value.ToArgb().ToString(NumberFormat));
        }

        public static void AddElement(XmlWriter writer, string name, Font value)
        {
            // A null font writes an empty element, which LoadElementFont treats as missing and so
            // answers with its default.
            writer.WriteElementString(name, value == null ? string.Empty : TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(value));
        }

        public static void AddElement(XmlWriter writer, string name, Point value)
        {
            // A point (10, -3) is written as "10;-3".
            writer.WriteElementString(name, value.X.ToString(NumberFormat) + ";" + value.Y.ToString(NumberFormat));
        }

        private static string Text(XmlNode node, string name)
        {
            // node[name] is the first child element of that name. A null node or a missing child
            // gives null, which each Load* method with a default turns into that default.
            XmlNode child = node == null ? null : node[name];
            // InnerText joins the text of all descendants.
            return child == null ? null : child.InnerText;
        }

        public static string LoadElementString(XmlNode node, string name)
        {
            // A missing element reads as an empty string.
            return LoadElementString(node, name, string.Empty);
        }

        public static string LoadElementString(XmlNode node, string name, string defaultValue)
        {
            return Text(node, name) ?? defaultValue;
        }

        public static bool LoadElementBool(XmlNode node, string name)
        {
            return LoadElementBool(node, name, false);
        }

        public static bool LoadElementBool(XmlNode node, string name, bool defaultValue)
        {
            bool value;
            string s = Text(node, name);
            // Surrounding whitespace is trimmed; anything but true or false, in any case, gives
            // the default.
            return s != null && bool.TryParse(s.Trim(), out value) ? value : defaultValue;
        }

        /// <summary>
        /// The element's number; throws where it is missing or no number.
        /// </summary>
        public static int LoadElementInt(XmlNode node, string name)
        {
            // int.Parse throws ArgumentNullException on a missing element, FormatException on text
            // that is no integer and OverflowException outside the int range.
            return int.Parse(Text(node, name), NumberStyles.Integer, NumberFormat);
        }

        public static int LoadElementInt(XmlNode node, string name, int defaultValue)
        {
            int value;
            string s = Text(node, name);
            // NumberStyles.Integer allows a sign and surrounding whitespace but no group
            // separators, so " -12 " parses and "1,000" gives the default.
            return s != null && int.TryParse(s, NumberStyles.Integer, NumberFormat, out value) ? value : defaultValue;
        }

        public static long LoadElementInt64(XmlNode node, string name, long defaultValue)
        {
            long value;
            string s = Text(node, name);
            return s != null && long.TryParse(s, NumberStyles.Integer, NumberFormat, out value) ? value : defaultValue;
        }

        public static double LoadElementDouble(XmlNode node, string name, double defaultValue)
        {
            double value;
            string s = Text(node, name);
            // NumberStyles.Float adds a decimal point and an exponent, so "1.5e3" reads as 1500.
            return s != null && double.TryParse(s, NumberStyles.Float, NumberFormat, out value) ? value : defaultValue;
        }

        public static Color LoadElementColor(XmlNode node, string name, Color defaultValue)
        {
            int value;
            string s = Text(node, name);
            return s != null && int.TryParse(s, NumberStyles.Integer, NumberFormat, out value) ? Color.FromArgb(value) : defaultValue;
        }

        public static Font LoadElementFont(XmlNode node, string name, Font defaultValue)
        {
            string s = Text(node, name);
            // An empty element is treated like a missing one.
            if (string.IsNullOrEmpty(s))
                return defaultValue;
            try
            {
                return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(s);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static Point LoadElementPoint(XmlNode node, string name, Point defaultValue)
        {
            int x, y;
            string s = Text(node, name);
            string[] parts = s == null ? null : s.Split(';');
            // Exactly two integer parts are needed: "10;-3" gives (10, -3), while "10" or "1;2;3"
            // gives the default.
            if (parts != null && parts.Length == 2 && int.TryParse(parts[0], NumberStyles.Integer, NumberFormat, out x) && int.TryParse(parts[1], NumberStyles.Integer, NumberFormat, out y))
                return new Point(x, y);
            return defaultValue;
        }

        /// <summary>
        /// The inner texts of the child elements of a node.
        /// </summary>
        public static List<string> LoadChildElementsAsStringList(XmlNode node)
        {
            // Never null: a null node gives an empty list. Text and comment children are skipped,
            // so only element children count.
            List<string> list = new List<string>();
            if (node != null)
                foreach (XmlNode child in node.ChildNodes)
                    if (child.NodeType == XmlNodeType.Element)
                        list.Add(child.InnerText);
            return list;
        }
    }
}
