using System;
using System.Collections;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataManagerAPI.Helpers
{
    public static class VariableExtension
    {
        /// <summary>
        /// The exception's type, message and stack, with those of every inner exception.
        /// </summary>
        public static string GetExceptionDetails(this Exception exception)
        {
            return exception.ToString();
        }

        /// <summary>
        /// True for null, an empty or white-space string, an empty collection or JSON value, and a value type's default.
        /// </summary>
        public static bool IsNullOrEmpty(this object value)
        {
            switch (value)
            {
                case null:
                    return true;
                case string text:
                    return string.IsNullOrWhiteSpace(text);
                case JContainer container:
                    return container.Count == 0;
                case JValue jsonValue:
                    return jsonValue.Value == null || jsonValue.Value.ToString() == "";
                case ICollection collection:
                    return collection.Count == 0;
            }
            Type type = value.GetType();
            return type.IsValueType && value.Equals(Activator.CreateInstance(type));
        }

        public static bool IsNotNullOrEmpty(this object value)
        {
            return !value.IsNullOrEmpty();
        }

        public static string Serialize(this object value, bool format = true)
        {
            return JsonConvert.SerializeObject(value, format ? Formatting.Indented : Formatting.None,
                new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }

        /// <summary>
        /// Utility.ConvertModelToString called as an extension (ex.ConvertModelToString()).
        /// </summary>
        public static string ConvertModelToString(this object model, bool isFormat = true)
        {
            return Utility.ConvertModelToString(model, isFormat);
        }

        /// <summary>
        /// The value as an action's JSON answer, written with the program's JSON settings.
        /// </summary>
        public static JsonResult ToJsonResult(this object value)
        {
            return new JsonResult(value);
        }

        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The value as T by way of its JSON text, so that members are matched by name.
        /// </summary>
        public static T ParseTo<T>(this object value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }
    }
}
