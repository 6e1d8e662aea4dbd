using System;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Conversions of plain values that the controllers call as extensions.
    /// </summary>
    public static class ValueExtension
    {
        /// <summary>
        /// The date and time as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static string ToDefaultString(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The number of an enum member.
        /// </summary>
        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The value as an int (Convert.ToInt32).
        /// </summary>
        public static int ToInt(this object value)
        {
            return Convert.ToInt32(value);
        }

        public static string EmptyStringIfNull(this string value)
        {
            return value ?? string.Empty;
        }
    }
}
