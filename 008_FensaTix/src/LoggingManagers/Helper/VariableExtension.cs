/*
 * Extension method that returns an enum value's [Description] text and falls back to the member
 * name when there is none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace LoggingManagers.Helper
{
    public static class VariableExtension
    {
        public static string GetEnumDescription(this Enum value)
        {
            // Combined flags or undefined numeric values have no field of that name, so fi is null
            // and ToString is returned.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return value.ToString();
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
            {
                return value.ToString();
            }
        }
    }
}
