using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Utility: Plywood (the Turnilo query server) and the helpers of its result post-processing.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// Posts a Plywood expression to the Plywood server of the TurniloServerUrl system setting; Message is the answer
        /// ({"result": dataset}), ErrorMessage the error of a failed call.
        /// </summary>
        public static ResponseVM QueryPlywood(string payload, string turniloAToken)
        {
            var response = new ResponseVM();
            try
            {
                var client = new RestClient(SystemSettingService.GetPlywoodServerUrl());
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                if (!string.IsNullOrEmpty(turniloAToken))
                {
                    request.AddHeader("AToken", turniloAToken);
                }
                request.AddParameter("application/json", payload, ParameterType.RequestBody);
                IRestResponse result = client.Execute(request);
                response.IsSuccessful = result.IsSuccessful;
                response.Message = result.Content;
                if (!result.IsSuccessful)
                {
                    response.ErrorMessage = result.ErrorMessage ?? result.Content;
                }
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// A number text (invariant culture) as a double; any other text gives 0.
        /// </summary>
        public static double ConvertToDouble(string value)
        {
            return double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result) ? result : 0;
        }

        /// <summary>
        /// The text with its last occurrence of find replaced; the text as it is when find does not occur.
        /// </summary>
        public static string ReplaceLastOccurrence(string source, string find, string replace)
        {
            int place = source.LastIndexOf(find, StringComparison.Ordinal);
            return place < 0 ? source : source.Remove(place, find.Length).Insert(place, replace);
        }

        /// <summary>
        /// Runs C# script source (with System, System.Linq, System.Collections.Generic, Newtonsoft.Json.Linq and
        /// DataManagerAPI.Helpers imported) and gives back the value of its final expression as text (null when it
        /// ends in a statement). A script that does not compile or throws throws.
        /// </summary>
        public static string Eval(string code)
        {
            var options = ScriptOptions.Default
                .AddReferences(typeof(Enumerable).Assembly, typeof(List<>).Assembly, typeof(JObject).Assembly, typeof(Utility).Assembly)
                .AddImports("System", "System.Linq", "System.Collections.Generic", "Newtonsoft.Json.Linq", "DataManagerAPI.Helpers");
            object value = CSharpScript.EvaluateAsync(code, options).GetAwaiter().GetResult();
            return value?.ToString();
        }
    }
}
