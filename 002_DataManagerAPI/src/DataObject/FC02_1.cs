/*
 * Loads the FC02_1 metric for a request payload into Data. It picks the data source from the first
 * filled dimension list, checked in the order Company, BranchGroup, Branch, AreaGroup, Area.
 * Company, Branch and Area requests go as a JSON query through dbiPlywood and are mapped by
 * MapPlywoodData. BranchGroup and AreaGroup requests run as Druid SQL, one query per group against
 * the site-area-1m-data table. After a group path, a second Druid query wraps the last per-group
 * query as a subquery over every selected group's ids and applies each requested aggregation mode.
 * The local flag records which path ran, so only the group paths reach that second query.
 */
using DataManagerAPI.EnumItem;
using System.Collections.Generic;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using DataManagerAPI.ViewModels.DataObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataManagerAPI.DataObject
{
    public class FC02_1 : FC
    {

        public override MetricGroup? MetricGrouping =>MetricGroup.TORTELIO_KPI_Metric;

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s.
        /// </summary>
        private static string SqlText(object value) => Convert.ToString(value)?.Replace("'", "''");

        /// <summary>
        /// Accepts a name only if it is non-empty and made of letters, digits and underscores, so
        /// it can be spliced unquoted into SQL as a function name; anything else, such as "SUM)" or
        /// "AVG x", throws "Invalid aggregation mode".
        /// </summary>
        private static string SqlFunctionName(string value) =>
            !string.IsNullOrEmpty(value) && value.All(c => char.IsLetterOrDigit(c) || c == '_')
                ? value
                : throw new Exception("Invalid aggregation mode");

        /// <summary>
        /// Only the first filled dimension list is used, even if several are filled. The JSON paths
        /// need Time.Start and Time.End to parse as dates and MetricCodes to hold an FC02_1 entry.
        /// </summary>
        public override void pullData(ObjectPayload payload,AccessToken token)
        {
            QueryResultVM query;
            List<SiteArea1mData> returnData = new List<SiteArea1mData>();
            string selectPart = "";
            string fromPart = "";
            string wherePart = "";
            string groupPart = "";
            string dimensionPart = "";
            string dimensionSelectPart = "";
            string startDate;
            string endDate;
            // Stays true only on the BranchGroup and AreaGroup paths; the JSON paths clear it so
            // the aggregate query at the end is skipped.
            bool flag = true;
            // Accumulates branch or area ids across all groups so the final aggregate query can
            // filter on all of them at once.
            List<string> allGroupIds = new List<string>();
            string aggregateDimensionPart = "";
               
            if (payload.Dimension.Company != null && payload.Dimension.Company.Count() > 0)
            {
                // Split names chosen in the payload, in the fixed order Area, Branch, Company,
                // sent as the query's split dimensions.
                List<string> splitList = new List<string>();
                if (payload.Split.Area)
                   splitList.Add("Area");
                if (payload.Split.Branch)
                    splitList.Add("Branch");
                if (payload.Split.Company)
                    splitList.Add("Company");
                // Reformats start and end as yyyy-MM-dd HH:mm; the quoted literals keep the
                // separators fixed whatever the current culture. A value Convert.ToDateTime cannot
                // parse throws FormatException.
                startDate = Convert.ToDateTime(payload.Time.Start).ToString("yyyy'-'MM'-'dd' 'HH':'mm");
                endDate = Convert.ToDateTime(payload.Time.End).ToString("yyyy'-'MM'-'dd' 'HH':'mm");


                // Metrics takes the AggregationMode list of the first FC02_1 entry and title-cases
                // each mode after the prefix, e.g. SUM becomes FC02_1_Sum; with no FC02_1 entry
                // the [0] index throws. Json.NET adds each element of an enumerable separately, so
                // Splits holds the split names followed by a Time object with an ISO 8601 duration
                // (daily gives P1D). An unknown resolution throws "Invalid timeResolution".
                JObject json = new JObject
                                {
                                    { "StartDate", startDate },{ "EndDate",endDate},
                                        { "Metrics",new JArray() { payload.MetricCodes.Where(w=>w.MetricCode=="FC02_1").Select(s=>s.AggregationMode).ToList()[0].Select(t=>"FC02_1_"+t[0].ToString()+t.Substring(1,t.Count()-1).ToLower()).ToList()} },
                                        { "Splits",new JArray() {splitList,
                                            new JObject
                                            {

                                                {"Time",payload.Split.TimeResolution.ToLower()=="yearly"?"P1Y":
                                                payload.Split.TimeResolution.ToLower()=="monthly"?"P1M":
                                                payload.Split.TimeResolution.ToLower()=="weekly"?"P7D":
                                                payload.Split.TimeResolution.ToLower()=="daily"?"P1D":
                                                payload.Split.TimeResolution.ToLower()=="hourly"?"PT1H":
                                                payload.Split.TimeResolution.ToLower()=="minutely"?"PT1M":throw new Exception("Invalid timeResolution")}
                                            }} },
                                        { "FilterObject",new JObject{ {"Company",new JArray() { payload.Dimension.Company }}  } }
                                    };
                
                var queryJson = json;
                // The serialized JSON travels as QueryPayload with type "area"; the Branch and
                // Area paths send the same shape and differ only in the filter key.
                ExportAPIPayload exportPayload = new ExportAPIPayload()
                {
                    Type = "area",
                    QueryPayload = JsonConvert.SerializeObject(queryJson),
                };            
                query = dbiPlywood.PlywoodQueryData(exportPayload, token);
                // An unsuccessful Plywood result adds no rows and throws nothing, unlike the Druid
                // paths below.
                if (query.IsSuccessful)
                {
                    var results = MapPlywoodData(query.ResultData);
                    returnData.AddRange(results);
                }
                flag = false;
            }
            else if (payload.Dimension.BranchGroup != null && payload.Dimension.BranchGroup.Count() > 0)
            {
                // The DATE_TRUNC unit comes from the resolution: "daily" first becomes "day", then
                // every "ly" is removed, so "monthly" gives "month" and "hourly" gives "hour". The
                // inner column FC02_1_SUM is what the final aggregate query reads.
                selectPart = "SELECT DATE_TRUNC('" + SqlText(payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "")) + "',__time) as DateTime,SUM(FC02_1) as FC02_1_SUM ";
                fromPart = "FROM \"site-area-1m-data\" ";
                // Both bounds are inclusive and use the raw Time strings with quotes doubled, not
                // the reformatted dates of the JSON paths.
                wherePart = "WHERE __time >= '" + SqlText(payload.Time.Start) + "' and __time <= '" + SqlText(payload.Time.End) + "' ";
                groupPart = "GROUP BY 1";
                foreach (var group in payload.Dimension.BranchGroup)
                {
                    List<long> branchIDList = new List<long>();
                    using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
                    {
                        // Reads the branch ids linked to this site group; Convert.ToInt64 throws
                        // if the group id is not numeric. The context is disposed as soon as the
                        // list is read.
                        branchIDList = context.SiteGroupLinks.Where(w => w.SiteGroupId == Convert.ToInt64(group)).Select(s => s.BranchId).ToList();
                    }
                    var ids = string.Join(',', branchIDList);
                    allGroupIds.AddRange(branchIDList.Select(b => b.ToString()));
                    // Rebuilt on each pass from the running total, so after the loop it lists the
                    // ids of every group, while dimensionPart below covers only the current group.
                    aggregateDimensionPart = "AND BranchId in (" + string.Join(',', allGroupIds) + ") ";

                    dimensionPart = "AND BranchId in (" + ids + ") ";
                    // With a branch split, rows are grouped per branch and carry the name from the
                    // branch_name lookup; dimensionSelectPart also tells the final query which
                    // column to group by.
                    if(payload.Split.Branch)
                    {
                        selectPart = "SELECT DATE_TRUNC('" + SqlText(payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "")) + "',__time) as DateTime,LOOKUP(BranchId,'branch_name') as BranchName, BranchId ,SUM(FC02_1) as FC02_1_SUM ";
                        groupPart = "GROUP BY 1,BranchId";
                        dimensionSelectPart = "BranchId";
                    }
                    var dbiDruidConnection = new dbiDruid();

                    query = dbiDruidConnection.QueryData(selectPart + fromPart + wherePart + dimensionPart + groupPart);
                    if (query.IsSuccessful)
                    {
                        var result = JsonConvert.DeserializeObject<List<SiteArea1mData>>(query.ResultData);
                        // Without a branch split each row is a group total, so it is tagged with
                        // the group id, which must parse as an int.
                        if (payload.Split.Branch==false)
                        {
                            foreach(var r in result)
                            {
                                r.BranchGroupId = Convert.ToInt32(group);
                            }
                        }
                        returnData.AddRange(result);
                    }
                    else
                    {
                        // A failed query stops the whole pull, discarding rows gathered so far,
                        // with the database message or a generic one.
                        if (query.ErrorMessage != "")
                            throw new Exception(query.ErrorMessage);
                        else
                            throw new Exception("Invalid SQL Query");
                    }
                }
            }
            else if (payload.Dimension.Branch != null && payload.Dimension.Branch.Count() > 0)
            {

                List<string> splitList = new List<string>();
                if (payload.Split.Area)
                    splitList.Add("Area");
                if (payload.Split.Branch)
                    splitList.Add("Branch");
                if (payload.Split.Company)
                    splitList.Add("Company");
                startDate = Convert.ToDateTime(payload.Time.Start).ToString("yyyy'-'MM'-'dd' 'HH':'mm");
                endDate = Convert.ToDateTime(payload.Time.End).ToString("yyyy'-'MM'-'dd' 'HH':'mm");


                // Same request as the Company path, with the filter keyed on BranchId.
                JObject json = new JObject
                                {
                                    { "StartDate", startDate },{ "EndDate",endDate},
                                        { "Metrics",new JArray() { payload.MetricCodes.Where(w=>w.MetricCode=="FC02_1").Select(s=>s.AggregationMode).ToList()[0].Select(t=>"FC02_1_"+t[0].ToString()+t.Substring(1,t.Count()-1).ToLower()).ToList()} },
                                        { "Splits",new JArray() {splitList,
                                            new JObject
                                            {

                                                {"Time",payload.Split.TimeResolution.ToLower()=="yearly"?"P1Y":
                                                payload.Split.TimeResolution.ToLower()=="monthly"?"P1M":
                                                payload.Split.TimeResolution.ToLower()=="weekly"?"P7D":
                                                payload.Split.TimeResolution.ToLower()=="daily"?"P1D":
                                                payload.Split.TimeResolution.ToLower()=="hourly"?"PT1H":
                                                payload.Split.TimeResolution.ToLower()=="minutely"?"PT1M":throw new Exception("Invalid timeResolution")}
                                            }} },
                                        { "FilterObject",new JObject{ {"BranchId",new JArray() { payload.Dimension.Branch }}  } }
                                    };

                var queryJson = json;
                ExportAPIPayload exportPayload = new ExportAPIPayload()
                {
                    Type = "area",
                    QueryPayload = JsonConvert.SerializeObject(queryJson),
                };
                query = dbiPlywood.PlywoodQueryData(exportPayload, token);
                if (query.IsSuccessful)
                {
                    var results = MapPlywoodData(query.ResultData);
                    returnData.AddRange(results);
                }
                flag = false;
            }
            else if (payload.Dimension.AreaGroup != null && payload.Dimension.AreaGroup.Count() > 0)
            {
                selectPart = "SELECT DATE_TRUNC('" + SqlText(payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "")) + "',__time) as DateTime, SUM(FC02_1) as FC02_1_SUM ";
                fromPart = "FROM \"site-area-1m-data\" ";
                wherePart = "WHERE __time >= '" + SqlText(payload.Time.Start) + "' and __time <= '" + SqlText(payload.Time.End) + "' ";
                groupPart = "GROUP BY 1";
                // One connection is reused for every area group.
                var dbiDruidConnection = new dbiDruid();
                foreach (var group in payload.Dimension.AreaGroup)
                {
                    //Hardcoded
                    List<int> areaIDList = new List<int>();
                    // Group "1" maps to areas 140 and 142 and group "2" to 151 and 153; any other
                    // group id leaves the list empty.
                    if(group=="1")
                    {
                        areaIDList.AddRange(new int[] { 140,142 });
                    }
                    else if (group == "2")
                    {
                        areaIDList.AddRange(new int[] { 151, 153 });
                    }
                    var ids = string.Join(',', areaIDList);
                    allGroupIds.AddRange(areaIDList.Select(a => a.ToString()));
                    aggregateDimensionPart = "AND AreaId in (" + string.Join(',', allGroupIds) + ") ";

                    dimensionPart = "AND AreaId in (" + ids + ") ";
                    if (payload.Split.Area)
                    {
                        selectPart = "SELECT DATE_TRUNC('" + SqlText(payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "")) + "',__time) as DateTime,LOOKUP(AreaId,'area_name') as AreaName, AreaId ,SUM(FC02_1) as FC02_1_SUM ";
                        groupPart = "GROUP BY 1,AreaId";
                        dimensionSelectPart = "AreaId";
                    }


                    query = dbiDruidConnection.QueryData(selectPart + fromPart + wherePart + dimensionPart + groupPart);
                    if (query.IsSuccessful)
                    {
                        var result = JsonConvert.DeserializeObject<List<SiteArea1mData>>(query.ResultData);
                        // Without an area split each row is a group total and is tagged with the
                        // area group id, which must parse as an int.
                        if (payload.Split.Area == false)
                        {
                            foreach (var r in result)
                            {
                                r.AreaGroupId = Convert.ToInt32(group);
                            }
                        }
                        returnData.AddRange(result);
                        
                    }
                    else
                    {
                        if (query.ErrorMessage != "")
                            throw new Exception(query.ErrorMessage);
                        else
                            throw new Exception("Invalid SQL Query");
                    }
                }
            }
            else if(payload.Dimension.Area != null && payload.Dimension.Area.Count() > 0)
            {
                List<string> splitList = new List<string>();
                if (payload.Split.Area)
                    splitList.Add("Area");
                if (payload.Split.Branch)
                    splitList.Add("Branch");
                if (payload.Split.Company)
                    splitList.Add("Company");
                startDate = Convert.ToDateTime(payload.Time.Start).ToString("yyyy'-'MM'-'dd' 'HH':'mm");
                endDate = Convert.ToDateTime(payload.Time.End).ToString("yyyy'-'MM'-'dd' 'HH':'mm");


                // Same request as the Company path, filtered by AreaId; here hourly is sent as
                // PT60M rather than PT1H, which is an equal duration.
                JObject json = new JObject
                                {
                                    { "StartDate", startDate },{ "EndDate",endDate},
                                        { "Metrics",new JArray() { payload.MetricCodes.Where(w=>w.MetricCode=="FC02_1").Select(s=>s.AggregationMode).ToList()[0].Select(t=>"FC02_1_"+t[0].ToString()+t.Substring(1,t.Count()-1).ToLower()).ToList()} },
                                        { "Splits",new JArray() {splitList,
                                            new JObject
                                            {

                                                {"Time",payload.Split.TimeResolution.ToLower()=="yearly"?"P1Y":
                                                payload.Split.TimeResolution.ToLower()=="monthly"?"P1M":
                                                payload.Split.TimeResolution.ToLower()=="weekly"?"P7D":
                                                payload.Split.TimeResolution.ToLower()=="daily"?"P1D":
                                                payload.Split.TimeResolution.ToLower()=="hourly"?"PT60M":
                                                payload.Split.TimeResolution.ToLower()=="minutely"?"PT1M":throw new Exception("Invalid timeResolution")}
                                            }} },
                                        { "FilterObject",new JObject{ {"AreaId",new JArray() { payload.Dimension.Area }}  } }
                                    };

                var queryJson = json;
                ExportAPIPayload exportPayload = new ExportAPIPayload()
                {
                    Type = "area",
                    QueryPayload = JsonConvert.SerializeObject(queryJson),
                };
                query = dbiPlywood.PlywoodQueryData(exportPayload, token);
                if (query.IsSuccessful)
                {
                    var results = MapPlywoodData(query.ResultData);
                    returnData.AddRange(results);
                }
                flag = false;
            }
            else
            {
                // Reached when every dimension list is null or empty.
                throw new Exception("Empty Comapany/Site/AreaGroup/Area");
            }

                        
            if(flag)
            {

                // Maps the split column set in the group loop to its lookup name and output
                // column, e.g. BranchId gives 'branch_name' and BranchName; with no split both
                // stay empty.
                string dimSelect = dimensionSelectPart == "CompanyId" ? "'company_name'" : dimensionSelectPart == "BranchId" ? "'branch_name'" : dimensionSelectPart == "AreaId" ? "'area_name'" : "";
                string dimColumnName = dimensionSelectPart == "CompanyId" ? "CompanyName" : dimensionSelectPart == "BranchId" ? "BranchName" : dimensionSelectPart == "AreaId" ? "AreaName" : "";


                string metricSelect = "SELECT ";
                string mSelect = "";
                // Closes the subquery that "FROM (" opens further down.
                groupPart = groupPart + ")";
                // With any split, the outer query groups again by the same id column and names
                // each row through LOOKUP, e.g. the tail becomes GROUP BY 1,BranchId)group by
                // BranchId.
                if (payload.Split.Company == true || payload.Split.Branch == true || payload.Split.Area == true)
                {
                    metricSelect = "SELECT LOOKUP(" + dimensionSelectPart + "," + dimSelect + ") as " + dimColumnName + ",";
                    groupPart = groupPart + "group by ";
                    groupPart += dimensionSelectPart;
                }


                // Runs one aggregate query per FC02_1 entry in MetricCodes; other metric codes are
                // skipped here.
                foreach (var metric in payload.MetricCodes)
                {
                    if (metric.MetricCode == "FC02_1")
                    {
                        // Each aggregation mode becomes one outer column over the inner sum; modes
                        // SUM and MAX give "SUM(FC02_1_SUM) as FC02_1_SUM ,MAX(FC02_1_SUM) as
                        // FC02_1_MAX ". SqlFunctionName rejects any mode that is not a plain
                        // identifier.
                        mSelect = string.Join(',', metric.AggregationMode.Select(d=>"{0}({1}_SUM) as {1}_{0} ".Replace("{0}", SqlFunctionName(d)).Replace("{1}", "FC02_1")));
                        
                        metricSelect = metricSelect + mSelect + "FROM (";


                        DataManagerAPI.Databases.dbiDruid dbiDruidConnection = new DataManagerAPI.Databases.dbiDruid();
                        // selectPart and groupPart still hold the values set in the last pass of
                        // the group loop above; aggregateDimensionPart covers every selected
                        // group's ids.
                        query = dbiDruidConnection.QueryData(metricSelect + selectPart + fromPart + wherePart + aggregateDimensionPart + groupPart);
                        // Aggregate rows are appended after the per-group rows, so Data holds both
                        // kinds together.
                        if (query.IsSuccessful)
                        {
                            var result = JsonConvert.DeserializeObject<List<SiteArea1mData>>(query.ResultData);
                            returnData.AddRange(result);
                        }
                        else
                        {
                            if (query.ErrorMessage != "")
                                throw new Exception(query.ErrorMessage);
                            else
                                throw new Exception("Invalid SQL Query");
                        }
                    }
                }
            }

            // Assigned only after every query has succeeded; an exception anywhere above leaves
            // Data as it was.
            Data = returnData;
        }

    }

    /// <summary>
    /// Pairs a column name with a typed list held by each subclass; outputData is each type's way
    /// of rendering that list.
    /// </summary>
    public abstract class FlatDataInterface
    {
        public string DataColumnName { get; set; }

        public FlatDataInterface(string columnName) => DataColumnName = columnName;
                
        public abstract string outputData();
    }
    /// <summary>
    /// Holds integers; data starts null, so outputData throws NullReferenceException until data is
    /// set.
    /// </summary>
    public class FlatInteger: FlatDataInterface
    {
        public FlatInteger(string columnName) : base(columnName) => DataColumnName = columnName;

        public List<int> data { get; set; }

        public override string outputData()
        {
            return data.ToString();
        }
    }
    /// <summary>
    /// Same shape as FlatInteger, holding strings.
    /// </summary>
    public class FlatString : FlatDataInterface
    {
        public FlatString(string columnName) : base(columnName) => DataColumnName = columnName;

        public List<string> data { get; set; }

        public override string outputData()
        {
            return data.ToString();
        }
    }
    /// <summary>
    /// Same shape as FlatInteger, holding DateTime values.
    /// </summary>
    public class FlatDateTime : FlatDataInterface
    {
        public FlatDateTime(string columnName) : base(columnName) => DataColumnName = columnName;
        public List<DateTime> data { get; set; }

        public override string outputData()
        {
            return data.ToString();
        }
    }


}
