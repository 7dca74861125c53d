/*
 * Gives each product id a display name: the text of a DisplayNameAttribute on its enum field if
 * there is one, otherwise the member name with its first letter lowercased. GetAttribute finds the
 * field for a value by name and reads its attributes.
 */
using System;
using System.Linq;

namespace RenviMex
{
    internal class DisplayNameAttribute : Attribute
    {
        public string Name { get; }

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    internal static class QualeliaSnmpProductIdExtensions
    {
        internal static string DisplayName(this QualeliaSnmpProductId productId)
        {
            var name = productId.GetAttribute<DisplayNameAttribute>()?.Name;

            if (name != null)
                return name;

            var temp = productId.ToString();
            // For example, a member named "Alpha" with no attribute becomes "alpha".
            return new string(char.ToLowerInvariant(temp[0]), 1) + temp.Substring(1);
        }

        internal static TAttribute GetAttribute<TAttribute>(this Enum value) where TAttribute : Attribute
        {
            var enumType = value.GetType();
            var name = Enum.GetName(enumType, value);
            // SingleOrDefault throws if the field carries more than one such attribute; a value
            // with no named member makes GetName return null, so GetField throws.
            return enumType.GetField(name).GetCustomAttributes(false).OfType<TAttribute>().SingleOrDefault();
        }
    }
}
