/*
 * Holds the button action configuration for the jog dial and the keypad, each as a list of
 * per-button entries that carry an action id and a set of parameters sorted by index. Callers add
 * entries through AddSetting, which reuses an existing entry for the same button index, and then
 * attach parameters to the returned entry with AddPar. Each parameter wraps a live
 * IAxisButtonActionParameter that is not serialized itself: OnSerializing flattens it into strings
 * or bytes, and OnDeserialized rebuilds it from the stored type name and ParType. The copy
 * constructors rebuild the whole tree with a new data provider, and Dump and ToString render it as
 * text for logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Logging;
using qualelia.View.velveNor.Axis.ControlBoard;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// Class exposing the complete config setting for all buttons
    /// </summary>
    [Serializable]
    public class AxisButtonActionConfigSetting : IEnumerable<AxisButtonActionConfigSetting.AxisButtonActionConfigSettingParPerButton>
    {
        /// <summary>
        /// Selects which of the two XML element names GetElementName returns for a device: the name
        /// of the list element or the name of a single button element.
        /// </summary>
        public enum AxisDeviceXmlElement
        {
            Collection,
            Button
        };


        /// <summary>
        /// Holds one button's configuration: the button index, the mapped action id, the device,
        /// and its parameters kept twice, once in the order they were added and once sorted by
        /// ParIndex.
        /// </summary>
        [Serializable]
        public class AxisButtonActionConfigSettingParPerButton
        {

            #region privatemembers

            /// <summary>
            /// Holds the parameters in the order AddPar added them. The first constructor starts it
            /// empty, so it is not null for objects built that way.
            /// </summary>
            private List<AxisButtonActionConfigSettingPar> unorderedPars;

            /// <summary>
            /// Holds a sorted copy of unorderedPars that every AddPar rebuilds. It stays null until
            /// the first AddPar, so ParValues and GetPars return null for a button with no
            /// parameters.
            /// </summary>
            private AxisButtonActionConfigSettingPar[] orderedPars;

            #endregion

            #region publicmembers

            public int ButtonIndex { get; private set; }

            public int ActionKeyId { get; private set; }

            public AxisDevices DeviceInfo { get; private set; }

            #endregion

            #region properties

            public AxisButtonActionConfigSettingPar[] ParValues
            {
                get { return orderedPars; }
            }

            /// <summary>
            /// Returns the live list, not a copy. Items added here directly do not appear in
            /// ParValues or GetPars until the next AddPar sorts the list again.
            /// </summary>
            public List<AxisButtonActionConfigSettingPar> ParList
            {
                get { return unorderedPars; }
            }

            #endregion

            #region ctor

            /// <summary>
            /// Sets the identity fields and an empty parameter list, and leaves orderedPars null
            /// until parameters are added.
            /// </summary>
            public AxisButtonActionConfigSettingParPerButton(int buttonIndex, int actionKeyId, AxisDevices deviceInfo)
            {
                ButtonIndex = buttonIndex;
                ActionKeyId = actionKeyId;
                DeviceInfo = deviceInfo;
                unorderedPars =
                    new List<AxisButtonActionConfigSettingPar>();
            }

            /// <summary>
            /// Copy constructor. The parameters are copied and sorted again, so ParValues and
            /// GetPars stay null only when the source had none. A null source leaves all members at
            /// their defaults.
            /// </summary>
            public AxisButtonActionConfigSettingParPerButton(AxisButtonActionConfigSettingParPerButton source, IDataProvider dataProvider)
            {
                if (source == null)
                {
                    return;
                }
                ButtonIndex = source.ButtonIndex;
                ActionKeyId = source.ActionKeyId;
                DeviceInfo = source.DeviceInfo;
                // Each parameter is copied through its own copy constructor so that it takes the
                // new data provider. A missing source list becomes an empty one.
                unorderedPars = source.unorderedPars != null
                    ? source.unorderedPars.Select(par => new AxisButtonActionConfigSettingPar(par, dataProvider)).ToList()
                    : new List<AxisButtonActionConfigSettingPar>();
                // Sorting the copied list, rather than copying orderedPars, makes the sorted array
                // point at the new parameter objects.
                orderedPars = source.orderedPars != null
                    ? unorderedPars.OrderBy(par => par.ParIndex).ToArray()
                    : null;
            }

            #endregion

            #region publicmethods

            /// <summary>
            /// Appends a parameter and sorts all of them again by ParIndex. OrderBy is stable, so
            /// duplicates keep their insertion order: adding indexes 2, 0, 1 gives ParValues 0, 1,
            /// 2, and adding a second 1 places it after the first.
            /// </summary>
            public void AddPar(int parindex, IAxisButtonActionParameter value, int parType, IDataProvider dataProvider)
            {
                unorderedPars.Add(new AxisButtonActionConfigSettingPar(parindex, value, parType, dataProvider));
                //Ensure ordering
                orderedPars =
                    unorderedPars.OrderBy(par => par.ParIndex).ToArray();
            }

            /// <summary>
            /// Returns a new array typed as the interface that holds the same parameter objects in
            /// ParIndex order. Changing the returned array does not touch orderedPars.
            /// </summary>
            public IAxisButtonActionParameterValue[] GetPars()
            {
                if (orderedPars == null)
                {
                    return null;
                }
                var length = orderedPars.Length;
                IAxisButtonActionParameterValue[] ret = new IAxisButtonActionParameterValue[length];
                for (int i = 0; i < length; i++)
                {
                    ret[i] = orderedPars[i];
                }
                return ret;
            }
            #endregion

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                Dump(sb);
                return sb.ToString();
            }

            /// <summary>
            /// Writes one line with the button index, device and action, then, when parameters
            /// exist, one line for each parameter in sorted order.
            /// </summary>
            public void Dump(StringBuilder sb)
            {
                if (sb == null)
                {
                    sb = new StringBuilder();
                }
                sb.Append("ButtonIndex = ");
                sb.Append(ButtonIndex);
                sb.Append(", Device = ");
                sb.Append(DeviceInfo);
                sb.Append(", Action = ");
                // The id is cast to the enum only for display, and an id with no matching member
                // prints as its number.
                sb.Append((AxisButtonMappableActions) ActionKeyId);
                if (orderedPars != null)
                {
                    sb.AppendLine("\r\nParameters;");
                    for (int i = 0; i < orderedPars.Length; i++)
                    {
                        var par = orderedPars[i];
                        if (par != null)
                        {
                            par.Dump(sb);
                            sb.AppendLine();
                        }
                        else
                        {
                            sb.AppendLine("NULL REFERENCED PARAMETER");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Represents one action parameter: its index, its type code, a text snapshot of its value,
        /// and the live parameter object, which serialization stores as text or bytes and rebuilds
        /// on load.
        /// </summary>
        [Serializable]
        public class AxisButtonActionConfigSettingPar : IAxisButtonActionParameterValue
        {
            #region publicmembers

            /// <summary>
            /// This field is not serialized. OnSerializing saves what is needed to rebuild it, and
            /// OnDeserialized recreates it.
            /// </summary>
            [NonSerialized]
            public IAxisButtonActionParameter ParameterObject;

            #endregion

            #region privatemembers

            /// <summary>
            /// This field is not serialized, so it is null after deserialization until it is set
            /// again. The constructors set it.
            /// </summary>
            [NonSerialized]
            private IDataProvider provider;

            /// <summary>
            /// OnSerializing fills these four fields and OnDeserialized reads them; they carry the
            /// parameter object across binary serialization.
            /// </summary>
            private string ParameterObject_ConfigSettingString;
            private byte[] ParameterObject_ConfigSetting;
            private string ParameterObject_ConfigSetting_XML;
            private string ParameterObject_ConfigSettingType;

            #endregion

            #region onSerialize

            /// <summary>
            /// Runs before the formatter writes the fields. It stores the text setting and type
            /// name of the parameter object, then either the object's XML output or a binary image
            /// of its ConfigSetting.
            /// </summary>
            [OnSerializing]
            private void OnSerializing(StreamingContext context)
            {
                if (ParameterObject == null)
                {
                    // With no parameter object the type name is empty, which makes OnDeserialized
                    // return at once and leave ParameterObject null.
                    ParameterObject_ConfigSettingString
                        = ParameterObject_ConfigSetting_XML = ParameterObject_ConfigSettingType
                            = string.Empty;
                    return;
                }
                ParameterObject_ConfigSettingString = ParameterObject.ConfigSettingString;
                // The declared config type is used first, and the runtime type of the parameter
                // object is the fallback.
                var type = ParameterObject.ConfigSettingType ?? ParameterObject.GetType();

                ParameterObject_ConfigSettingType = type.ToString();

                if (ParameterObject.HasXmlWriter)
                {
                    System.IO.MemoryStream memoryStream = null;
                    XmlTextWriter xmlTextWriter = null;
                    System.IO.StreamReader memoryStreamReader = null;
                    try
                    {
                        memoryStream = new System.IO.MemoryStream();
                        xmlTextWriter = new XmlTextWriter(memoryStream, null);
                        // The parameter's own XML is wrapped in a SerializeExport root so the text
                        // forms a single document that OnDeserialized can load and pass on as
                        // DocumentElement.
                        xmlTextWriter.WriteStartElement("SerializeExport");
                        ParameterObject.SaveToXml(xmlTextWriter);
                        xmlTextWriter.WriteEndElement();
                        // Flush pushes the buffered XML into the stream before the stream is
                        // rewound and read back as text.
                        xmlTextWriter.Flush();

                        memoryStream.Position = 0;
                        memoryStreamReader = new System.IO.StreamReader(memoryStream);
                        ParameterObject_ConfigSetting_XML = memoryStreamReader.ReadToEnd();
                    }
                    finally
                    {
                        if (memoryStreamReader != null)
                            memoryStreamReader.Dispose();
                        if (xmlTextWriter != null)
                            xmlTextWriter.Close();
                        if (memoryStream != null)
                            memoryStream.Dispose();
                        memoryStreamReader = null;
                        xmlTextWriter = null;
                        memoryStream = null;
                    }
                }
                else if (type.IsSerializable) //Binary format exported
                {
                    System.IO.MemoryStream memoryStream = null;
                    try
                    {
                        memoryStream = new System.IO.MemoryStream();
                        var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        // This serializes ConfigSetting, not the parameter object itself.
                        binaryFormatter.Serialize(memoryStream, ParameterObject.ConfigSetting);

                        memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                        int memSize = (int)memoryStream.Length;
                        // The stream is copied out only when the formatter wrote something;
                        // otherwise ParameterObject_ConfigSetting stays null.
                        if (memSize > 0)
                        {
                            ParameterObject_ConfigSetting = new byte[memSize];
                            memoryStream.Read(ParameterObject_ConfigSetting, 0, memSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here is logged and not rethrown, so the enclosing
                        // serialization goes on without the binary data.
                        qualeliaLogger.Log(ex, "Exception in serializing the XmlSupportingObject in AxisButtonActionConfigSettingPar:\r\n"+ToString());
                    }
                    finally
                    {
                        if (memoryStream != null)
                            memoryStream.Dispose();
                        memoryStream = null;
                    }
                }
            }

            #endregion

            #region onDeserialize

            /// <summary>
            /// Runs after all fields are restored, so ParType and the stored strings are available.
            /// ParType chooses how ParameterObject is rebuilt, and any other type code leaves it
            /// null.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                if (string.IsNullOrEmpty(ParameterObject_ConfigSettingType))
                {
                    return;
                }
                // Resolves the stored type name back to a Type, which the factory uses to pick the
                // creation method.
                var parType = Type.GetType(ParameterObject_ConfigSettingType);
                switch ((AxisButtonActionParameterTypes)ParType)
                {
                    case AxisButtonActionParameterTypes.NoWriterActionData:
                        if (!string.IsNullOrEmpty(ParameterObject_ConfigSettingString))
                        {
                            // NoWriterActionData objects are rebuilt from their text setting
                            // alone: the factory method for the type is invoked with that text,
                            // and the factory's Result becomes the parameter object.
                            var method = NoWriterActionDataFactory.GetCreationMethod(parType);
                            // When the type has no creation method, ParameterObject stays null and
                            // nothing is logged.
                            if (method != null)
                            {
                                var factory = new NoWriterActionDataFactory();
                                method.Invoke(factory, new object[] { ParameterObject_ConfigSettingString });
                                ParameterObject = factory.Result;
                            }
                        }
                        else
                        {
                            qualeliaLogger.LogFormat(Level.Exception, "AxisButtonActionParameterTypes.NoWriterActionData must have ConfigSettingString; ParIndex {0} and Value <<{1}>>", ParIndex, Value);
                        }
                        break;
                    case AxisButtonActionParameterTypes.DynValueText:
                        if (!string.IsNullOrEmpty(ParameterObject_ConfigSetting_XML))
                        {
                            // DynValueText objects are rebuilt from the saved XML, and the new
                            // object reads its settings from the SerializeExport root written by
                            // OnSerializing.
                            XmlDocument configDoc = new XmlDocument();
                            configDoc.LoadXml(ParameterObject_ConfigSetting_XML);
                            ParameterObject = new ActionDynValueText(provider);
                            ParameterObject.LoadFromXml(configDoc.DocumentElement);

                        }
                        else
                        {
                            qualeliaLogger.LogFormat(Level.Exception, "AxisButtonActionParameterTypes.DynValueText must have XML configstring for ParIndex {0} and Value <<{1}>>", ParIndex, Value);
                        }
                        break;
                }
            }

            #endregion

            #region ctor
            /// <summary>
            /// Value takes a snapshot of the parameter's ConfigSettingString at construction, and a
            /// null value gives an empty string. Later changes to the parameter object are not
            /// reflected in Value.
            /// </summary>
            public AxisButtonActionConfigSettingPar(int parindex, IAxisButtonActionParameter value, int parType, IDataProvider dataProvider)
            {
                ParIndex = parindex;
                Value = value != null ? value.ConfigSettingString : string.Empty;
                ParType = parType;
                ParameterObject = value;
                provider = dataProvider;
            }

            /// <summary>
            /// Copies the fields but shares the same parameter object with the source; only the
            /// data provider is replaced. A null source leaves all fields at their defaults.
            /// </summary>
            public AxisButtonActionConfigSettingPar(AxisButtonActionConfigSettingPar source, IDataProvider dataProvider)
            {
                if (source == null)
                {
                    return;
                }
                ParIndex = source.ParIndex;
                Value = source.Value;
                ParType = source.ParType;
                ParameterObject = source.ParameterObject;
                provider = dataProvider;
            }
            #endregion
            public int ParIndex { get; private set; }

            public string Value { get; private set; }

            public int ParType { get; private set; }

            #region IAxisButtonActionParameterValue

            /// <summary>
            /// Returns the snapshot taken by the constructor, not the current text of
            /// ParameterObject.
            /// </summary>
            public string ConfigSettingString
            {
                get
                {
                    return Value;
                }
            }

            public object ConfigSetting
            {
                get
                {
                    return ParameterObject;
                }
            }

            /// <summary>
            /// Returns typeof(object) when there is no parameter object, so callers get a Type
            /// rather than a null reference in that case.
            /// </summary>
            public Type ConfigSettingType
            {
                get
                {
                    if (ParameterObject == null)
                    {
                        return typeof(object);
                    }
                    return ParameterObject.ConfigSettingType;
                }
            }

            /// <summary>
            /// Exposes the stored int type code as the enum for the interface, while the class
            /// itself keeps the int.
            /// </summary>
            AxisButtonActionParameterTypes IAxisButtonActionParameterValue.ParType
            {
                get { return (AxisButtonActionParameterTypes)ParType; }
            }

            #endregion
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                Dump(sb);
                return sb.ToString();
            }

            /// <summary>
            /// Writes the index and the value snapshot, then either details of the live parameter
            /// object (type code, current text, whether it has XML logic) or a marker that there is
            /// none.
            /// </summary>
            public void Dump(StringBuilder sb)
            {
                if (sb == null)
                {
                    sb = new StringBuilder();
                }
                sb.Append("ParIndex = ");
                sb.Append(ParIndex);
                sb.Append(", Value = <<");
                sb.Append(Value);
                sb.Append(">>");
                if (ParameterObject != null)
                {
                    sb.AppendLine();
                    sb.Append("Parameter Object Value -> ");
                    sb.Append("Type : ");
                    sb.Append(((AxisButtonActionParameterTypes) ParType).ToString());
                    sb.Append(", Value : <<");
                    sb.Append(ParameterObject.ConfigSettingString);
                    sb.Append(">>, Contains XML logic : ");
                    sb.Append(ParameterObject.HasXmlWriter);
                }
                else
                {
                    sb.Append(" | NO PARAMETER OBJECT");
                }
            }
        }

        #region members

        /// <summary>
        /// The constructors create both lists. AddSettings can replace either one with a caller's
        /// list, which is then shared with that caller.
        /// </summary>
        private List<AxisButtonActionConfigSettingParPerButton> jogdialSettings;
        private List<AxisButtonActionConfigSettingParPerButton> keypadSettings;

        #endregion

        #region constructors

        public AxisButtonActionConfigSetting()
        {
            jogdialSettings = new List<AxisButtonActionConfigSettingParPerButton>();
            keypadSettings = new List<AxisButtonActionConfigSettingParPerButton>();
        }

        /// <summary>
        /// Builds a deep copy in which every per-button entry, and through it every parameter, is
        /// recreated with the given data provider. A null source gives two empty lists, and
        /// UseNumericPredefinitions stays false in the copy.
        /// </summary>
        public AxisButtonActionConfigSetting(AxisButtonActionConfigSetting source, IDataProvider dataProvider)
        {
            if (source == null)
            {
                jogdialSettings = new List<AxisButtonActionConfigSettingParPerButton>();
                keypadSettings = new List<AxisButtonActionConfigSettingParPerButton>();
                return;
            }
            jogdialSettings = source.jogdialSettings != null
                    ? source.jogdialSettings.Select(setting => new AxisButtonActionConfigSettingParPerButton(setting, dataProvider)).ToList()
                    : new List<AxisButtonActionConfigSettingParPerButton>();
            keypadSettings = source.keypadSettings != null
                    ? source.keypadSettings.Select(setting => new AxisButtonActionConfigSettingParPerButton(setting, dataProvider)).ToList()
                    : new List<AxisButtonActionConfigSettingParPerButton>();
        }
        #endregion

        #region properties

        /// <summary>
        /// True when at least one jog dial entry exists, even an entry without parameters.
        /// </summary>
        public bool ContainsJogDialConfig
        {
            get
            {
                return jogdialSettings.Any();
            }
        }

        public bool ContainsKeypadConfig
        {
            get
            {
                return keypadSettings.Any();
            }
        }

        public List<AxisButtonActionConfigSettingParPerButton> JogDialSettings
        {
            get
            {
                return jogdialSettings;
            }
        }

        public List<AxisButtonActionConfigSettingParPerButton> KeyPadSettings
        {
            get
            {
                return keypadSettings;
            }
        }

        /// <summary>
        /// True when either device has at least one button entry.
        /// </summary>
        public bool HasConfig
        {
            get { return ContainsJogDialConfig || ContainsKeypadConfig; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use numeric predefinitions 
        /// </summary>
        public bool UseNumericPredefinitions { get; set; }

        #endregion

        /// <summary>
        /// Empties the lists in place, so a list passed to AddSettings is also cleared for its
        /// owner.
        /// </summary>
        public void Clear()
        {
            jogdialSettings.Clear();
            keypadSettings.Clear();
        }

        /// <summary>
        /// Replaces the device's list with the given one by reference, without copying or merging.
        /// Any device other than JogDial or Keypad is ignored.
        /// </summary>
        public void AddSettings(List<AxisButtonActionConfigSettingParPerButton> collection, AxisDevices deviceInfo)
        {
            if (deviceInfo == AxisDevices.JogDial)
            {
                jogdialSettings = collection;
            }
            else if (deviceInfo == AxisDevices.Keypad)
            {
                keypadSettings = collection;
            }
        }

        /// <summary>
        /// Returns the entry for the button on the given device and creates it if needed. For any
        /// other device it returns null and adds nothing.
        /// </summary>
        public AxisButtonActionConfigSettingParPerButton AddSetting(AxisDevices deviceInfo, int buttonindex, int actionid)
        {
            switch (deviceInfo)
            {
                case AxisDevices.JogDial:
                    return AddSetting(jogdialSettings, buttonindex, actionid, deviceInfo);
                case AxisDevices.Keypad:
                    return AddSetting(keypadSettings, buttonindex, actionid, deviceInfo);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks up entries by button index only. An existing entry is returned unchanged and
        /// actionKeyId is ignored: AddSetting(JogDial, 3, 5) after AddSetting(JogDial, 3, 7)
        /// returns the entry with action 7.
        /// </summary>
        private AxisButtonActionConfigSettingParPerButton AddSetting(List<AxisButtonActionConfigSettingParPerButton> collection, int buttonindex, int actionKeyId, AxisDevices deviceInfo)
        {
            var perButton = collection.FirstOrDefault(par => par.ButtonIndex == buttonindex);
            if (perButton == null)
            {
                perButton = new AxisButtonActionConfigSettingParPerButton(buttonindex, actionKeyId, deviceInfo);
                collection.Add(perButton);
            }
            return perButton;
        }

        /// <summary>
        /// Maps a device and an element kind to the XML element name. Any other device or kind
        /// gives an empty string.
        /// </summary>
        public static string GetElementName(AxisDevices deviceInfo, AxisDeviceXmlElement elementKind)
        {
            switch (deviceInfo)
            {
                case AxisDevices.JogDial:
                    switch (elementKind)
                    {
                        case AxisDeviceXmlElement.Collection:
                            return "JogDialButtons";
                        case AxisDeviceXmlElement.Button:
                            return "JogDialButton";
                    }
                    break;
                case AxisDevices.Keypad:
                    switch (elementKind)
                    {
                        case AxisDeviceXmlElement.Collection:
                            return "KeypadButtons";
                        case AxisDeviceXmlElement.Button:
                            return "KeypadButton";
                    }
                    break;
            }
            return string.Empty;
        }

        #region interface impl

        /// <summary>
        /// Enumerates a snapshot taken at call time, jog dial entries first and keypad entries
        /// second. Changes to the lists during enumeration do not affect it.
        /// </summary>
        public IEnumerator<AxisButtonActionConfigSettingParPerButton> GetEnumerator()
        {
            var allList = new List<AxisButtonActionConfigSettingParPerButton>();
            allList.AddRange(jogdialSettings);
            allList.AddRange(keypadSettings);
            return allList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region debug

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Dump(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the flags, then the keypad section, a blank line, and the jog dial section. This
        /// order is the reverse of the enumerator's.
        /// </summary>
        public void Dump(StringBuilder sb)
        {
            if (sb == null)
            {
                sb = new StringBuilder();
            }
            sb.Append("HasConfig : ");
            sb.AppendLine(HasConfig.ToString());
            sb.Append("UseNumericPredefinitions : ");
            sb.AppendLine(UseNumericPredefinitions.ToString());
            DumpCollection(sb, "KEYPAD CONFIGURATION", ContainsKeypadConfig, keypadSettings);
            sb.AppendLine();
            DumpCollection(sb, "JOGDIAL CONFIGURATION", ContainsJogDialConfig, jogdialSettings);
        }

        /// <summary>
        /// Prints a header and the given flag, then each entry numbered from 1, with a marker for
        /// null entries.
        /// </summary>
        private void DumpCollection(StringBuilder sb, string title, bool containsElements, List<AxisButtonActionConfigSettingParPerButton> collection)
        {
            if (sb == null)
            {
                sb = new StringBuilder();
            }
            sb.AppendLine(title);
            sb.AppendLine("=================================");
            sb.Append("Contains Elements : ");
            sb.Append(containsElements);
            if (collection != null)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    var button = collection[i];
                    sb.AppendLine();
                    sb.Append("BUTTONSETTING ");
                    sb.Append(i + 1);
                    sb.Append(" : ");
                    if (button != null)
                    {
                        button.Dump(sb);
                    }
                    else
                    {
                        sb.Append("NULL REFERENCED BUTTONCONFIG");
                    }
                }
            }
        }
        #endregion
    }
}
