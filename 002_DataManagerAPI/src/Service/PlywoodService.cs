/*
 * Runs Plywood queries for the API, adjusts cumulative measures using reset rows read from Druid,
 * and flattens the nested Plywood result into one row per leaf, alongside static helpers that
 * build Plywood expression JSON. GetPlywoodResponse is the entry point: for payloads mentioning
 * FC05 or SO05 it first queries a reset table, then passes the Plywood response and those reset
 * rows to ProcessPlywoodRollingSum, and feeds the result to FlattenPlywoodDataset.
 * ProcessPlywoodRollingSum writes C# source text sized to the layer count from
 * GetPlywoodDataLayerCount and runs it through Utility.Eval. The expression builders nest JSON by
 * parsing operand strings back into objects. Nearly every method catches its own exceptions and
 * returns an empty string, an empty list or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using VelbeMex.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using System.Dynamic;
using System.Net.Http;
using YamlDotNet.Serialization;
using System.IO;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Holds only static members, so the two static fields below are shared by every caller and
    /// every request.
    /// </summary>
    public class PlywoodService
    {
        /// <summary>
        /// Any result attribute whose name contains one of these codes is treated as a running-sum
        /// measure; the test is a substring check, so "SO05_1_Sum" also matches a longer name that
        /// contains it.
        /// </summary>
        public static List<string> NeedInterceptMetricCode = new List<string>() { "SO05_1_Sum", "SO05_11_Sum", "SO05_12_Sum", "SO05_21_Sum", "FC05_Sum" };
        /// <summary>
        /// Caps how many nested SPLIT levels GetPlywoodDataLayerCount will probe.
        /// </summary>
        public static int maxSplit = 99;

        /// <summary>
        /// Payload is the raw Plywood query JSON, forwarded unchanged to Utility.QueryPlywood; only
        /// the reset lookup reads it. Granularity changes only the AreaId comparison in the reset
        /// query. The result is 200 or 400 from the Plywood call, 500 on any exception, and 204
        /// only if the method exits without reaching either.
        /// </summary>
        public static ApiResponse GetPlywoodResponse(string Payload, AccessToken DecryptedAccessToken, string Turnilo_AToken, int Granularity = 0)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                //Default to 204, No Content if nothing else changes the status code
                apiResponse.Status = 204;
                // Starts as unsuccessful so that, when no reset query runs, ReData below stays
                // null and the rolling-sum pass gets no reset rows.
                ResponseVM ResetDataPlywood = new ResponseVM() { IsSuccessful = false };

                // Plain substring test on the payload text, so a match anywhere in the JSON, not
                // only in a measure name, triggers the reset lookup.
                if (Payload.Contains("FC05") || Payload.Contains("SO05"))
                {
                    // Druid SQL template whose placeholders ResetCompanyId, ResetType,
                    // GranularityTypeOperator and ResetTime are filled by the textual Replace
                    // calls below.
                    String DruidQuery = @"
                {
                    
    ""query"": ""SELECT AreaId, LOOKUP(AreaId, 'area_name') As AreaName, BranchId, LOOKUP(BranchId, 'branch_name') As BranchName, CompanyId, DataType, IsOperating, OperateDate, PeopleTypeId, \""Value\"", __time FROM \""site-area-reset-data\"" where __time = TIMESTAMP'ResetTime' and AreaId GranularityTypeOperator -1 and DataType = 'ResetType' and CompanyId = 'ResetCompanyId'""
                    
}";

                    // Removes the whole company clause, so the reset rows of all companies are
                    // returned. This has to happen before any replacement of ResetCompanyId,
                    // because the Replace looks for the clause text exactly as written in the
                    // template.
                    if (DecryptedAccessToken.Role == "superadmin")
                    {
                        DruidQuery = DruidQuery.Replace("and CompanyId = 'ResetCompanyId'", "");
                    }
                    else
                    {
                        // For any other role the numeric company id goes into the quoted literal,
                        // limiting reset rows to the caller's company.
                        DruidQuery = DruidQuery.Replace("ResetCompanyId", DecryptedAccessToken.CompanyID.ToString());
                    }

                    string ResetType = "";
                    string ResetTime = "";

                    // FC05 is tested first, so a payload that mentions both codes gets the FC
                    // reset type.
                    if (Payload.Contains("FC05"))
                    {
                        ResetType = "OPHOUR_CHKPNT-FC";
                    }
                    else if (Payload.Contains("SO05"))
                    {
                        ResetType = "OPHOUR_CHKPNT-SO";
                    }

                    DruidQuery = DruidQuery.Replace("ResetType", ResetType);

                    // With the default "=" the query keeps rows whose AreaId equals -1;
                    // granularity 3 switches to "!=" and keeps every other AreaId instead.
                    string GranularityTypeOperator = "=";
                    //3 = Branch Date Time
                    if (Granularity == 3)
                    {
                        GranularityTypeOperator = "!=";
                    }
                    else
                    {
                        GranularityTypeOperator = "=";
                    }
                    DruidQuery = DruidQuery.Replace("GranularityTypeOperator", GranularityTypeOperator);

                    // The payload must be valid JSON here; a parse failure is caught below and
                    // returns status 500.
                    JToken PayloadToken = JToken.Parse(Payload);

                    // Only the first match returned for "elements" is used; the loop below visits
                    // the other matches but acts only when Layer1 is 0.
                    var AllMaxTimesPath = JsonParser.FindTokens(PayloadToken, "elements");

                    int ObjCount = AllMaxTimesPath.Count;
                    if (ObjCount > 0)
                    {
                        for (int Layer1 = 0; Layer1 < ObjCount; Layer1++)
                        {
                            string Layer1JsonPathSyntax = AllMaxTimesPath[Layer1].Path;
                            // Reads the start of the first element, for example the start of the
                            // query's time range, and reduces it to midnight of that day, since
                            // the template compares __time to a single timestamp.
                            if (Layer1 == 0)
                            {
                                string ResetTimeDataJsonPathSyntax = Layer1JsonPathSyntax + "[0].start";
                                ResetTime = PayloadToken.SelectToken(ResetTimeDataJsonPathSyntax).ToString();
                                var ConvertedDate = Utility.ConvertToDateTIme(ResetTime);
                                // The formatted value is "yyyy-MM-dd 00:00:00", so any time of day
                                // in the payload's start is dropped before the Druid comparison.
                                DruidQuery = DruidQuery.Replace("ResetTime", ConvertedDate.ToString("yyyy-MM-dd 00:00:00"));
                            }
                        }
                    }

                    // On success Message carries the Druid result text; the rolling-sum script
                    // later parses it with JArray.Parse, so it is expected to be a JSON array of
                    // rows.
                    ResetDataPlywood = Utility.QueryDruid(DruidQuery);
                }

                #region Get Response From Plywood

                // The Plywood query runs whether or not the reset branch ran; the reset data only
                // influences post-processing.
                ResponseVM response = Utility.QueryPlywood(Payload, Turnilo_AToken);

                // Reset rows pass on only if the Druid call succeeded and returned text; otherwise
                // the rolling-sum step receives null.
                var ReData = (ResetDataPlywood.IsSuccessful && !string.IsNullOrEmpty(ResetDataPlywood.Message)) ? ResetDataPlywood.Message : null;

                if (!string.IsNullOrEmpty(response.Message))
                {
                    // ProcessPlywoodRollingSum returns an empty string when no measure needs a
                    // running sum or when anything fails, and the next line then keeps the
                    // original Plywood text.
                    string PostProcessedData = ProcessPlywoodRollingSum(response.Message, ReData); //Get reset information to help adjust Plywood Data.
                    response.Message = (string.IsNullOrEmpty(PostProcessedData)) ? response.Message : PostProcessedData;
                }

                // A null Message makes JsonConvert.DeserializeObject throw, which lands in the
                // catch and gives status 500.
                PlywoodResultVM PlywoodResult = JsonConvert.DeserializeObject<PlywoodResultVM>(response.Message);

                // The flattened rows are built from the Plywood result after the rolling-sum
                // pass. The same text reaches the client through the fallback branch below when
                // flattening yields nothing.
                List<object> FlatData = new List<object>();

                // Parses the Druid data and flattens it
                // into a single dimensional object for each row
                FlatData = PlywoodService.FlattenPlywoodDataset(
                    null,
                    null,
                    null,
                    0,
                    null,
                    new List<object>(),
                    new List<object>(),
                    new Dictionary<string, bool>(),
                    new List<object>(),
                    PlywoodResult.result,
                    true
                );

                // Overrides the 204 default with the Plywood call's own outcome. The flatten call
                // above passes a null order, so parent rows that hold nested datasets are not
                // emitted themselves; only rows without child datasets reach FlatData, each
                // carrying its ancestors' columns and "_Type" entries.
                apiResponse.Status = (response.IsSuccessful) ? 200 : 400;
                // If flattening produced nothing, for example because it threw and returned its
                // empty list, the client receives the Plywood JSON instead of flat rows.
                if (!FlatData.IsNullOrEmpty() && FlatData.Count() > 0)
                {
                    apiResponse.Data = JsonConvert.SerializeObject(FlatData);
                }
                else
                {
                    // Re-reads the (possibly rolling-sum adjusted) response text and hands it back
                    // through ToJsonResult.
                    apiResponse.Data = JsonConvert.DeserializeObject(response.Message).ToJsonResult();
                }

                apiResponse.Error = response.ErrorMessage;

                #endregion
            }
            catch (Exception ex)
            {
                // Every failure in the steps above, including JSON parse errors and Druid or
                // Plywood call errors that throw, ends here with the exception serialized into
                // Error.
                apiResponse.Status = StatusCodes.Status500InternalServerError;
                apiResponse.Error = Utility.ConvertModelToString(ex, false);
            }

            return apiResponse;
        }

        /// <summary>
        /// Fixed three-layer form of the running-sum pass, evaluated directly in this process
        /// rather than through a script. For each leaf row it builds a key of the three split
        /// values and, when an earlier row had the same key, adds the intercepted measures to that
        /// stored row and writes the new total back into the response.
        /// </summary>
        public static string ProcessPlywoodRollingSumOri(string response)
        {
            string processedJsonString = "";
            try
            {
                // The response must carry result.attributes and at least three nested SPLIT
                // levels; otherwise a SelectToken below returns null, the exception is swallowed,
                // and an empty string is returned.
                JObject JObj = JObject.Parse(response);
                int TotalLayerCount = GetPlywoodDataLayerCount(JObj);

                List<string> NeedIntercept = new List<string>();
                var ColumnAttributes = JObj["result"]["attributes"];

                // Collects the full attribute names that contain one of the intercept codes; these
                // are the measures whose values get accumulated.
                foreach (var str1 in ColumnAttributes)
                {
                    NeedInterceptMetricCode.ForEach(x =>
                    {
                        if (str1["name"].ToString().Contains(x))
                        {
                            NeedIntercept.Add(str1["name"].ToString());
                        }
                    });
                }

                // "[:1]" slices the first row at each level; the first row serves as the template
                // for the key names and the start of the walk.
                string LayerPathFindLastTwoMeasure = "$.result.data[:1]";
                string LayerPathFindLastMeasure = ".SPLIT.data";
                JArray dataJArray = new JArray();
                JObject dataJObj = new JObject();

                string LayerPathFindMaxTime = "$.result.data[:1].SPLIT";
                string LayerPathFindSplit1Data = ".data[:1].SPLIT";
                string LayerPathFindOneSplitValue = ".keys[0]";

                // Each layer's key name is read from the keys array of the first row's SPLIT at
                // that depth, so every row of a layer is assumed to use the same key name.
                var Layer1Key = JObj.SelectToken(LayerPathFindMaxTime + LayerPathFindOneSplitValue).ToString();
                var Layer2Key = JObj.SelectToken(LayerPathFindMaxTime + LayerPathFindSplit1Data + LayerPathFindOneSplitValue).ToString();
                var Layer3Key = JObj.SelectToken(LayerPathFindMaxTime + LayerPathFindSplit1Data + LayerPathFindSplit1Data + LayerPathFindOneSplitValue).ToString();

                // Counts the rows of the first split level under the first top-level row; the
                // nested loops then walk every row at the second and third levels under each of
                // them.
                int Layer1Count = JObj.SelectToken(LayerPathFindLastTwoMeasure + LayerPathFindLastMeasure).Count();
                for (int Layer1 = 0; Layer1 < Layer1Count; Layer1++)
                {
                    string Layer1JsonPathSyntax = LayerPathFindLastTwoMeasure + LayerPathFindLastMeasure + "[" + Layer1 + "]";

                    int Layer2Count = JObj.SelectToken(Layer1JsonPathSyntax + LayerPathFindLastMeasure).Count();
                    for (int Layer2 = 0; Layer2 < Layer2Count; Layer2++)
                    {
                        string Layer2JsonPathSyntax = Layer1JsonPathSyntax + LayerPathFindLastMeasure + "[" + Layer2 + "]";

                        int Layer3Count = JObj.SelectToken(Layer2JsonPathSyntax + LayerPathFindLastMeasure).Count();
                        for (int Layer3 = 0; Layer3 < Layer3Count; Layer3++)
                        {
                            var Layer3JsonPathSyntax = Layer2JsonPathSyntax + LayerPathFindLastMeasure + "[" + Layer3 + "]";

                            dataJObj = new JObject();
                            var Layer1DataJsonPathSyntax = Layer1JsonPathSyntax + "." + Layer1Key + ".start";
                            var Layer1Token = JObj.SelectToken(Layer1DataJsonPathSyntax);
                            // The first-layer value is usually a time range object; its start is
                            // used when present, otherwise the raw value, and either is converted
                            // to a DateTime.
                            dataJObj[Layer1Key] = Layer1Token != null ? Utility.ConvertToDateTIme(Layer1Token.ToString()) : Utility.ConvertToDateTIme(JObj.SelectToken(Layer1DataJsonPathSyntax.Replace(".start", "")).ToString());
                            dataJObj[Layer2Key] = JObj.SelectToken(Layer2JsonPathSyntax + "." + Layer2Key);
                            dataJObj[Layer3Key] = JObj.SelectToken(Layer3JsonPathSyntax + "." + Layer3Key);
                            NeedIntercept.ForEach(x => { dataJObj[x] = JObj.SelectToken(Layer3JsonPathSyntax + "." + x); });

                            bool DataExist = false;
                            foreach (var ArrayObj in dataJArray)
                            {
                                // A row matches only when all three key values are equal as
                                // strings. Since unmatched rows are the only ones added to
                                // dataJArray, each key combination has at most one stored row.
                                if (ArrayObj[Layer1Key].ToString() == dataJObj[Layer1Key].ToString() && ArrayObj[Layer2Key].ToString() == dataJObj[Layer2Key].ToString() && ArrayObj[Layer3Key].ToString() == dataJObj[Layer3Key].ToString())
                                {
                                    DataExist = true;
                                    NeedIntercept.ForEach(x =>
                                    {
                                        // Running total example: three leaves with the same keys
                                        // and values 5, 3 and 4 leave the first leaf at 5, rewrite
                                        // the second to 8 and the third to 12. The stored row
                                        // keeps the total, and Replace puts it into the current
                                        // leaf of JObj.
                                        ArrayObj[x] = Utility.ConvertToDouble(ArrayObj[x].ToString()) + Utility.ConvertToDouble(dataJObj[x].ToString());
                                        JObj.SelectToken(Layer3JsonPathSyntax + "." + x).Replace(ArrayObj[x]);
                                    });
                                }
                            }

                            if (!DataExist)
                            {
                                dataJArray.Add(dataJObj);
                            }
                        }
                    }
                }

                // The returned text is the whole response with the accumulated leaf values in
                // place.
                processedJsonString = JObj.ToString();
            }
            catch (Exception ex)
            {
            }
            return processedJsonString;
        }

        /// <summary>
        /// Generalised running-sum pass for any number of split layers. It writes C# source that
        /// parses its own copy of the response, seeds a row list from the reset rows, walks every
        /// leaf with generated nested loops, and accumulates the intercepted measures, then
        /// executes that source with Utility.Eval. The result is the rewritten response text, or an
        /// empty string when no attribute matches NeedInterceptMetricCode or anything throws.
        /// </summary>
        public static string ProcessPlywoodRollingSum(string response, string ResetTableData)
        {
            string processedJsonString = "";
            try
            {
                // Parsed here only to find the intercepted measure names and the layer count; the
                // script works on its own parsed copy.
                JObject JObj = JObject.Parse(response);

                List<string> NeedIntercept = new List<string>();
                var ColumnAttributes = JObj["result"]["attributes"];

                foreach (var ColumnAttribute in ColumnAttributes)
                {
                    NeedInterceptMetricCode.ForEach(x =>
                    {
                        if (ColumnAttribute["name"].ToString().Contains(x))
                        {
                            NeedIntercept.Add(ColumnAttribute["name"].ToString());
                        }
                    });
                }

                // Without any intercepted measure, no script is built and the caller keeps the
                // original response.
                if (NeedIntercept.Count() > 0)
                {
                    //#C Support
                    string stringFun = "";
                    // The response and the reset rows are embedded in the script as literals
                    // produced by Utility.ConvertModelToString, so the script depends on nothing
                    // from this method's locals.
                    stringFun += "var JObj = JObject.Parse(" + Utility.ConvertModelToString(response, false) + ");" + Environment.NewLine;
                    stringFun += "string ResetTableData = " + Utility.ConvertModelToString(ResetTableData, false) + ";" + Environment.NewLine;

                    //#Any metrics code we need to adjust based on reset
                    stringFun += "System.Collections.Generic.List<string> NeedIntercept = new System.Collections.Generic.List<string>();" + Environment.NewLine;
                    NeedIntercept.ForEach(x =>
                    {
                        // SymbolDisplay.FormatLiteral with quoting turns each measure name into a
                        // quoted, escaped C# string literal for the generated Add call.
                        stringFun += "NeedIntercept.Add(" + SymbolDisplay.FormatLiteral(x, true) + ");" + Environment.NewLine;
                    });

                    //#Data Set For Final Result Creation
                    stringFun += "Newtonsoft.Json.Linq.JArray dataJArray = new Newtonsoft.Json.Linq.JArray();" + Environment.NewLine;
                    stringFun += "Newtonsoft.Json.Linq.JObject dataJObj = new Newtonsoft.Json.Linq.JObject();" + Environment.NewLine;

                    //#Constant - Locate Start Measure
                    int CountOfPlywoodDataLayer = GetPlywoodDataLayerCount(JObj);
                    string MeasureValueStartPath = "$.result";
                    string MeasureValueEndElementPath = ".data[:1].SPLIT";
                    string MaxTimeValueEndElementPath = ".SPLIT.data";

                    // Emits one key variable per layer. With two layers the script reads Layer1Key
                    // from "$.result.data[:1].SPLIT.keys[0]" and Layer2Key from
                    // "$.result.data[:1].SPLIT.data[:1].SPLIT.keys[0]", each path built by
                    // concatenating the literals in the script.
                    for (int Layer = 0; Layer < CountOfPlywoodDataLayer; Layer++)
                    {
                        stringFun += "string Layer" + (Layer + 1) + "Key = JObj.SelectToken(" + "\"" + MeasureValueStartPath + "\"" + " + ";
                        for (int i = 0; i < Layer + 1; i++)
                        {
                            stringFun += "\"" + MeasureValueEndElementPath + "\"" + " + ";
                        }
                        stringFun += "\"" + ".keys[0]" + "\").ToString();" + Environment.NewLine;
                    }
                    // Root path of the walk: the first top-level row; every deeper path in the
                    // generated loops extends this string.
                    stringFun += "string Layer0JsonPathSyntax = \"$.result.data[:1]\";" + Environment.NewLine;

                    // The reset seeding runs only when the response text itself mentions SO05 or
                    // FC05, and it parses ResetTableData as a JSON array.
                    stringFun += "if (JObj.ToString().Contains(\"SO05\") || JObj.ToString().Contains(\"FC05\"))" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "JArray JArrayResetTable = JArray.Parse(ResetTableData);" + Environment.NewLine;
                    stringFun += "JArray InterceptAttribute = JArray.Parse(JObj.SelectToken(\"$.result.attributes\").ToString());" + Environment.NewLine;

                    stringFun += "foreach (var x in JArrayResetTable)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    // Each reset row is processed inside its own generated try block, so one row
                    // with missing fields is skipped without stopping the rest.
                    stringFun += "try" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "bool AddIntoList = false;" + Environment.NewLine;
                    stringFun += "dataJObj = new JObject();" + Environment.NewLine;
                    // Seeded rows use the reset row's __time, converted to a DateTime, under the
                    // first layer's key, plus fixed BranchId, AreaId and PeopleTypeId entries.
                    stringFun += "dataJObj[Layer1Key] = Utility.ConvertToDateTIme(x[\"__time\"].ToString());" + Environment.NewLine;
                    // The looked-up name is preferred and the raw id is used only when the name is
                    // empty; the same rule is repeated for the duplicate check below, so both
                    // sides compare like with like.
                    stringFun += "dataJObj[\"BranchId\"] = string.IsNullOrEmpty(x[\"BranchName\"].ToString()) ? x[\"BranchId\"].ToString() : x[\"BranchName\"].ToString();" + Environment.NewLine;
                    stringFun += "dataJObj[\"AreaId\"] = string.IsNullOrEmpty(x[\"AreaName\"].ToString()) ? x[\"AreaId\"].ToString() : x[\"AreaName\"].ToString();" + Environment.NewLine;
                    stringFun += "dataJObj[\"PeopleTypeId\"] = x[\"PeopleTypeId\"].ToString();" + Environment.NewLine;
                    stringFun += "foreach (var y in InterceptAttribute)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    // An SO05 measure takes a reset value only if its name splits on "_" into
                    // exactly three parts whose first two equal "SO05_" plus the row's
                    // PeopleTypeId. With PeopleTypeId 1, "SO05_1_Sum" qualifies and "SO05_11_Sum"
                    // does not.
                    stringFun += "if (y[\"name\"].ToString().Contains(\"SO05\") && y[\"name\"].ToString().Contains(\"Sum\"))" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "var Split_Count = y[\"name\"].ToString().Split(\"_\").Count();" + Environment.NewLine;
                    stringFun += "var ThisInterceptName = y[\"name\"].ToString().Split(\"_\")[0] + \"_\" + y[\"name\"].ToString().Split(\"_\")[1];" + Environment.NewLine;
                    stringFun += "var ThisResetName = \"SO05_\" + x[\"PeopleTypeId\"];" + Environment.NewLine;
                    stringFun += "if (Split_Count == 3 && ThisInterceptName == ThisResetName)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "AddIntoList = true;" + Environment.NewLine;
                    stringFun += "bool ExistInDataJArray = false;" + Environment.NewLine;
                    // When a seeded row with the same time, branch and area already exists, the
                    // reset value goes into that row and this reset row is not added, so several
                    // people types on one branch and area share one seeded row.
                    stringFun += "if(dataJArray.Count() > 0)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "foreach (var z in dataJArray)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;

                    stringFun += "var xBranchId = string.IsNullOrEmpty(x[\"BranchName\"].ToString()) ? x[\"BranchId\"].ToString() : x[\"BranchName\"].ToString();" + Environment.NewLine;
                    stringFun += "var xAreaId = string.IsNullOrEmpty(x[\"AreaName\"].ToString()) ? x[\"AreaId\"].ToString() : x[\"AreaName\"].ToString();" + Environment.NewLine;

                    stringFun += "if (z[Layer1Key].ToString() == Utility.ConvertToDateTIme(x[\"__time\"].ToString()).ToString() && z[\"BranchId\"].ToString() == xBranchId && z[\"AreaId\"].ToString() == xAreaId)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "AddIntoList = false;" + Environment.NewLine;
                    stringFun += "ExistInDataJArray = true;" + Environment.NewLine;
                    stringFun += "z[y[\"name\"].ToString()] = x[\"Value\"];" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += Environment.NewLine;
                    stringFun += "if (!ExistInDataJArray)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "dataJObj[y[\"name\"].ToString()] = x[\"Value\"];" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    // FC05 measures take the reset value without any people-type check.
                    stringFun += "else if (y[\"name\"].ToString().Contains(\"FC05\") && y[\"name\"].ToString().Contains(\"Sum\"))" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "AddIntoList = true;" + Environment.NewLine;
                    stringFun += "dataJObj[y[\"name\"].ToString()] = x[\"Value\"];" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += Environment.NewLine;
                    // A reset row is appended only when at least one measure took its value and no
                    // existing seeded row absorbed it.
                    stringFun += "if (AddIntoList)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "dataJArray.Add(dataJObj);" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "catch (Exception ex)" + Environment.NewLine;
                    stringFun += "{" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += "}" + Environment.NewLine;
                    stringFun += Environment.NewLine;
                    stringFun += Environment.NewLine;

                    // Emits one nested for loop per layer. For two layers the script counts
                    // "$.result.data[:1].SPLIT.data", sets Layer1JsonPathSyntax to that path plus
                    // "[Layer1]", then counts Layer1JsonPathSyntax plus ".SPLIT.data" for the
                    // inner loop. Each path variable is declared inside the enclosing loop, so it
                    // is recomputed for every row.
                    for (int Layer = 0; Layer < CountOfPlywoodDataLayer; Layer++)
                    {
                        if (Layer > 0)
                        {
                            stringFun += "string Layer" + Layer + "JsonPathSyntax = Layer" + (Layer - 1) + "JsonPathSyntax" + " + " + "\"" + MaxTimeValueEndElementPath + "\"" + " + " + "\"[\"" + " + " + "Layer" + Layer + " + " + "\"]\";" + Environment.NewLine;
                        }
                        stringFun += "int Layer" + (Layer + 1) + "Count = JObj.SelectToken(Layer" + Layer + "JsonPathSyntax" + " + " + "\"" + MaxTimeValueEndElementPath + "\"" + ").Count();" + Environment.NewLine;
                        stringFun += "for (int Layer" + (Layer + 1) + " = 0; Layer" + (Layer + 1) + " < Layer" + (Layer + 1) + "Count; Layer" + (Layer + 1) + "++)" + Environment.NewLine;
                        stringFun += "{" + Environment.NewLine;
                        // Only the innermost loop gets a body; outer loops just narrow the path
                        // down to a leaf row.
                        if (Layer == CountOfPlywoodDataLayer - 1)
                        {
                            stringFun += "string Layer" + (Layer + 1) + "JsonPathSyntax" + " = Layer" + Layer + "JsonPathSyntax" + " + " + "\"" + MaxTimeValueEndElementPath + "\"" + " + " + "\"[\"" + " + " + "Layer" + (Layer + 1) + " + " + "\"]\";" + Environment.NewLine;
                            stringFun += "dataJObj = new JObject();" + Environment.NewLine;
                            stringFun += "var Layer1DataJsonPathSyntax = Layer1JsonPathSyntax + \".\" + Layer1Key + \".start\";" + Environment.NewLine;
                            stringFun += "var Layer1Token = JObj.SelectToken(Layer1DataJsonPathSyntax);" + Environment.NewLine;
                            // As in the three-layer version, the first layer's value is converted
                            // to a DateTime from its start or raw value, and deeper layers copy
                            // the key value at their own path.
                            for (int SubLayer = 0; SubLayer < CountOfPlywoodDataLayer; SubLayer++)
                            {
                                if (SubLayer == 0)
                                {
                                    stringFun += "dataJObj[Layer1Key] = Layer1Token != null ? Utility.ConvertToDateTIme(Layer1Token.ToString()) : Utility.ConvertToDateTIme(JObj.SelectToken(Layer1DataJsonPathSyntax.Replace(\".start\", \"\")).ToString());" + Environment.NewLine;
                                }
                                else
                                {
                                    stringFun += "dataJObj[Layer" + (SubLayer + 1) + "Key] = JObj.SelectToken(Layer" + (SubLayer + 1) + "JsonPathSyntax" + " + \".\" + " + "Layer" + (SubLayer + 1) + "Key);" + Environment.NewLine;
                                }
                            }
                            // Intercepted measure values are read from the leaf row at the
                            // innermost path.
                            stringFun += "NeedIntercept.ForEach(x => { dataJObj[x] = JObj.SelectToken(Layer" + (Layer + 1) + "JsonPathSyntax" + " + \".\" + x);}); " + Environment.NewLine;
                            stringFun += "bool DataExist = false;" + Environment.NewLine;
                            stringFun += "foreach (var ArrayObj in dataJArray)" + Environment.NewLine;
                            stringFun += "{" + Environment.NewLine;
                            // Rows merge on every key below layer 1, ignoring the layer-1 key.
                            // Each later row with the same deeper key values adds its
                            // intercepted measures to the first stored row's running total, and
                            // the total is written back into the response.
                            string MatchCondition = "true";
                            // With a single layer the condition stays "true", so every leaf after
                            // the first adds into one running total across all rows.
                            for (int SubLayer = 1; SubLayer < CountOfPlywoodDataLayer; SubLayer++)
                            {
                                MatchCondition += " && ArrayObj[Layer" + (SubLayer + 1) + "Key].ToString() == dataJObj[Layer" + (SubLayer + 1) + "Key].ToString()";
                            }
                            stringFun += "if (" + MatchCondition + ")" + Environment.NewLine;
                            stringFun += "{" + Environment.NewLine;
                            stringFun += "DataExist = true;" + Environment.NewLine;
                            stringFun += "NeedIntercept.ForEach(x => {" + Environment.NewLine;
                            // A stored row without the measure, such as a seeded reset row holding
                            // only other measures, starts from the leaf's own value. When a seeded
                            // row holds a reset value of 10 and matches leaves with 2 and 3, those
                            // leaves become 12 and 15.
                            stringFun += "ArrayObj[x] = ArrayObj[x] == null ? Utility.ConvertToDouble(dataJObj[x].ToString()) : Utility.ConvertToDouble(ArrayObj[x].ToString()) + Utility.ConvertToDouble(dataJObj[x].ToString());" + Environment.NewLine;
                            stringFun += "JObj.SelectToken(Layer" + (Layer + 1) + "JsonPathSyntax" + " + \".\" + x).Replace(ArrayObj[x]);" + Environment.NewLine;
                            stringFun += "});" + Environment.NewLine;
                            stringFun += "}" + Environment.NewLine;
                            stringFun += "}" + Environment.NewLine;
                            stringFun += "if (!DataExist)" + Environment.NewLine;
                            stringFun += "{" + Environment.NewLine;
                            stringFun += " dataJArray.Add(dataJObj);" + Environment.NewLine;
                            stringFun += "}" + Environment.NewLine;

                        }
                    }

                    // Closes the loops opened above; the reset block at the start of the script
                    // has already been closed.
                    for (int Layer = 0; Layer < CountOfPlywoodDataLayer; Layer++)
                    {
                        stringFun += "}" + Environment.NewLine;
                    }
                    // The script ends in the rewritten response, which is what Utility.Eval gives back.
                    stringFun += "JObj.ToString()" + Environment.NewLine;

                    // Any compile or runtime error inside the script surfaces as an exception
                    // here, is swallowed, and leaves the empty string.
                    processedJsonString = Utility.Eval(stringFun);

                }


            }
            catch (Exception ex)
            {
            }
            return processedJsonString;
        }

        /// <summary>
        /// Counts nested SPLIT levels by following the first row at each depth. With two nested
        /// splits, "$.result.data[:1].SPLIT" and the same path plus ".data[:1].SPLIT" resolve, the
        /// third probe does not, and the result is 2.
        /// </summary>
        public static int GetPlywoodDataLayerCount(JObject JObj)
        {
            int TotalLayerCount = 0;
            try
            {
                string LayerPathFindMeasureData = "$.result.data[:1].SPLIT";
                string LayerPathFindInnerData = ".data[:1].SPLIT";

                JToken datajToken = null;

                string OuterLayerPath = LayerPathFindMeasureData;
                string InnerLayerPath = LayerPathFindInnerData;

                int i = 0;
                // The loop stops at maxSplit levels, or when a probe misses; in that case i is set
                // past the bound to end the loop.
                for (i = 0; i < maxSplit; i++)
                {
                    datajToken = JObj.SelectToken(OuterLayerPath);
                    if (datajToken != null)
                    {
                        OuterLayerPath = OuterLayerPath + InnerLayerPath;
                        // Records the depth just confirmed, so an exception on a later probe still
                        // returns the last depth found.
                        TotalLayerCount = i + 1;
                    }
                    else
                    {
                        OuterLayerPath = Utility.ReplaceLastOccurrence(OuterLayerPath, "[:1].SPLIT", "");
                        datajToken = JObj.SelectToken(OuterLayerPath);
                        i = 9999;
                    }
                }
            }
            catch
            {
            }
            return TotalLayerCount;
        }

        /// <summary>
        /// Deserializes the YAML text into a generic object graph with YamlDotNet and serializes
        /// that graph to JSON with Newtonsoft. Malformed YAML yields an empty string.
        /// </summary>
        public static string ConvertYamlToJson(string YamlContent)
        {
            string JsonConvertedFromYaml = "";
            try
            {
                var input = new StringReader(YamlContent);
                var deserializer = new Deserializer();
                var yamlObject = (object)deserializer.Deserialize(input);
                JsonConvertedFromYaml = JsonConvert.SerializeObject(yamlObject);
            }
            catch (Exception ex)
            {

            }
            return JsonConvertedFromYaml;
        }

        /// <summary>
        /// Top-level query wrapper: the data cube name goes in "op", the earlier expressions are
        /// parsed into "context", and the timezone is fixed to UTC. The filter is always null here
        /// and serializes as a null field.
        /// </summary>
        public static string DataCubeExpression(string DataCube, string Version, string AllPreviousPlywoodExpressions)
        {
            string DataCubeExpression = "";
            try
            {
                object PlywoodExpressionObj = null;
                var LastExpressionObj = new
                {
                    op = DataCube,
                    context = JsonConvert.DeserializeObject(AllPreviousPlywoodExpressions),
                    timezone = "Etc/UTC",
                    version = Version,
                    filter = PlywoodExpressionObj
                };

                DataCubeExpression = JsonConvert.SerializeObject(LastExpressionObj);
            }
            catch (Exception ex)
            {
            }

            return DataCubeExpression;
        }

        /// <summary>
        /// Wraps two expressions in a Plywood "apply" node; both strings are parsed first, so they
        /// appear as nested objects, not quoted text. A blank or whitespace name leaves the name
        /// field out, a null name throws and gives an empty string, and invalid JSON in either
        /// argument also gives an empty string.
        /// </summary>
        public static string ApplyExpression(string OperandExpression, string Expression, string name = "")
        {
            string ApplyExpression = "";
            try
            {
                if (!name.Trim().IsNullOrEmpty())
                {
                    var xx = new { action = "apply", operand = JsonConvert.DeserializeObject(OperandExpression), expression = JsonConvert.DeserializeObject(Expression), name = name };
                    ApplyExpression = JsonConvert.SerializeObject(xx);
                }
                else
                {
                    var xx = new { action = "apply", operand = JsonConvert.DeserializeObject(OperandExpression), expression = JsonConvert.DeserializeObject(Expression) };
                    ApplyExpression = JsonConvert.SerializeObject(xx);
                }
            }
            catch (Exception ex)
            {
            }

            return ApplyExpression;
        }

        /// <summary>
        /// Joins two parsed expressions under an "and" action.
        /// </summary>
        public static string UnionExpressions(string OperandExpression, string Expression)
        {
            string UnionExpressions = "";
            try
            {
                var xx = new { action = "and", operand = JsonConvert.DeserializeObject(OperandExpression), expression = JsonConvert.DeserializeObject(Expression) };
                UnionExpressions = JsonConvert.SerializeObject(xx);
            }
            catch (Exception ex)
            {
            }

            return UnionExpressions;
        }

        /// <summary>
        /// Sorts the operand by a column reference; the direction string is passed through
        /// unchanged, with "ascending" as the default.
        /// </summary>
        public static string SortExpression(string OperandExpression, string SortingColumnName, string direction = "ascending")
        {
            string SortExpression = "";
            try
            {
                var xx = new { action = "sort", operand = JsonConvert.DeserializeObject(OperandExpression), expression = new { op = "ref", name = SortingColumnName }, direction = direction };
                SortExpression = JsonConvert.SerializeObject(xx);
            }
            catch (Exception ex)
            {
            }

            return SortExpression;
        }

        /// <summary>
        /// Adds a limit node; LimitValue is written as a plain number with no range check.
        /// </summary>
        public static string LimitExpression(string OperandExpression, int LimitValue)
        {
            string LimitExpression = "";
            try
            {
                var xx = new { action = "limit", operand = JsonConvert.DeserializeObject(OperandExpression), limit = LimitValue };
                LimitExpression = JsonConvert.SerializeObject(xx);
            }
            catch (Exception ex)
            {
            }

            return LimitExpression;
        }

        /// <summary>
        /// Yields a literal DATASET with no attributes and one empty datum, giving later apply
        /// steps a single row to attach measures and splits to.
        /// </summary>
        public static string ConstructDataSetExpression()
        {
            string DataSetExpression = "";
            try
            {
                var AllPreviousPlywoodExpressions = new
                {
                    op = "literal",
                    value = new { attributes = new List<object>(), data = new List<object>() { new { } } },
                    type = "DATASET"
                };

                DataSetExpression = JsonConvert.SerializeObject(AllPreviousPlywoodExpressions);
            }
            catch (Exception ex)
            {
            }

            return DataSetExpression;
        }

        /// <summary>
        /// Turns a filter expression into a filter over the dataset referenced as "main".
        /// </summary>
        public static string DateAndFilterExpressionReferToDataSet(string DateAndFilterExpression)
        {
            string returnFilterExpressions = "";
            try
            {
                var returnExpression = new
                {
                    action = "filter",
                    operand = new { op = "ref", name = "main" },
                    expression = JsonConvert.DeserializeObject(DateAndFilterExpression)
                };

                returnFilterExpressions = JsonConvert.SerializeObject(returnExpression);

            }
            catch (Exception ex)
            {
            }
            return returnFilterExpressions;
        }

        /// <summary>
        /// Produces an overlap test of __time against one TIME_RANGE; the DateTimes are written in
        /// Newtonsoft's default ISO 8601 form, so their Kind decides whether a zone suffix appears.
        /// </summary>
        public static string ConstructDateRangeExpression(DateTime StartDateTime, DateTime EndDateTime)
        {
            string DateRangeExpression = "";
            try
            {
                var xx = new { action = "overlap", operand = new { op = "ref", name = "__time" }, expression = new { op = "literal", value = new { setType = "TIME_RANGE", elements = new List<object>() { new { start = StartDateTime, end = EndDateTime } } }, type = "SET" } };
                DateRangeExpression = JsonConvert.SerializeObject(xx);
            }
            catch (Exception ex)
            {
            }
            return DateRangeExpression;
        }

        /// <summary>
        /// Emits the span as a literal count of milliseconds, truncated toward zero: a range from
        /// 00:00 to 01:30 gives 5400000, and an end before the start gives a negative number.
        /// </summary>
        public static string ConstructDateRangeDifferenceExpression(DateTime StartDateTime, DateTime EndDateTime)
        {
            string DateRangeDifferenceExpression = "";
            try
            {
                TimeSpan TimeDiff = EndDateTime - StartDateTime;
                long CountOfDif = (long)TimeDiff.TotalMilliseconds;
                var xx = new { op = "literal", value = CountOfDif };
                DateRangeDifferenceExpression = JsonConvert.SerializeObject(xx);
            }
            catch (Exception ex)
            {
            }
            return DateRangeDifferenceExpression;
        }

        /// <summary>
        /// Finds the data cube by name and the dimension by title; a missing cube throws and
        /// returns an empty string, while a missing dimension leaves the Druid column and lookup
        /// key empty. Only Boolean and String property types produce a filter; any other type code
        /// returns an empty string.
        /// </summary>
        public static string ConstructFilterExpression(string DimensionName, Type PropertyDataType, TurniloConfigurationVM TurniloConfigObj, string DataCubeName, object UserValue = null)
        {
            string returnFilterExpressions = "";
            try
            {
                var Dims = TurniloConfigObj.dataCubes.Where(w => w.name == DataCubeName).FirstOrDefault();
                var DataCubeDimensions = Dims.dimensions;
                var Dim = DataCubeDimensions.Where(w => w.title == DimensionName.Trim()).FirstOrDefault();

                string DruidColumn = "";
                string LookUpKey = "";
                if (!Dim.IsNullOrEmpty())
                {
                    DruidColumn = (!Dim.druidColumn.IsNullOrEmpty()) ? Dim.druidColumn.Trim() : "";
                    LookUpKey = (!Dim.lookUpKey.IsNullOrEmpty()) ? Dim.lookUpKey.Trim() : "";
                }

                switch (Type.GetTypeCode(PropertyDataType))
                {
                    case TypeCode.Boolean:
                        // Boolean filters reference the dimension title itself rather than its
                        // Druid column, and compare against the user value lower-cased as text, so
                        // true becomes "true". A null UserValue throws and returns an empty
                        // string.
                        var xx = new { action = "overlap", operand = new { op = "ref", name = DimensionName.Trim() }, expression = new { op = "literal", value = new { setType = "STRING", elements = new List<string>() { UserValue.ToString().Trim().ToLower() } }, type = "SET" } };
                        returnFilterExpressions = JsonConvert.SerializeObject(xx);
                        break;
                    case TypeCode.String:

                        // With a lookup key the filter matches the looked-up name and falls back
                        // to the raw column value when the lookup has none; without one it matches
                        // the raw column.
                        dynamic FallBackExpression = new { };
                        if (LookUpKey.IsNullOrEmpty())
                        {
                            FallBackExpression = new { op = "ref", name = DruidColumn };
                        }
                        else
                        {
                            FallBackExpression = new { action = "fallback", operand = new { op = "lookup", operand = new { op = "ref", name = DruidColumn }, lookup = LookUpKey }, expression = new { op = "ref", name = DruidColumn } };

                        }

                        // UserValue is placed in elements as given, so callers must pass something
                        // that serializes as a list of strings.
                        var CustomFilterObject = new { action = "overlap", operand = FallBackExpression, expression = new { op = "literal", value = new { setType = "STRING", elements = UserValue }, type = "SET" } };
                        returnFilterExpressions = JsonConvert.SerializeObject(CustomFilterObject);
                        break;
                }
            }
            catch (Exception ex)
            {
            }
            return returnFilterExpressions;
        }

        /// <summary>
        /// Matches the measure name case-insensitively and ignoring surrounding whitespace across
        /// all measure groups of the cube. The formula key becomes the action and the metric code
        /// the referenced column; when nothing matches, both are empty strings in the output.
        /// </summary>
        public static string ConstructMeasureExpression(string MeasureName, TurniloConfigurationVM TurniloConfigObj, string DataCubeName)
        {
            string measureExpression = "";
            try
            {
                var Dims = TurniloConfigObj.dataCubes.Where(w => w.name == DataCubeName).FirstOrDefault();
                var DataCubeMeasures = Dims.measures;
                var AllCubeMeasures = DataCubeMeasures.SelectMany(sm => sm.measures).ToList();
                var Measure = AllCubeMeasures.Where(w => w.name.Trim().ToUpper() == MeasureName.Trim().ToUpper()).FirstOrDefault();

                string Formula = "";
                string MetricsCode = "";
                if (!Measure.IsNullOrEmpty())
                {
                    Formula = Measure.formulaKey.Trim();
                    MetricsCode = Measure.metricCode.Trim();
                }

                var MeasureExpression = new { action = Formula, operand = new { op = "ref", name = "main" }, expression = new { op = "ref", name = MetricsCode } };

                measureExpression = JsonConvert.SerializeObject(MeasureExpression);
            }
            catch (Exception ex)
            {
            }
            return measureExpression;
        }

        /// <summary>
        /// Chains one apply per measure, each wrapping the previous result and named after the
        /// measure. For measures A and B the result is apply(apply(FirstLayerExpression, A), B), so
        /// the last measure is outermost. An empty list returns an empty string.
        /// </summary>
        public static string ConstructFullMeasureExpression(List<string> MeasureList, string FirstLayerExpression, TurniloConfigurationVM TurniloConfigObj, string DataCubeName)
        {
            string returnExpression = "";
            try
            {
                string previousExpression = "";
                for (int i = 0; i < MeasureList.Count(); i++)
                {
                    var ThisMeasureExpression = ConstructMeasureExpression(MeasureList[i], TurniloConfigObj, DataCubeName);
                    if (i == 0)
                    {
                        previousExpression = ApplyExpression(FirstLayerExpression, ThisMeasureExpression, MeasureList[i]);
                    }
                    else
                    {
                        previousExpression = ApplyExpression(previousExpression, ThisMeasureExpression, MeasureList[i]);
                    }
                }
                returnExpression = previousExpression;
            }
            catch (Exception ex)
            {

            }
            return returnExpression;
        }

        /// <summary>
        /// Builds a split over "main" for the dimension with the given title. Time dimensions
        /// bucket their column by TimeGranularity and split on the dimension name; other dimensions
        /// split on the Druid column, through a lookup fallback when a lookup key exists. All
        /// measures are then applied and the result is sorted ascending by that same split key.
        /// </summary>
        public static string ConstructSplitExpression(string SplitName, List<string> MeasureList, TurniloConfigurationVM TurniloConfigObj, string DataCubeName, string TimeGranularity = "")
        {
            string SplitExpression = "";
            try
            {
                var Dims = TurniloConfigObj.dataCubes.Where(w => w.name == DataCubeName).FirstOrDefault();
                var DataCubeDimensions = Dims.dimensions;
                var Dim = DataCubeDimensions.Where(w => w.title == SplitName.Trim()).FirstOrDefault();

                string DimensionName = "";
                string DruidColumn = "";
                string LookUpKey = "";
                string DimensionKind = "";
                if (!Dim.IsNullOrEmpty())
                {
                    DimensionName = (!Dim.name.IsNullOrEmpty()) ? Dim.name.Trim() : "";
                    DruidColumn = (!Dim.druidColumn.IsNullOrEmpty()) ? Dim.druidColumn.Trim() : "";
                    LookUpKey = (!Dim.lookUpKey.IsNullOrEmpty()) ? Dim.lookUpKey.Trim() : "";
                    DimensionKind = (!Dim.kind.IsNullOrEmpty()) ? Dim.kind.Trim() : "";
                }

                dynamic Timebucket = new { };
                switch (DimensionKind.ToLower())
                {
                    case "time":
                        Timebucket = new { op = "timeBucket", operand = new { op = "ref", name = DruidColumn }, duration = TimeGranularity };
                        break;
                    default:
                        if (LookUpKey.IsNullOrEmpty())
                        {
                            Timebucket = new { op = "ref", name = DruidColumn };
                        }
                        else
                        {
                            //Actual String Name In LookUpKey
                            Timebucket = new { action = "fallback", operand = new { op = "lookup", operand = new { op = "ref", name = DruidColumn }, lookup = LookUpKey }, expression = new { op = "ref", name = DruidColumn } };
                        }
                        break;
                }

                var SplitName1Expression = new { action = "split", operand = new { op = "ref", name = "main" }, expression = (DimensionKind.ToLower() == "time") ? DimensionName : DruidColumn, segmentStream = Timebucket, name = "main" };
                var BeforeSortingTimeExpression = JsonConvert.SerializeObject(SplitName1Expression);
                var BeforeSortingTimeSplitExpressionForAllMeasure = ConstructFullMeasureExpression(MeasureList, BeforeSortingTimeExpression, TurniloConfigObj, DataCubeName);
                var SplitExpressionWithSorting = SortExpression(BeforeSortingTimeSplitExpressionForAllMeasure, (DimensionKind.ToLower() == "time") ? DimensionName : DruidColumn);
                SplitExpression = SplitExpressionWithSorting;
            }
            catch (Exception ex)
            {
            }
            return SplitExpression;
        }

        /// <summary>
        /// Builds splits from the last entry to the first, so earlier entries wrap later ones. For
        /// splits S0, S1, S2 the result is apply(SecondLayerExpression, apply(S0, apply(S1, S2))),
        /// each apply named "SPLIT". A single split is applied directly onto SecondLayerExpression,
        /// and an empty list returns an empty string.
        /// </summary>
        public static string ConstructFullSplitExpression(List<object> SplitList, List<string> MeasureList, string SecondLayerExpression, TurniloConfigurationVM TurniloConfigObj, string DataCubeName)
        {
            string returnSplitExpression = "";
            try
            {
                string previousSplitExpression = "";
                for (int i = (SplitList.Count() - 1); i >= 0; i--)
                {
                    string SplitName = "";
                    string TimeGranularity = "";
                    // String entries are split names. Other objects are round-tripped into a
                    // dictionary whose first key is the split name; entries of any other type code
                    // leave the name empty.
                    var thisType = SplitList[i].GetType();
                    switch (Type.GetTypeCode(thisType))
                    {
                        case TypeCode.String:
                            SplitName = SplitList[i].ToString();
                            break;

                        case TypeCode.Object:
                            var GetDictObj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(SplitList[i]));
                            SplitName = GetDictObj.Keys.First();

                            //DateTime
                            if (SplitName.ToLower() == "time")
                            {
                                // For a "time" key, compared case-insensitively, the value is the
                                // bucket duration passed on to ConstructSplitExpression.
                                TimeGranularity = GetDictObj[SplitName].ToString();
                            }
                            break;
                    }

                    string ThisSplitExpression = ConstructSplitExpression(SplitName, MeasureList, TurniloConfigObj, DataCubeName, TimeGranularity);

                    //First Iteration
                    if (i == SplitList.Count() - 1 && SplitList.Count() > 1)
                    {
                        previousSplitExpression = ThisSplitExpression;
                    }
                    else if (i == SplitList.Count() - 1 && SplitList.Count() == 1)
                    {
                        previousSplitExpression = ThisSplitExpression;
                        previousSplitExpression = ApplyExpression(SecondLayerExpression, previousSplitExpression, "SPLIT");
                    }
                    else if (i != 0 && i < SplitList.Count() - 1)
                    {
                        previousSplitExpression = ApplyExpression(ThisSplitExpression, previousSplitExpression, "SPLIT");
                    }
                    else
                    {
                        previousSplitExpression = ApplyExpression(ThisSplitExpression, previousSplitExpression, "SPLIT");
                        previousSplitExpression = ApplyExpression(SecondLayerExpression, previousSplitExpression, "SPLIT");
                    }
                }
                returnSplitExpression = previousSplitExpression;
            }
            catch (Exception ex)
            {

            }

            return returnSplitExpression;
        }

        /// <summary>
        /// Parses plywood results into flat rows
        /// </summary>
        /// <param name="DatasetToProcess">The plywood dataset to flatten</param>
        /// <param name="IncludeAttributeType">Whether to add the attribute type of each value</param>
        /// <returns></returns>
        public static List<object> FlattenPlywoodDataset(
            string prefix,
            string order,
            string nestingName,
            int nesting,
            ExpandoObject context,
            List<object> primaryFlatAttributes,
            List<object> secondaryFlatAttributes,
            Dictionary<string, bool> seenAttributes,
            List<object> flatData,
            PlywoodResultObj DatasetToProcess = null,
            bool IncludeAttributeType = false)
        {
            // Rows accumulate in the shared flatData list, which every recursive call receives. If
            // anything throws, this method returns the fresh empty list instead, though rows that
            // nested calls have already added to flatData stay there.
            List<object> returnfinalFlatData = new List<object>();
            try
            {
                List<object> datasetAttributes = new List<object>();
                // DATASET attributes are set aside for recursion. The bookkeeping for other
                // attributes runs only when seenAttributes already has entries; with an empty
                // dictionary, as GetPlywoodResponse passes, nothing is recorded and the primary
                // and secondary lists stay empty.
                DatasetToProcess.attributes.ForEach(thisAttribute =>
                {
                    if (thisAttribute.type.Trim() == "DATASET")
                    {
                        datasetAttributes.Add(thisAttribute);
                    }
                    else
                    {
                        var ThisPrefix = !prefix.IsNullOrEmpty() ? prefix : "";
                        string thisSeenAttributesKey = ThisPrefix + thisAttribute.name;
                        // When the dictionary is not empty, indexing a key it lacks throws
                        // KeyNotFoundException, which ends the whole call through the catch below.
                        if (seenAttributes.Count() > 0 && !seenAttributes[thisSeenAttributesKey].IsNullOrEmpty())
                        {
                            var tempPrimaryAndSecondary = new { name = thisSeenAttributesKey, type = thisAttribute.type };
                            if (!secondaryFlatAttributes.IsNullOrEmpty() || (!DatasetToProcess.keys.IsNullOrEmpty() && DatasetToProcess.keys.IndexOf(thisAttribute.name) > -1))
                            {
                                primaryFlatAttributes.Add(tempPrimaryAndSecondary);
                            }
                            else
                            {
                                secondaryFlatAttributes.Add(tempPrimaryAndSecondary);
                            }

                            // Sets the attribute as seen
                            seenAttributes[thisSeenAttributesKey] = true;
                        }
                    }
                });

                // One output row per data row, begun from a shallow copy of the parent row's
                // values so that children inherit every ancestor column.
                DatasetToProcess.data.ForEach(thisData =>
                {
                    // Starts from a copy of the context when one is supplied
                    ExpandoObject flatDatum = new ExpandoObject();
                    if (context != null)
                    {
                        foreach (var contextPair in (IDictionary<String, Object>)context)
                        {
                            ((IDictionary<String, Object>)flatDatum)[contextPair.Key] = contextPair.Value;
                        }
                    }

                    // Adds the nesting name to the flatDatum if a nestingName is supplied
                    if (!nestingName.IsNullOrEmpty())
                    {
                        ((IDictionary<String, Object>)flatDatum)[nestingName] = nesting;
                        ((IDictionary<String, Object>)flatDatum)[nestingName] = nesting;
                    }

                    // Iterates over properties in the dataset
                    bool isShow = false;
                    // A DATASET attribute with a non-null value marks the row as a parent and is
                    // not copied; a DATASET attribute with a null value is copied like an ordinary
                    // column.
                    foreach (var thisAttribute in DatasetToProcess.attributes)
                    {
                        if (thisData[thisAttribute.name] != null && thisAttribute.type.Trim().ToUpper() == "DATASET")
                        {
                            isShow = true;
                            continue;
                        }

                        // Adds the attribute to the datum object if it is not a dataset, prefixed
                        // by the datasets prefix from above if appropriate
                        var thisPrefix = !prefix.IsNullOrEmpty() ? prefix : "";
                        // Copied columns overwrite inherited ones of the same name, so a child
                        // value replaces its parent's in the flattened row.
                        var thisPropertyName = thisPrefix + thisAttribute.name;
                        ((IDictionary<String, Object>)flatDatum)[thisPropertyName] = thisData[thisAttribute.name];

                        // If the attribute type should be included, as defined initially with a substring
                        if (IncludeAttributeType)
                        {
                            // The "_Type" key uses the bare attribute name, without the prefix.
                            var thisPropertyTypeName = thisAttribute.name + "_Type";
                            ((IDictionary<String, Object>)flatDatum)[thisPropertyTypeName] = thisAttribute.type;
                        }
                    }

                    // Parent rows are added only for "preorder" or "postorder"; with any other
                    // order, including null, only rows without child datasets are emitted.
                    if (isShow)
                    {
                        // If the order defined to return is pre-order (top-down)
                        // We add the data at the top before iterating through the datasets
                        if (order == "preorder")
                        {
                            flatData.Add(flatDatum);
                        }

                        datasetAttributes.ForEach((dynamic thisDatasetAttribute) =>
                        {
                            // The prefix grows only when one is already non-empty, so a top-level
                            // call with a null prefix leaves all nested column names unprefixed.
                            var ThisPrefix = "";
                            if (!prefix.IsNullOrEmpty())
                            {
                                ThisPrefix = prefix + thisDatasetAttribute.name + '.';
                            }

                            var DatasetData = thisData[thisDatasetAttribute.name];

                            if (DatasetData != null)
                            {
                                if (thisDatasetAttribute.type != null && thisDatasetAttribute.type != "" && thisDatasetAttribute.type == "DATASET")
                                {
                                    // Child datasets are round-tripped through JSON to get a typed
                                    // PlywoodResultObj; the recursion's return value is not needed
                                    // because it appends to the same flatData list.
                                    PlywoodResultObj ConvertedDataset = JsonConvert.DeserializeObject<PlywoodResultObj>(JsonConvert.SerializeObject(DatasetData));
                                    // Recursively processes the child datasets, supplying a nesting of one
                                    // higher than the processing level, and passing the flatDatum as a basis
                                    FlattenPlywoodDataset(
                                        ThisPrefix,
                                        order,
                                        nestingName,
                                        nesting + 1,
                                        flatDatum,
                                        primaryFlatAttributes,
                                        secondaryFlatAttributes,
                                        seenAttributes,
                                        flatData,
                                        ConvertedDataset,
                                        IncludeAttributeType
                                        );
                                }
                            }
                        });

                        // If the order defined to return is post-order (end-point)
                        // We add the data at the end after iterating through the datasets
                        if (order == "postorder")
                        {
                            flatData.Add(flatDatum);
                        }
                    }
                    else
                    {
                        // Rows with no nested dataset are leaves and are always added, whatever
                        // the order.
                        flatData.Add(flatDatum);
                    }

                });

                // Recursive calls return this same list, so the top-level caller receives every
                // row added at all depths.
                returnfinalFlatData = flatData;
            }
            catch (Exception ex)
            {

            }
            var returnData = returnfinalFlatData;
            return returnData;
        }
    }
}
