using System;
using System.Collections.Generic;
using VariableExtension = DataManagerAPI.Helpers.VariableExtension;

namespace FensaTix.Utility
{
    /// <summary>
    /// The extension methods as FensaTix files import them (namespace FensaTix.Utility); each hands on to
    /// DataManagerAPI.Helpers.VariableExtension.
    /// </summary>
    public static class ExtensionMethods
    {
        public static bool IsNullOrEmpty(this object value) => VariableExtension.IsNullOrEmpty(value);

        /// <summary>
        /// A bool always holds a value: false is not empty (CompanyManager.UpdateWifiCounting's switch-off).
        /// </summary>
        public static bool IsNullOrEmpty(this bool value) => false;

        public static bool IsNotNullOrEmpty(this object value) => VariableExtension.IsNotNullOrEmpty(value);

        public static string Serialize(this object value, bool format = true) => VariableExtension.Serialize(value, format);

        public static T Deserialize<T>(this string json) => VariableExtension.Deserialize<T>(json);

        public static string GetExceptionDetails(this Exception exception) => VariableExtension.GetExceptionDetails(exception);

        public static TimeZoneInfo OlsonTimeZoneToTimeZoneInfo(this string olsonTimeZoneId) => TORTELIOUtility.OlsonTimeZoneToTimeZoneInfo(olsonTimeZoneId);

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }
}
