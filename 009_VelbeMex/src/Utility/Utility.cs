/*
 * Converts between enum members and text by reflection. GetEnumDictionary maps each member's
 * integer value to its Description attribute text, or to its name when it has none, through
 * GetDescription. TryGetEnumByDescription scans the enum's static fields for a matching
 * description, and TryGetEnumByName parses a member name; both throw ArgumentException when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VelbeMex.Utility
{
    public static class Utility
    {
        /// <summary>
        /// Members that share a value make ToDictionary throw on the duplicate key, and values
        /// beyond int range make Convert.ToInt32 overflow.
        /// </summary>
        public static Dictionary<int, string> GetEnumDictionary<TEnum>() where TEnum : Enum
        {
            return Enum.GetValues(typeof(TEnum))
                .Cast<TEnum>()
                .ToDictionary(enumItem => Convert.ToInt32(enumItem), enumItem => enumItem.GetDescription());
        }

        private static string GetDescription<TEnum>(this TEnum enumValue) where TEnum : Enum
        {
            var members = typeof(TEnum).GetMember(enumValue.ToString());
            if (members.Length > 0)
            {
                var attribute = members[0]
                    .GetCustomAttributes(typeof(DescriptionAttribute), false)
                    .OfType<DescriptionAttribute>()
                    .FirstOrDefault();
                if (attribute != null)
                {
                    return attribute.Description;
                }
            }
            return enumValue.ToString();
        }

        public static TEnum TryGetEnumByDescription<TEnum>(string description) where TEnum : Enum
        {
            var type = typeof(TEnum);
            foreach (var field in type.GetFields())
            {
                // Skips the instance field that holds the underlying value; the members themselves
                // are static fields.
                if (!field.IsStatic)
                {
                    continue;
                }
                var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                // Exact, case-sensitive match; the first matching field wins.
                if (attributes.Length > 0 && attributes[0].Description == description)
                {
                    return (TEnum)field.GetValue(null);
                }
            }
            throw new ArgumentException("No enum value with description '" + description + "' found in " + type.Name);
        }

        public static TEnum TryGetEnumByName<TEnum>(string enumName) where TEnum : Enum
        {
            var type = typeof(TEnum);
            try
            {
                // Case-sensitive, and numeric text such as "7" parses to value 7 even when no
                // member has it.
                return (TEnum)Enum.Parse(typeof(TEnum), enumName);
            }
            catch
            {
                // Null, empty and unknown names all end here, and the inner exception is dropped.
                throw new ArgumentException("No enum value with name '" + enumName + "' found in " + type.Name);
            }
        }
    }
}
