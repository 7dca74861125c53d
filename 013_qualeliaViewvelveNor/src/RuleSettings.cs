/*
 * Holds the persistable form of a rule: trigger settings, layout name and one CommandSettings per
 * command, written as a Rule element and read back from one. Clone copies deeply, cloning the
 * trigger and each command, so the copy can be edited without touching the source.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    internal class RuleSettings
    {
        public int Id;					// Unique ID
        public string Layout;				// Name of the selected layout
        public TriggerSettings Trigger;		// store the information for the current trigger
        public List<CommandSettings> Commands;	// store the information for every command

        /// <summary>
        /// Leaves Layout and Trigger null; LoadFromXml and Clone set both, and LoadFromXml passes
        /// this null as the default Layout.
        /// </summary>
        private RuleSettings()
        {
            Id = -1;
            Commands = new List<CommandSettings>();
        }

        public RuleSettings(TriggerSettings ts) : this()
        {
            Layout = "";
            Trigger = ts;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // Id is not written, so settings read back by LoadFromXml carry Id -1 until the caller
            // assigns one.
            xmlOut.WriteStartElement("Rule");

            Trigger.SaveToXml(xmlOut);
            XmlHelper.AddElement(xmlOut, "Layout", Layout);
            foreach (CommandSettings command in Commands) command.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        public static RuleSettings LoadFromXml(XmlNode xmlIn)
        {
            RuleSettings s = new RuleSettings();
            s.Trigger = TriggerSettings.LoadFromXml(xmlIn);
            s.Layout = XmlHelper.LoadElementString(xmlIn, "Layout", s.Layout);

            foreach (XmlNode command in xmlIn.SelectNodes("child::Command"))
                s.Commands.Add(CommandSettings.LoadFromXml(command));

            return s;
        }

        public RuleSettings Clone()
        {
            RuleSettings s = new RuleSettings();
            s.Id = this.Id;
            s.Layout = this.Layout;
            s.Trigger = this.Trigger.Clone();
            s.Commands = new List<CommandSettings>(this.Commands.Count);
            foreach (CommandSettings command in Commands)
            {
                s.Commands.Add(command.Clone());
            }
            return s;
        }

        public override string ToString()
        {
            return Trigger.ToString();
        }
    }
}
