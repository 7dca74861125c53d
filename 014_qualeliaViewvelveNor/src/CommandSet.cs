/*
 * Holds the settings of one command (a channel id, a key-frame-only flag and action settings) and
 * writes them to and reads them from XML. Command keeps its own clone of these settings and passes
 * their action part, with a TwoPassProvider, to its Action. CreateSettings hands out another
 * clone, so a Command and its callers never share one settings object.
 */
using System;
using System.Xml;
using qualelia.View.Utility;
using Action = qualelia.View.velveNor.Scenario.Action;

namespace qualelia.View.velveNor
{
    class CommandSettings
    {
        string channelId;
        bool keyFrameOnly;
        ActionSettings action;

        public string ChannelId { get { return channelId; } set { channelId = value; } }
        public bool KeyFrameOnly { get { return keyFrameOnly; } set { keyFrameOnly = value; } }
        public ActionSettings Action { get { return action; } set { action = value; } }

        public CommandSettings()
        {
            channelId = "";
            keyFrameOnly = false;
            action = new ActionSettings();
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // Action settings are written inside the Command element, before camId and keyOnly.
            xmlOut.WriteStartElement("Command");

            action.SaveToXml(xmlOut);

            XmlHelper.AddElement(xmlOut, "camId", channelId);
            XmlHelper.AddElement(xmlOut, "keyOnly", keyFrameOnly);

            xmlOut.WriteEndElement();
        }

        public static CommandSettings LoadFromXml(XmlNode xmlIn)
        {
            CommandSettings c = new CommandSettings();
            // The same node goes to ActionSettings, so its elements are read from the Command
            // element itself.
            c.action = ActionSettings.LoadFromXml(xmlIn);
            // The fresh instance's values, "" and false, are passed as the fallback argument.
            c.channelId = XmlHelper.LoadElementString(xmlIn, "camId", c.channelId);
            c.keyFrameOnly = XmlHelper.LoadElementBool(xmlIn, "keyOnly", c.keyFrameOnly);
            return c;
        }

        public CommandSettings Clone()
        {
            // The action part is cloned too, so the copy shares no mutable settings with this
            // instance.
            return new CommandSettings() { channelId = channelId, action = action.Clone(), keyFrameOnly = keyFrameOnly };
        }
    }

    class Command
    {
        Action action;
        CommandSettings settings;

        public Command()
        {
            action = new Action();
            settings = new CommandSettings();
        }

        public string ChannelId { get { return settings.ChannelId; } }
        public bool KeyFrameOnly { get { return settings.KeyFrameOnly; } }
        public Action Action { get { return action; } }

        public CommandSettings CreateSettings()
        {
            return settings.Clone();
        }

        public void ApplySettings(TwoPassProvider provider, CommandSettings s)
        {
            // Cloning keeps later edits the caller makes to s from reaching this command.
            settings = s.Clone();
            action.ApplySettings(provider, settings.Action);
        }

        public void Dispose(TwoPassProvider provider)
        {
            action.Dispose(provider);
        }
    }
}
