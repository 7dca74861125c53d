/*
 * Describes a named enumeration type: its underlying value type, a description and a map from
 * integers to value names. The constructor throws FormatException if the type name fails the
 * generator's upper-camel check or any value name fails its lower-camel check, and copies the
 * given values into its own dictionary. Lookups by integer then test membership or return the
 * name.
 */
using System;
using System.Collections.Generic;

namespace RenviMex
{
    class QualeliaSnmpEnumDataTypeEntry
    {
        public string Name { get; }
        /// <summary>
        /// For example, Name "Mode" yields "QualeliaEnumMode".
        /// </summary>
        public string Fullname => "QualeliaEnum" + Name;
        public Dictionary<int, string> Values { get; } = new Dictionary<int, string>();
        public QualeliaSnmpValueType ValueType { get; }
        public string Description { get; }

        public QualeliaSnmpEnumDataTypeEntry(string name, QualeliaSnmpValueType valueType, string description, Dictionary<int, string> values)
        {
            if (!QualeliaSnmpMibGenerator.IsAlphadigitalUpperCamelName(name))
            {
                throw new FormatException($"Wrong enum type name '{name}'. " + 
                    "It should consist only of english letters, digits, underscores and start with an uppercase letter.");
            }

            Name = name;
            ValueType = valueType;
            Description = description;

            foreach (var v in values)
            {
                if (!QualeliaSnmpMibGenerator.IsAlphadigitalLowerCamelName(v.Value))
                {
                    throw new FormatException($"Wrong value name '{v.Value}'. " +
                        "It should consist only of english letters, digits, underscores and start with a lowercase letter.");
                }

                Values.Add(v.Key, v.Value);
            }
        }

        public bool CheckValue(int value)
        {
            return Values.ContainsKey(value);
        }

        public string GetValueName(int value)
        {
            // Returns null for an integer not in the map.
            Values.TryGetValue(value, out string name);
            return name;
        }
    }
}
