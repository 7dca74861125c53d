/*
 * Holds the camera view's user options and keeps them in two stores: the profiler (registry) and
 * an XML settings node. The constructor reads every field from the profiler, and SaveToRegistry
 * writes them back under the same keys. LoadFromXml and SaveToXml do the same for XML, using
 * element names that match the profiler keys. Jog dial and keypad button assignments live in one
 * shared AxisButtonActionConfigSetting. The profiler stores them as a binary-serialized list per
 * device, while XML stores them as nested elements. The generic LoadAxisButtonConfig<T> overloads
 * map the button enum type T to its device before reading.
 */
using qualelia.View.velveNor;
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.View.velveNor.Dialogs.DialogData;
using qualelia.View.Utility;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Linq;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Plain settings holder whose public fields are read and written directly by callers. Any
    /// field added here needs a matching line in LoadFromRegistry, SaveToRegistry, LoadFromXml,
    /// SaveToXml and Clone, or it will not survive a save and load or a clone.
    /// </summary>
    internal class CamViewSettings
    {
        public bool selectAll;
        public bool pauseOnTimeJump;
        public float skipSpeed;
        public bool switchToLiveOnEos;
        /// <summary>
        /// Kept as an int rather than a bool, and saved and loaded with the int helpers in both
        /// stores.
        /// </summary>
        public int keyFrameOnly;
        public bool showCamModes;
        public bool showCamNames;
        public bool showCamTimes;
        public bool showCamSpeeds;
        public bool showCamKeys;
        public bool showCamRecording;
        public bool anchorMarkers;
        public bool hideLightingBars;
        public bool ptzConfigMode;
        public int ruleDelay;
        public bool lineDocked;
        public int lineRefreshMs;
        public bool multiLineCollapsed;
        public bool showToolbar;
        /// <summary>
        /// Persisted as its integer value in both stores, so the numbering of CaptureCAM.StreamMode
        /// members must stay stable for saved settings to read back the same mode.
        /// </summary>
        public CaptureCAM.StreamMode LiveStreamMode;
        public int msPanSmall;
        public int msPanLarge;
        public bool confirmRemoveCams;
        public bool autoLiveMode;

        /// <summary>
        /// Returns the live instance, not a copy, so callers that change it change this object's
        /// button configuration directly.
        /// </summary>
        public AxisButtonActionConfigSetting AxisButtonActionConfigSetting
        {
            get
            {
                return axisButtonSettings;
            }
        }
        /// <summary>
        /// Cleared and refilled by LoadFromXml and SetAxisButtonsConfig. Only Clone puts a
        /// different instance in its place, and then only on the new object.
        /// </summary>
        AxisButtonActionConfigSetting axisButtonSettings = new AxisButtonActionConfigSetting();

        /// <summary>
        /// Idle time after which the app will switch to Live on camera mode
        /// </summary>
        public int maxIdleTimeSec;

        /// <summary>
        /// Every construction reads the profiler, including Clone's, which then overwrites what was
        /// read.
        /// </summary>
        public CamViewSettings()
        {
            LoadFromRegistry();
        }

        /// <summary>
        /// Each call passes the default used when the key is absent, for example skipSpeed 5,
        /// ruleDelay 1000 ms and maxIdleTimeSec 60. Three keys differ from their field names
        /// ("dockLine", "refreshLine", "collapseMultiLine"), and SaveToRegistry and the XML methods
        /// use the same three names.
        /// </summary>
        private void LoadFromRegistry()
        {
            Profiler profiler = CamViewPlugin.Profiler;
            selectAll = profiler.ReadProfileBool("", "selectAll", true);
            pauseOnTimeJump = profiler.ReadProfileBool("", "pauseOnTimeJump", true);
            // Stored as a double in the profiler and narrowed to float here; SaveToRegistry widens
            // it back.
            skipSpeed = (float)profiler.ReadProfileDouble("", "skipSpeed", 5);
            switchToLiveOnEos = profiler.ReadProfileBool("", "switchToLiveOnEos", false);
            keyFrameOnly = profiler.ReadProfileInt("", "keyFrameOnly", 0);
            showCamModes = profiler.ReadProfileBool("", "showCamModes", true);
            showCamNames = profiler.ReadProfileBool("", "showCamNames", true);
            showCamTimes = profiler.ReadProfileBool("", "showCamTimes", true);
            showCamSpeeds = profiler.ReadProfileBool("", "showCamSpeeds", true);
            showCamKeys = profiler.ReadProfileBool("", "showCamKeys", true);
            showCamRecording = profiler.ReadProfileBool("", "showCamRecording", false);
            anchorMarkers = profiler.ReadProfileBool("", "anchorMarkers", true);
            hideLightingBars = profiler.ReadProfileBool("", "hideLightingBars", false);
            ruleDelay = profiler.ReadProfileInt("", "ruleDelay", 1000);
            lineDocked = profiler.ReadProfileBool("", "dockLine", false);
            lineRefreshMs = profiler.ReadProfileInt("", "refreshLine", 10000);
            multiLineCollapsed = profiler.ReadProfileBool("", "collapseMultiLine", false);
            showToolbar = profiler.ReadProfileBool("", "showToolbar", true);
            LiveStreamMode = (CaptureCAM.StreamMode)profiler.ReadProfileInt("", "LiveStreamMode", 0);
            msPanSmall = profiler.ReadProfileInt("", "msPanSmall", 500);
            msPanLarge = profiler.ReadProfileInt("", "msPanLarge", 5000);
            ptzConfigMode = profiler.ReadProfileBool("", "ptzConfigMode", false);
            confirmRemoveCams = profiler.ReadProfileBool("", "confirmRemoveCams", true);
            autoLiveMode = profiler.ReadProfileBool("", "autoLiveMode", false);
            maxIdleTimeSec = profiler.ReadProfileInt("", "maxIdleTimeSec", 60);

            // Runs against the freshly created, empty axisButtonSettings, because only the
            // constructor calls this method. JogDialButton and KeyPadButton select which device's
            // stored list is read.
            LoadAxisButtonConfig<JogDialButton>(profiler);
            LoadAxisButtonConfig<KeyPadButton>(profiler);
        }

        /// <summary>
        /// Uses the same key names as LoadFromRegistry so that a new instance reads back what was
        /// saved here.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler profiler = CamViewPlugin.Profiler;
            profiler.WriteProfileBool("", "selectAll", selectAll);
            profiler.WriteProfileBool("", "pauseOnTimeJump", pauseOnTimeJump);
            profiler.WriteProfileDouble("", "skipSpeed", skipSpeed);
            profiler.WriteProfileBool("", "switchToLiveOnEos", switchToLiveOnEos);
            profiler.WriteProfileInt("", "keyFrameOnly", keyFrameOnly);
            profiler.WriteProfileBool("", "showCamModes", showCamModes);
            profiler.WriteProfileBool("", "showCamNames", showCamNames);
            profiler.WriteProfileBool("", "showCamTimes", showCamTimes);
            profiler.WriteProfileBool("", "showCamSpeeds", showCamSpeeds);
            profiler.WriteProfileBool("", "showCamKeys", showCamKeys);
            profiler.WriteProfileBool("", "showCamRecording", showCamRecording);
            profiler.WriteProfileBool("", "anchorMarkers", anchorMarkers);
            profiler.WriteProfileBool("", "hideLightingBars", hideLightingBars);
            profiler.WriteProfileInt("", "ruleDelay", ruleDelay);
            profiler.WriteProfileBool("", "dockLine", lineDocked);
            profiler.WriteProfileInt("", "refreshLine", lineRefreshMs);
            profiler.WriteProfileBool("", "collapseMultiLine", multiLineCollapsed);
            profiler.WriteProfileBool("", "showToolbar", showToolbar);
            profiler.WriteProfileInt("", "LiveStreamMode", (int)LiveStreamMode);
            profiler.WriteProfileInt("", "msPanSmall", msPanSmall);
            profiler.WriteProfileInt("", "msPanLarge", msPanLarge);
            profiler.WriteProfileBool("", "ptzConfigMode", ptzConfigMode);
            profiler.WriteProfileBool("", "confirmRemoveCams", confirmRemoveCams);
            profiler.WriteProfileBool("", "autoLiveMode", autoLiveMode);
            profiler.WriteProfileInt("", "maxIdleTimeSec", maxIdleTimeSec);

            // A device's button list is written only when the settings report it has one;
            // otherwise nothing is written for that device.
            if (axisButtonSettings.ContainsJogDialConfig)
            {
                WriteAxisButtonConfig(profiler, axisButtonSettings.JogDialSettings, AxisDevices.JogDial);
            }

            if (axisButtonSettings.ContainsKeypadConfig)
            {
                WriteAxisButtonConfig(profiler, axisButtonSettings.KeyPadSettings, AxisDevices.Keypad);
            }
        }

        /// <summary>
        /// Loading the settings from the xml element...
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn, qualelia.Client.Data.IDataProvider dataProvider)
        {
            // Most fields fall back to fixed defaults when their element is missing.
            // switchToLiveOnEos, showToolbar and LiveStreamMode instead fall back to their current
            // value, which is the one loaded from the registry by the constructor. autoLiveMode
            // falls back to true here, while LoadFromRegistry defaults it to false.
            selectAll = XmlHelper.LoadElementBool(xmlIn, "selectAll", true);
            pauseOnTimeJump = XmlHelper.LoadElementBool(xmlIn, "pauseOnTimeJump", true);
            skipSpeed = (float)XmlHelper.LoadElementDouble(xmlIn, "skipSpeed", 5.0);
            switchToLiveOnEos = XmlHelper.LoadElementBool(xmlIn, "switchToLiveOnEos", switchToLiveOnEos);
            keyFrameOnly = XmlHelper.LoadElementInt(xmlIn, "keyFrameOnly", 0);
            showCamModes = XmlHelper.LoadElementBool(xmlIn, "showCamModes", true);
            showCamNames = XmlHelper.LoadElementBool(xmlIn, "showCamNames", true);
            showCamTimes = XmlHelper.LoadElementBool(xmlIn, "showCamTimes", true);
            showCamSpeeds = XmlHelper.LoadElementBool(xmlIn, "showCamSpeeds", true);
            showCamKeys = XmlHelper.LoadElementBool(xmlIn, "showCamKeys", true);
            showCamRecording = XmlHelper.LoadElementBool(xmlIn, "showCamRecording", false);
            anchorMarkers = XmlHelper.LoadElementBool(xmlIn, "anchorMarkers", true);
            hideLightingBars = XmlHelper.LoadElementBool(xmlIn, "hideLightingBars", false);
            ruleDelay = XmlHelper.LoadElementInt(xmlIn, "ruleDelay", 1000);
            lineDocked = XmlHelper.LoadElementBool(xmlIn, "dockLine", false);
            lineRefreshMs = XmlHelper.LoadElementInt(xmlIn, "refreshLine", 10000);
            multiLineCollapsed = XmlHelper.LoadElementBool(xmlIn, "collapseMultiLine", false);
            showToolbar = XmlHelper.LoadElementBool(xmlIn, "showToolbar", showToolbar);
            LiveStreamMode = (CaptureCAM.StreamMode)XmlHelper.LoadElementInt(xmlIn, "LiveStreamMode", (int)LiveStreamMode);
            msPanSmall = XmlHelper.LoadElementInt(xmlIn, "msPanSmall", 500);
            msPanLarge = XmlHelper.LoadElementInt(xmlIn, "msPanLarge", 5000);
            ptzConfigMode = XmlHelper.LoadElementBool(xmlIn, "ptzConfigMode", false);
            confirmRemoveCams = XmlHelper.LoadElementBool(xmlIn, "confirmRemoveCams", true);
            autoLiveMode = XmlHelper.LoadElementBool(xmlIn, "autoLiveMode", true);
            maxIdleTimeSec = XmlHelper.LoadElementInt(xmlIn, "maxIdleTimeSec", 60);

            // Dropping the button configuration read from the registry makes the XML fully replace
            // it rather than add to it. The numeric-predefinition flag is set after the clear.
            axisButtonSettings.Clear();
            axisButtonSettings.UseNumericPredefinitions = XmlHelper.LoadElementBool(xmlIn, "UseKeypadNumericPredefinedActions", false);
            LoadAxisButtonConfig(xmlIn, dataProvider);
        }

        /// <summary>
        /// save the settings to the xml element..
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // Element names mirror the keys read in LoadFromXml. UseKeypadNumericPredefinedActions
            // is written here because LoadFromXml reads it back into axisButtonSettings.
            XmlHelper.AddElement(xmlOut, "selectAll", selectAll);
            XmlHelper.AddElement(xmlOut, "pauseOnTimeJump", pauseOnTimeJump);
            XmlHelper.AddElement(xmlOut, "skipSpeed", (double)skipSpeed);
            XmlHelper.AddElement(xmlOut, "switchToLiveOnEos", switchToLiveOnEos);
            XmlHelper.AddElement(xmlOut, "keyFrameOnly", keyFrameOnly);
            XmlHelper.AddElement(xmlOut, "showCamModes", showCamModes);
            XmlHelper.AddElement(xmlOut, "showCamNames", showCamNames);
            XmlHelper.AddElement(xmlOut, "showCamTimes", showCamTimes);
            XmlHelper.AddElement(xmlOut, "showCamSpeeds", showCamSpeeds);
            XmlHelper.AddElement(xmlOut, "showCamKeys", showCamKeys);
            XmlHelper.AddElement(xmlOut, "showCamRecording", showCamRecording);
            XmlHelper.AddElement(xmlOut, "anchorMarkers", anchorMarkers);
            XmlHelper.AddElement(xmlOut, "hideLightingBars", hideLightingBars);
            XmlHelper.AddElement(xmlOut, "ruleDelay", ruleDelay);
            XmlHelper.AddElement(xmlOut, "dockLine", lineDocked);
            XmlHelper.AddElement(xmlOut, "refreshLine", lineRefreshMs);
            XmlHelper.AddElement(xmlOut, "collapseMultiLine", multiLineCollapsed);
            XmlHelper.AddElement(xmlOut, "showToolbar", showToolbar);
            XmlHelper.AddElement(xmlOut, "LiveStreamMode", (int)LiveStreamMode);
            XmlHelper.AddElement(xmlOut, "msPanSmall", msPanSmall);
            XmlHelper.AddElement(xmlOut, "msPanLarge", msPanLarge);
            XmlHelper.AddElement(xmlOut, "ptzConfigMode", ptzConfigMode);
            XmlHelper.AddElement(xmlOut, "confirmRemoveCams", confirmRemoveCams);
            XmlHelper.AddElement(xmlOut, "UseKeypadNumericPredefinedActions", axisButtonSettings.UseNumericPredefinitions);
            XmlHelper.AddElement(xmlOut, "autoLiveMode", autoLiveMode);
            XmlHelper.AddElement(xmlOut, "maxIdleTimeSec", maxIdleTimeSec);

            // Button assignments go last, after the scalar elements, as sibling collection
            // elements under the same parent.
            WriteAxisButtonConfig(xmlOut);
        }

        /// <summary>
        /// Writes the jog dial collection and then the keypad collection, each only if the settings
        /// report one.
        /// </summary>
        private void WriteAxisButtonConfig(XmlTextWriter xmlOut)
        {
            if (axisButtonSettings.ContainsJogDialConfig)
            {
                WriteAxisButtonConfig(xmlOut, axisButtonSettings.JogDialSettings, AxisDevices.JogDial);
            }
            if (axisButtonSettings.ContainsKeypadConfig)
            {
                WriteAxisButtonConfig(xmlOut, axisButtonSettings.KeyPadSettings, AxisDevices.Keypad);
            }
        }

        /// <summary>
        /// Writes one collection element for the device, with one button element per entry. Each
        /// button element holds ButtonId and ButtonActionId, plus an optional ButtonActionPars
        /// block. Each parameter in that block becomes a ButtonActionPar with ParType, ParIndex,
        /// SupportsXml and a ParValue element. An empty or null list writes nothing, not even the
        /// collection element.
        /// </summary>
        private void WriteAxisButtonConfig(XmlTextWriter xmlOut, List<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton> settings, AxisDevices deviceInfo)
        {
            if (settings == null || settings.Count <= 0)
            {
                return;
            }
            // Element names come from GetElementName per device, so the jog dial and keypad
            // collections get distinct tags; LoadAxisButtonConfig<T> looks them up the same way.
            xmlOut.WriteStartElement(AxisButtonActionConfigSetting.GetElementName(deviceInfo, AxisButtonActionConfigSetting.AxisDeviceXmlElement.Collection));
            foreach (AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton settingPerButton in settings)
            {
                xmlOut.WriteStartElement(AxisButtonActionConfigSetting.GetElementName(deviceInfo, AxisButtonActionConfigSetting.AxisDeviceXmlElement.Button));

                XmlHelper.AddElement(xmlOut, "ButtonId", settingPerButton.ButtonIndex);
                XmlHelper.AddElement(xmlOut, "ButtonActionId", settingPerButton.ActionKeyId);
                List<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingPar> parList = settingPerButton.ParList;
                if (parList != null && parList.Count > 0)
                {
                    xmlOut.WriteStartElement("ButtonActionPars");
                    for (int i = 0; i < parList.Count; i++)
                    {
                        AxisButtonActionConfigSetting.AxisButtonActionConfigSettingPar par = parList[i];
                        // Null entries are skipped, so the saved ParIndex values, not positions in
                        // the list, carry each parameter's slot.
                        if (par != null)
                        {
                            xmlOut.WriteStartElement("ButtonActionPar");
                            // Decides between two ParValue layouts: a Type/Value string pair, or
                            // the parameter object's own XML. On reading, the branch is chosen by
                            // ParType rather than by this SupportsXml element.
                            bool supportsXml = par.ParameterObject != null && par.ParameterObject.HasXmlWriter;
                            XmlHelper.AddElement(xmlOut, "ParType", par.ParType);
                            XmlHelper.AddElement(xmlOut, "ParIndex", par.ParIndex);
                            XmlHelper.AddElement(xmlOut, "SupportsXml", supportsXml);
                            if (!supportsXml)
                            {
                                xmlOut.WriteStartElement("ParValue");
                                if (par.ParameterObject != null)
                                {
                                    // A parameter object with no ConfigSettingType is recorded
                                    // under typeof(object)'s name, and a null ConfigSettingString
                                    // becomes an empty string.
                                    XmlHelper.AddElement(xmlOut, "Type", ((par.ParameterObject.ConfigSettingType != null) ? par.ParameterObject.ConfigSettingType : typeof(object)).ToString());
                                    XmlHelper.AddElement(xmlOut, "Value", par.ParameterObject.ConfigSettingString ?? string.Empty);
                                }
                                else
                                {
                                    //for backwardscompatibility
                                    XmlHelper.AddElement(xmlOut, "Type", "NULLTYPE");
                                    // "NULLTYPE" is the marker that LoadAxisButtonConfig<T> maps
                                    // back to string, so the raw par.Value is restored as text.
                                    XmlHelper.AddElement(xmlOut, "Value", par.Value ?? string.Empty);
                                }
                                xmlOut.WriteEndElement();
                            }
                            else
                            {
                                // The parameter object writes its own content inside ParValue. The
                                // surrounding start and end calls keep the element nesting
                                // balanced whatever it writes.
                                xmlOut.WriteStartElement("ParValue");
                                par.ParameterObject.SaveToXml(xmlOut);
                                xmlOut.WriteEndElement();
                            }
                            // Each WriteStartElement above is paired with one WriteEndElement:
                            // this one closes ButtonActionPar, the next closes ButtonActionPars,
                            // then the button, then the collection.
                            xmlOut.WriteEndElement();
                        }
                    }
                    xmlOut.WriteEndElement();
                }
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Saves the whole list for one device as a single binary blob. The key is the same
        /// collection name used as the XML tag. Any failure in serializing or writing is logged and
        /// not rethrown, so SaveToRegistry carries on with the next device.
        /// </summary>
        private void WriteAxisButtonConfig(Profiler p, List<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton> settings, AxisDevices deviceInfo)
        {
            if (settings == null || settings.Count <= 0 || p == null)
            {
                return;
            }

            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, settings);
                string collectionRegistryKeyName = AxisButtonActionConfigSetting.GetElementName(deviceInfo, AxisButtonActionConfigSetting.AxisDeviceXmlElement.Collection);
                // The stream position is at the end after Serialize, so it is rewound before the
                // bytes are copied out into an array of exactly its length.
                ms.Seek(0, SeekOrigin.Begin);
                int byteLength = (int)ms.Length;
                if (byteLength > 0)
                {
                    byte[] msAsArray = new byte[byteLength];
                    ms.Read(msAsArray, 0, byteLength);
                    p.WriteProfileObject(collectionRegistryKeyName, msAsArray);
                }
            }
            catch (Exception ex)
            {
                qualelia.Logging.qualeliaLogger.Log(ex, "Exception in WriteAxisButtonConfig to registry");
            }
            finally
            {
                ms?.Dispose();
            }
        }

        /// <summary>
        /// Maps the button enum type to its device: JogDialButton gives JogDial and KeyPadButton
        /// gives Keypad. A non-enum type, or any other enum, is logged and yields NoDevice, which
        /// every caller treats as "load nothing". targetType is handed back for the Enum.IsDefined
        /// check in the XML loader.
        /// </summary>
        private AxisDevices LoadAxisButtonConfig<T>(out Type targetType) where T : struct, IConvertible
        {
            targetType = typeof(T);
            if (!targetType.IsEnum)
            {
                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, string.Format("The type <<{0}>> is invalid to pass to LoadAxisButtonConfig because it is not an enum type", targetType));
                return AxisDevices.NoDevice;
            }

            AxisDevices deviceInfo = AxisDevices.NoDevice;
            if (targetType == typeof(JogDialButton))
            {
                deviceInfo = AxisDevices.JogDial;
            }
            else if (targetType == typeof(KeyPadButton))
            {
                deviceInfo = AxisDevices.Keypad;
            }

            if (deviceInfo == AxisDevices.NoDevice)
            {
                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, string.Format("The type <<{0}>> is invalid to pass to LoadAxisButtonConfig because it cannot be mapped to an Axis Device", targetType));
                return AxisDevices.NoDevice;
            }
            return deviceInfo;
        }

        /// <summary>
        /// Reads the blob saved by the Profiler overload of WriteAxisButtonConfig and appends its
        /// entries to axisButtonSettings for the device. A missing or non-byte-array value is a
        /// silent no-op. A blob that does not deserialize to the expected list type is turned into
        /// an exception, which is logged and swallowed like any other failure here.
        /// </summary>
        private void LoadAxisButtonConfig<T>(Profiler p) where T : struct, IConvertible
        {
            if (p == null)
            {
                return;
            }
            Type targetType;
            AxisDevices deviceInfo = LoadAxisButtonConfig<T>(out targetType);
            if (deviceInfo == AxisDevices.NoDevice)
            {
                return;
            }

            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = null;
            try
            {
                string collectionRegistryKeyName = AxisButtonActionConfigSetting.GetElementName(deviceInfo, AxisButtonActionConfigSetting.AxisDeviceXmlElement.Collection);
                byte[] msAsArray = p.ReadProfileObject(collectionRegistryKeyName, null) as byte[];
                if (msAsArray == null)
                {
                    return;
                }
                ms = new MemoryStream(msAsArray);
                ms.Seek(0, SeekOrigin.Begin);
                List<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton> settings = bf.Deserialize(ms) as List<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton>;
                if (settings == null)
                {
                    throw new Exception(string.Format("Unable to deserialize Button configuration from registry for Axis device {0}", deviceInfo));
                }
                // AddSettings adds to whatever is already held, so the jog dial and keypad loads
                // accumulate in one object.
                axisButtonSettings.AddSettings(settings, deviceInfo);
            }
            catch (Exception ex)
            {
                qualelia.Logging.qualeliaLogger.Log(ex, "Exception in LoadAxisButtonConfig from registry");
            }
            finally
            {
                ms?.Dispose();
            }
        }

        /// <summary>
        /// Same device order as the writer, jog dial first and keypad second, each reading only its
        /// own collection element.
        /// </summary>
        private void LoadAxisButtonConfig(XmlNode xmlIn, qualelia.Client.Data.IDataProvider dataProvider)
        {
            LoadAxisButtonConfig<JogDialButton>(xmlIn, dataProvider);
            LoadAxisButtonConfig<KeyPadButton>(xmlIn, dataProvider);
        }

        /// <summary>
        /// Rebuilds one device's buttons from the layout written by the XML overload of
        /// WriteAxisButtonConfig. The collection must be a direct child of xmlIn, found via the
        /// child-element indexer. Button elements are then gathered with GetElementsByTagName,
        /// which searches all descendants of that collection.
        /// </summary>
        private void LoadAxisButtonConfig<T>(XmlNode xmlIn, qualelia.Client.Data.IDataProvider dataProvider) where T : struct, IConvertible
        {
            Type targetType;
            AxisDevices deviceInfo = LoadAxisButtonConfig<T>(out targetType);
            if (deviceInfo == AxisDevices.NoDevice)
            {
                return;
            }

            XmlElement axisButtonsEl = xmlIn[AxisButtonActionConfigSetting.GetElementName(deviceInfo, AxisButtonActionConfigSetting.AxisDeviceXmlElement.Collection)] as XmlElement;
            if (axisButtonsEl != null)
            {
                XmlNodeList nodeList = axisButtonsEl.GetElementsByTagName(AxisButtonActionConfigSetting.GetElementName(deviceInfo, AxisButtonActionConfigSetting.AxisDeviceXmlElement.Button));
                foreach (XmlNode settingPerButtonNode in nodeList)
                {
                    //ButtonId-ActionId
                    int buttonId = XmlHelper.LoadElementInt(settingPerButtonNode, "ButtonId");
                    // Buttons whose id is not a member of the enum T are skipped with all their
                    // parameters. For example, a saved ButtonId of 99 is dropped when no
                    // JogDialButton member has that value.
                    if (Enum.IsDefined(targetType, buttonId))
                    {
                        int buttonActionId = XmlHelper.LoadElementInt(settingPerButtonNode, "ButtonActionId");

                        // The button is registered with its action before its parameters are read,
                        // so it stays configured even if every parameter below fails to load.
                        AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton settingForThisButton = axisButtonSettings.AddSetting(deviceInfo, buttonId, buttonActionId);

                        XmlElement parElements = settingPerButtonNode["ButtonActionPars"] as XmlElement;
                        if (parElements != null)
                        {
                            XmlNodeList parNodes = parElements.GetElementsByTagName("ButtonActionPar");

                            foreach (XmlNode parNode in parNodes)
                            {
                                // Each parameter has its own try block, so one malformed or
                                // unloadable parameter is logged and the rest of the button's
                                // parameters still load.
                                try
                                {
                                    int parIndex = XmlHelper.LoadElementInt(parNode, "ParIndex");
                                    int parType = XmlHelper.LoadElementInt(parNode, "ParType");

                                    XmlNode parValueNode = parNode["ParValue"];
                                    if (parValueNode == null)
                                    {
                                        qualelia.Logging.qualeliaLogger.DebugFormat("parValueNode not found for ParIndex {0} and ParType {1}", parIndex, parType);
                                        continue;
                                    }
                                    //for backward compatibility

                                    if (parType == (int)PredefinedEnums.ParType.NoWriterType)
                                    {
                                        //load the value acc to the type
                                        string val = XmlHelper.LoadElementString(parValueNode, "Value", string.Empty);
                                        // A missing Type element reads as "NULLTYPE" and means
                                        // string, matching the writer's fallback when there is no
                                        // parameter object. Any other text is resolved with
                                        // Type.GetType, such as "System.Int32".
                                        string type_xmlstr = XmlHelper.LoadElementString(parValueNode, "Type", "NULLTYPE");
                                        Type valType = (type_xmlstr == "NULLTYPE") ? typeof(string) : Type.GetType(type_xmlstr);
                                        System.Reflection.MethodInfo method = NoWriterActionDataFactory.GetCreationMethod(valType);
                                        // When the factory has no creation method for the resolved
                                        // type, the parameter is dropped without logging.
                                        if (method != null)
                                        {
                                            NoWriterActionDataFactory factory = new NoWriterActionDataFactory();
                                            // The creation method is invoked on the factory
                                            // instance with the raw string, and the value it
                                            // builds is then read from factory.Result.
                                            method.Invoke(factory, new object[] { val });
                                            settingForThisButton.AddPar(parIndex, factory.Result, parType, dataProvider);
                                        }
                                    }
                                    else if (parType == (int)PredefinedEnums.ParType.DynamicWriterType)
                                    {
                                        // Dynamic parameters read their content from the ParValue
                                        // node themselves. ParType values other than the two
                                        // handled here are ignored.
                                        ActionDynValueText dynValueText = new ActionDynValueText(dataProvider);
                                        dynValueText.LoadFromXml(parValueNode);
                                        settingForThisButton.AddPar(parIndex, dynValueText, parType, dataProvider);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    qualelia.Logging.qualeliaLogger.Log(ex);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The object initializer runs after the constructor's registry read, so every listed field
        /// ends up taken from this instance. The registry-loaded button settings are replaced by a
        /// new AxisButtonActionConfigSetting built from this one, so the clone does not hold the
        /// same instance as the original.
        /// </summary>
        public CamViewSettings Clone(qualelia.Client.Data.IDataProvider dataProvider)
        {
            return new CamViewSettings()
            {
                selectAll = this.selectAll,
                pauseOnTimeJump = this.pauseOnTimeJump,
                skipSpeed = this.skipSpeed,
                switchToLiveOnEos = this.switchToLiveOnEos,
                keyFrameOnly = this.keyFrameOnly,
                showCamModes = this.showCamModes,
                showCamNames = this.showCamNames,
                showCamTimes = this.showCamTimes,
                showCamSpeeds = this.showCamSpeeds,
                showCamKeys = this.showCamKeys,
                showCamRecording = this.showCamRecording,
                anchorMarkers = this.anchorMarkers,
                hideLightingBars = this.hideLightingBars,
                ruleDelay = this.ruleDelay,
                lineDocked = this.lineDocked,
                lineRefreshMs = this.lineRefreshMs,
                multiLineCollapsed = this.multiLineCollapsed,
                showToolbar = this.showToolbar,
                LiveStreamMode = this.LiveStreamMode,
                msPanSmall = this.msPanSmall,
                msPanLarge = this.msPanLarge,
                ptzConfigMode = this.ptzConfigMode,
                confirmRemoveCams = this.confirmRemoveCams,
                autoLiveMode = this.autoLiveMode,
                maxIdleTimeSec = this.maxIdleTimeSec,
                axisButtonSettings = new AxisButtonActionConfigSetting(this.axisButtonSettings, dataProvider)
            };
        }

        /// <summary>
        /// Replaces the whole button configuration with the given map, and sets the
        /// numeric-predefinition flag even when the map is null. Buttons mapped to a null action
        /// are left out.
        /// </summary>
        public void SetAxisButtonsConfig(Dictionary<IAxisButtonData, AxisButtonActionData> buttonconfig, bool bUseNumericPredefinedConfigs, qualelia.Client.Data.IDataProvider dataProvider)
        {
            axisButtonSettings.Clear();
            axisButtonSettings.UseNumericPredefinitions = bUseNumericPredefinedConfigs;
            if (buttonconfig != null)
            {
                foreach (KeyValuePair<IAxisButtonData, AxisButtonActionData> kvPair in buttonconfig)
                {
                    if (kvPair.Value == null)
                    {
                        continue;
                    }
                    AxisButtonActionData buttonAction;
                    // Numeric keypad actions are stored as the action they cache. With no cached
                    // action, NoneActionData is stored instead, so the button is still recorded
                    // with an action key.
                    if (!AxisButtonActionDataFactory.IsNumericKeypadAction(kvPair.Value))
                    {
                        buttonAction = kvPair.Value;
                    }
                    else
                    {
                        buttonAction = kvPair.Value.CachedAction ?? AxisButtonActionData.NoneActionData;
                    }

                    AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton settingForThisButton = null;
                    // The button's device and value become the setting's key, and only the
                    // action's KeyId is stored alongside them. The parameters are attached to the
                    // returned per-button setting below.
                    settingForThisButton = axisButtonSettings.AddSetting(kvPair.Key.Device, kvPair.Key.ButtonValue, buttonAction.ActionKey.KeyId);

                    IAxisButtonActionParameter[] actionPars = buttonAction.GetPars(kvPair.Key);
                    if (actionPars != null)
                    {
                        // The array position is used as the parameter index and null slots are
                        // skipped, so gaps are kept. For example, [a, null, c] adds a at index 0
                        // and c at index 2, and those are the ParIndex values later written out.
                        for (int i = 0; i < actionPars.Length; i++)
                        {
                            if (actionPars[i] == null)
                            {
                                continue;
                            }
                            settingForThisButton.AddPar(i, actionPars[i], (int)actionPars[i].ParType, dataProvider);
                        }
                    }
                }
            }
        }
    }
}
