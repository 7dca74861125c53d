using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// Builds NoWriterActionData instances for a type known only at runtime, by calling the generic
    /// Create method through reflection.
    /// </summary>
    internal class NoWriterActionDataFactory
    {
        private static MethodInfo mi;

        /// <summary>
        /// Cache of closed generic methods, one per type. The static dictionary has no locking.
        /// </summary>
        private static Dictionary<Type, MethodInfo> genericTypes = new Dictionary<Type, MethodInfo>();

        /// <summary>
        /// Gives back the generic Create method for the required type
        /// </summary>
        /// <param name="type">The type to the generic object</param>
        /// <returns>Gives back the generic method from the cache or from the reflection</returns>
        public static MethodInfo GetCreationMethod(Type type)
        {
            // A null type is treated as string, so the stored value is passed through unchanged.
            if (type == null)
            {
                type = typeof(string);
            }

            MethodInfo metInfo = null;

            if (genericTypes.TryGetValue(type, out metInfo))
            {
                return metInfo;
            }

            if (mi == null)
            {
                // GetMethod finds only the public instance method named "Create"; renaming it
                // makes this return null.
                mi = typeof(NoWriterActionDataFactory).GetMethod("Create");
            }

            if (mi == null)
            {
                return null;
            }

            // The MethodInfo is shared, but Create must still be invoked on a factory instance,
            // and the result is read from that instance's Result.
            metInfo = mi.MakeGenericMethod(type);
            genericTypes.Add(type, metInfo);

            return metInfo;
        }

        public IAxisButtonActionParameter Result { get; private set; }

        public void Create<T>(string value)
        {
            T configSetting;

            try
            {
                // Guid is the only type that is parsed. Any other T is a direct cast from string,
                // which throws unless T is string or object.
                if (typeof(T) == typeof(Guid))
                {
                    configSetting = (T)(object)Guid.Parse(value);
                }
                else
                {
                    configSetting = (T)(object)value;
                }
            }
            catch (Exception)
            {
                // A failed parse or cast stores default(T), yet the original string is still kept
                // as ConfigSettingString.
                configSetting = default(T);
            }

            Result = new NoWriterActionData<T>(configSetting, value);
        }
    }

    /// <summary>
    /// No option to write or read to an xml or registry.
    /// </summary>
    /// <typeparam name="T">The type with which this action should be executed</typeparam>
    internal class NoWriterActionData<T> : IAxisButtonActionParameter, IDisposable, IAxisButtonActionParameterValue
    {
        public bool HasXmlWriter { get { return false; } }

        public bool HasRegistryWriter { get { return false; } }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // No Option to Write
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // No Option to Read
        }

        public string ConfigSettingString { get; private set; }

        public object ConfigSetting { get; private set; }

        public Type ConfigSettingType { get; private set; }

        public AxisButtonActionParameterTypes ParType { get { return AxisButtonActionParameterTypes.NoWriterActionData; } }

        public void Activate()
        {
            // No Activation necessary
        }

        /// <summary>
        /// Creates a new Action with given Value
        /// </summary>
        /// <param name="configSetting">The value should be the saved value</param>
        public NoWriterActionData(T configSetting)
        {
            // ToString throws NullReferenceException for a null reference T, which leaves an empty
            // string.
            try
            {
                ConfigSettingString = configSetting.ToString();
            }
            catch (Exception)
            {
                ConfigSettingString = string.Empty;
            }

            ConfigSetting = (object)configSetting;
            ConfigSettingType = typeof(T);
        }

        /// <summary>
        /// Creates a new Action with given Value and ConfigString
        /// </summary>
        /// <param name="configSetting">The value should be the saved value</param>
        /// <param name="configSettingValue">The value should be a representative string</param>
        public NoWriterActionData(T configSetting, string configSettingValue)
        {
            // The caller's string is kept as given, even when it does not match configSetting, for
            // example after a failed parse.
            ConfigSettingString = configSettingValue;

            ConfigSetting = (object)configSetting;
            ConfigSettingType = typeof(T);
        }

        public void Dispose()
        {
        }
    }
}
