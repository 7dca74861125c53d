/*
 * Wraps a DynValueTextSettings object as an axis-button action parameter and turns it into a live
 * DynValueText that is registered with a data provider. Settings come in through a constructor or
 * LoadFromXml and go out through SaveToXml. ApplySetting, called directly or through Activate with
 * the view's reference times, replaces any earlier DynValueText with a newly configured one and
 * marks the value as activated. Dispose removes that live value from the provider only when it was
 * activated. GetValueString and the static helpers choose between text and number from the channel
 * id.
 */
using System;
using qualelia.View.Utility;
using qualelia.Client.Data;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    internal class ActionDynValueText : IAxisButtonActionParameter, IDisposable, IAxisButtonActionParameterValue
    {
        #region IDisposable Members
        /// <summary>
        /// Settings the live value is built from. It is null when passed as null or when the copy
        /// constructor returns early, and then XML load, XML save and ApplySetting do nothing.
        /// </summary>
        private DynValueTextSettings dynValueTextSettings;

        /// <summary>
        /// Live value built by ApplySetting. It stays null until the first apply, unless
        /// ConfigSetting creates an unconfigured one.
        /// </summary>
        private DynValueText dynValueText;
        private IDataProvider2 dataProvider;
        private CamView view;
        /// <summary>
        /// Set by ApplySetting and copied by the copy constructor. Dispose removes the live value
        /// from the provider only while this is true.
        /// </summary>
        private bool bValueIsActivated = false;

        public bool HasXmlWriter
        {
            get { return true; }
        }

        public bool HasRegistryWriter
        {
            get { return true; }
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            if (dynValueTextSettings != null && xmlOut != null)
            {
                dynValueTextSettings.SaveToXml(xmlOut);
            }
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            if (dynValueTextSettings != null && xmlIn != null)
            {
                dynValueTextSettings.LoadFromXml(xmlIn);
            }
        }

        public string ConfigSettingString
        {
            get { return null; }
        }

        /// <summary>
        /// Lazily creates an empty DynValueText, so the result is never null. A later ApplySetting
        /// puts a new instance in the field, so a reference returned earlier is not updated.
        /// </summary>
        public object ConfigSetting
        {
            get
            {
                if (dynValueText == null)
                    dynValueText = new DynValueText();
                return dynValueText;
            }
        }

        public Type ConfigSettingType
        {
            get { return typeof(DynValueTextSettings); }
        }

        public AxisButtonActionParameterTypes ParType
        {
            get { return AxisButtonActionParameterTypes.DynValueText; }
        }
        #endregion

        /// <summary>
        /// Does nothing when no view was stored, which happens with the provider-only constructor
        /// or when the copy constructor returns early.
        /// </summary>
        public void Activate()
        {
            if (view == null)
                return;
            ApplySetting(view.GetRefTimes());
        }

        /// <summary>
        /// Per-instance identifier, used only in the tracking log lines to pair each apply with its
        /// removal.
        /// </summary>
        private Guid Id = Guid.NewGuid();

        /// <summary>
        /// camView must be non-null, because its Provider is read at once.
        /// </summary>
        public ActionDynValueText(DynValueTextSettings settings, CamView camView)
        {
            this.dynValueTextSettings = settings;
            this.view = camView;
            this.dataProvider = view.Provider;
        }

        /// <summary>
        /// If the provider does not implement IDataProvider2, the cast yields null and ApplySetting
        /// returns without effect. No view is stored, so Activate also does nothing.
        /// </summary>
        public ActionDynValueText(qualelia.Client.Data.IDataProvider provider)
        {
            dynValueTextSettings = new DynValueTextSettings(0, string.Empty);
            dataProvider = provider as IDataProvider2;
        }

        /// <summary>
        /// Copies only the default value, default text and channel id into a new settings object,
        /// and does not copy the live DynValueText. If source or camView is null, every field keeps
        /// its default and the object stays inert.
        /// </summary>
        public ActionDynValueText(ActionDynValueText source, CamView camView)
        {
            if (source == null || camView == null)
                return;
            if (source.dynValueTextSettings == null)
            {
                dynValueTextSettings = new DynValueTextSettings(0, string.Empty);
            }
            else
            {
                dynValueTextSettings = new DynValueTextSettings(source.dynValueTextSettings.DefaultValue, source.dynValueTextSettings.DefaultText);
                if (!string.IsNullOrEmpty(source.dynValueTextSettings.ChannelId))
                {
                    dynValueTextSettings.ChannelId = source.dynValueTextSettings.ChannelId;
                }
            }
            
            dataProvider = camView.Provider;
            view = camView;
            // The flag is carried over while dynValueText is still null, so Dispose removes
            // nothing until ApplySetting builds a value.
            bValueIsActivated = source.bValueIsActivated;
        }

        public void Dispose()
        {
            if ((bValueIsActivated) && (dynValueText != null) && (dataProvider != null))
            {
                dynValueText.Remove(dataProvider);
                qualelia.Logging.qualeliaLogger.DebugFormat("DynValueText TRACKING: ValueText removed for ID {0} with CurrentText <<{1}>> and CurrentValue <<{2}>>", Id, dynValueText.CurrentText, dynValueText.CurrentValue);
            }
        }

        /// <summary>
        /// get dynvaluetext text depending on channelId and dynvaluetext object
        /// </summary>
        public static string GetDynValueText(string channelId, DynValueText value, out bool bIsTextChannel, out float fValue)
        {
            // An id counts as text only when it starts with "{t:" and ends with "}". For example,
            // "{t:7}" returns CurrentText and leaves fValue at 0, while "42" or null returns
            // CurrentValue as a string and also sets fValue to it. The flag is set even when value
            // is null.
            bIsTextChannel = (!string.IsNullOrEmpty(channelId) && channelId.StartsWith("{t:") && channelId.EndsWith("}"));
            fValue = 0;
            if (value == null)
                return string.Empty;
            if (bIsTextChannel)
            {
                return value.CurrentText;
            }
            fValue = (float)(value.CurrentValue);
            return value.CurrentValue.ToString();
        }

        /// <summary>
        /// get dynvaluetext text depending on channelId and dynvaluetext object
        /// </summary>
        public static string GetDynValueText(string channelId, DynValueText value)
        {
            if (value == null)
                return string.Empty;
            // Uses the same rule as the overload above, without the out values: any id not shaped
            // as "{t:...}" yields the numeric CurrentValue.
            if (string.IsNullOrEmpty(channelId) || (!(channelId.StartsWith("{t:") && channelId.EndsWith("}"))))
            {
                return value.CurrentValue.ToString();
            }
            return value.CurrentText;
        }

        /// <summary>
        /// get dynvaluetext text depending on channelId and dynvaluetext object
        /// </summary>
        public static string GetDynValueText(string channelId, DynValueTextSettings valuesettings)
        {
            if (valuesettings == null)
                return string.Empty;
            // Uses the configured defaults instead of live data: DefaultValue for numeric ids and
            // DefaultText for "{t:...}" ids.
            if (string.IsNullOrEmpty(channelId) || (!(channelId.StartsWith("{t:") && channelId.EndsWith("}"))))
            {
                return valuesettings.DefaultValue.ToString();
            }
            return valuesettings.DefaultText;
        }

        /// <summary>
        /// A value with its own ChannelId is described by the channel label. Otherwise the
        /// description is its current text or number, chosen by the channelId argument.
        /// </summary>
        public static string GetDynValueDescription(string channelId, DynValueText value)
        {
            if (value == null)
                return string.Empty;
            if (string.IsNullOrEmpty(value.ChannelId))
            {
                return GetDynValueText(channelId, value);
            }
            else
            {
                return GetDynValueDescription(value.ChannelId);
            }
        }

        public static string GetDynValueDescription(string channelId, DynValueTextSettings valuesettings)
        {
            if (valuesettings == null)
                return string.Empty;
            if (string.IsNullOrEmpty(valuesettings.ChannelId))
            {
                return GetDynValueText(channelId, valuesettings);
            }
            else
            {
                return GetDynValueDescription(valuesettings.ChannelId);
            }
        }

        /// <summary>
        /// Puts the localized channel resource string in front of the id, with one space between
        /// them.
        /// </summary>
        public static string GetDynValueDescription(string valueChannelId)
        {
            return String.Format("{0} {1}", Resources.Channel, valueChannelId);
        }

        public DynValueText Value { get { return dynValueText; } }
        public DynValueTextSettings ValueSettings { get { return dynValueTextSettings; } }

        /// <summary>
        /// Returns early when the settings or the provider are missing, leaving any existing value
        /// and the activated flag unchanged. Otherwise the previous DynValueText is removed from
        /// the provider before a new one is configured, so each call replaces the live value
        /// instead of adding another.
        /// </summary>
        public void ApplySetting(AdvanceInfo[] advanceInfos)
        {
            if ((dynValueTextSettings == null) || (dataProvider == null))
                return;
            if (dynValueText != null)
            {
                dynValueText.Remove(dataProvider);
                qualelia.Logging.qualeliaLogger.DebugFormat("DynValueText TRACKING: ValueText removed for ID {0} with CurrentText <<{1}>> and CurrentValue <<{2}>>", Id, dynValueText.CurrentText, dynValueText.CurrentValue);
            }
            dynValueText = new DynValueText();
            dynValueText.ApplyConfiguration(dynValueTextSettings, dataProvider, advanceInfos);
            bValueIsActivated = true;
            qualelia.Logging.qualeliaLogger.DebugFormat("DynValueText TRACKING: ValueText applied for ID {0} with CurrentText <<{1}>> and CurrentValue <<{2}>>", Id, dynValueText.CurrentText, dynValueText.CurrentValue);
        }

        /// <summary>
        /// Switches to the given view's provider but keeps the stored view field, so Activate still
        /// uses the original view. A null view is ignored.
        /// </summary>
        public void ApplySetting(CamView view)
        {
            if (view != null)
            {
                dataProvider = view.Provider;
                ApplySetting(view.GetRefTimes());
            }
        }
        /// <summary>
        /// Returns an empty string until ApplySetting or ConfigSetting has created a value.
        /// </summary>
        public string GetValueString(string channelId)
        {
            if (dynValueText == null)
                return string.Empty;
            return GetDynValueText(channelId, dynValueText);
        }
    }
}
