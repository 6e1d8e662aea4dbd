/*
 * Fetches FC01_1 metric rows for whichever dimension the payload selects and stores them in Data.
 * Company, Branch and Area selections are sent as one JSON query through dbiPlywood, and
 * MapPlywoodData turns the result into rows. BranchGroup and AreaGroup selections instead build
 * Druid SQL over the "site-area-1m-data" table and run one query per group. The dimensions are
 * tested in a fixed order (Company, BranchGroup, Branch, AreaGroup, Area), so only the first
 * non-empty one is used, and a payload with none throws. After either group path, a final Druid
 * query aggregates across all the groups and appends its rows after the per-group rows.
 */
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;
using DataManagerAPI.ViewModels.DataObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.DataObject
{
    /// <summary>
    /// Metric handler for FC01_1. pullData fills Data, and MetricGrouping reports the metric group
    /// this handler belongs to.
    /// </summary>
    public class FC01_1 : FC
    {
        public override MetricGroup? MetricGrouping { get { return MetricGroup.TORTELIO_KPI_Metric; } }

        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal by doubling each quote, so
        /// O'Neil becomes O''Neil. A null value becomes an empty string, and the caller still
        /// writes the surrounding quotes.
        /// </summary>
        private static string SqlLiteral(object value)
        {
            return (Convert.ToString(value) ?? "").Replace("'", "''");
        }

        public override void pullData(ObjectPayload payload, AccessToken token)
        {
            QueryResultVM dList;
            List<SiteArea1mData> rawData = new List<SiteArea1mData>();

            // SQL fragments built by the group paths and reused by the aggregate query after the
            // branches. They stay empty on the Plywood paths.
            var select = "";
            var from = "";
            var where = "";
            var groupby = "";
            var wherept2 = "";
            var groupbygroup = "";
            // Collects the ids of every group so wherept2 can be rebuilt for the aggregate query
            // to cover all groups at once.
            var aggregateIds = new List<string>();
            // Set to false by each Plywood path, so the aggregate Druid query runs only after a
            // BranchGroup or AreaGroup path.
            var commonData = true;

            if (payload.Dimension.Company != null && payload.Dimension.Company.Count() > 0)
            {
                // Split flags become Plywood split names, added in the order Area, Branch,
                // Company. With no flag set, only the time split is sent.
                List<string> objectList = new List<string>();
                if (payload.Split.Area) objectList.Add("Area");
                if (payload.Split.Branch) objectList.Add("Branch");
                if (payload.Split.Company) objectList.Add("Company");


                // Start and End are reformatted as yyyy-MM-dd HH:mm. Metrics takes the aggregation
                // modes of the first FC01_1 entry in MetricCodes and title-cases each one, so SUM
                // becomes FC01_1_Sum. With no FC01_1 entry the [0] index throws, and an empty mode
                // string fails on t[0]. The resolution maps to an ISO 8601 duration, for example
                // daily to P1D, and any other value throws. A list in a JArray initializer is
                // added item by item, so Splits reads like ["Branch", {"Time":"P1D"}].
                JObject queryPayload = new JObject()
                {
                    {"StartDate",  Convert.ToDateTime(payload.Time.Start).ToString("yyyy'-'MM'-'dd' 'HH':'mm")},
                    {"EndDate", Convert.ToDateTime(payload.Time.End).ToString("yyyy'-'MM'-'dd' 'HH':'mm")},
                    {
                        "Metrics" , new JArray
                                    {
                                        payload.MetricCodes.Where(w=>w.MetricCode == "FC01_1").Select(s=>s.AggregationMode).ToList()[0].Select(t=> "FC01_1_" + t[0].ToString() + t.Substring(1, t.Count()-1).ToLower() ).ToList()
                                    }
                    },
                    {
                        "Splits" , new JArray  //Time Split Object
                        {
                            objectList
                            ,
                            new JObject
                            {
                                {"Time",
                                    payload.Split.TimeResolution.ToLower() == "yearly" ? "P1Y"
                                    : payload.Split.TimeResolution.ToLower() == "monthly" ? "P1M"
                                    : payload.Split.TimeResolution.ToLower() == "weekly" ? "P7D"
                                    : payload.Split.TimeResolution.ToLower() == "daily" ? "P1D"
                                    : payload.Split.TimeResolution.ToLower() == "hourly" ? "PT1H"
                                    : payload.Split.TimeResolution.ToLower() == "minutely" ? "PT1M"
                                    : throw new Exception("Invalid timeResolution")
                                    }
                            }
                        }
                    },
                    {"FilterObject",
                        new JObject
                        {
                            {"Company", new JArray{payload.Dimension.Company}}
                        }
                    }
                };

                // The JSON goes as a string inside an ExportAPIPayload of type area, sent with the
                // caller's token.
                ExportAPIPayload queryPayload1 = new ExportAPIPayload { Type = "area", QueryPayload = JsonConvert.SerializeObject(queryPayload) };

                dList = dbiPlywood.PlywoodQueryData(queryPayload1, token);

                // A failed Plywood query adds no rows and throws nothing, whereas the Druid paths
                // throw on failure.
                if (dList.IsSuccessful)
                {
                    List<SiteArea1mData> temp = MapPlywoodData(dList.ResultData);
                    rawData.AddRange(temp);
                }

                commonData = false;
            }
            else if (payload.Dimension.BranchGroup != null && payload.Dimension.BranchGroup.Count() > 0)
            {
                // The DATE_TRUNC unit comes from the resolution. daily is rewritten to day first,
                // because removing ly would leave dai. After that, yearly becomes year, weekly
                // becomes week and minutely becomes minute. The time range is inclusive at both
                // ends.
                select = "SELECT DATE_TRUNC('" + payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "").Replace("'", "''") + "',__time) as DateTime,SUM(FC01_1) as FC01_1_SUM ";
                from = "FROM \"site-area-1m-data\" ";
                where = "WHERE __time >= '" + SqlLiteral(payload.Time.Start) + "' and __time <= '" + SqlLiteral(payload.Time.End) + "' ";
                groupby = "GROUP BY 1";
                // select and groupby are overwritten on each pass, so the later aggregate query
                // uses those from the last group, filtered on the branch ids of every group.
                foreach (var group in payload.Dimension.BranchGroup)
                {
                    List<long> BranchIds = new List<long>();
                    // The group's branch ids come from SiteGroupLinks, matched on SiteGroupId,
                    // with the group string converted to a long.
                    using (RetailCamControlPanelContext rc = new RetailCamControlPanelContext())
                        BranchIds = rc.SiteGroupLinks.Where(w=>w.SiteGroupId == Convert.ToInt64(group)).Select(s=>s.BranchId).ToList();

                    var BranchString = string.Join(',', BranchIds);

                    // Restricts this group's query to its own branches. For example, ids 5 and 7
                    // give AND BranchId in (5,7).
                    wherept2 = "AND BranchId in (" + BranchString + ") ";
                    aggregateIds.AddRange(BranchIds.Select(s => s.ToString()));

                    // With a branch split, each row is one branch per time bucket, with its name
                    // looked up from branch_name, and the aggregate query later groups by
                    // BranchId.
                    if (payload.Split.Branch)  //split by Branch
                    {
                        select = "SELECT DATE_TRUNC('" + payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "").Replace("'", "''") + "',__time) as DateTime,LOOKUP(BranchId,'branch_name') as BranchName,BranchId,SUM(FC01_1) as FC01_1_SUM ";
                        groupby = "GROUP BY 1,BranchId";
                        groupbygroup = "BranchId";
                    }

                    dbiDruid druid = new dbiDruid();

                    dList = druid.QueryData(select + from + where + wherept2 + groupby);

                    if (dList.IsSuccessful)
                    {
                        // Rows are read from the JSON result by the column aliases in select, such
                        // as DateTime and FC01_1_SUM.
                        List<SiteArea1mData> temp = JsonConvert.DeserializeObject<List<SiteArea1mData>>(dList.ResultData);

                        // Without a branch split, each row is a total for the group, so it is
                        // tagged with the group id to keep the groups apart in rawData.
                        if (!payload.Split.Branch)//group by branch, not need to split by branch
                        {
                            foreach (var item in temp)
                            {
                                item.BranchGroupId = Convert.ToInt32(group);
                            }
                        }

                        rawData.AddRange(temp);
                    }
                    else
                    {
                        // A failure aborts the whole pull. It throws the reported message when
                        // there is one, or a generic message otherwise.
                        if (dList.ErrorMessage != "")
                            throw new Exception(dList.ErrorMessage);
                        throw new Exception("Invalid SQL Query");
                    }


                }
                // Rebuilt from the ids of every group. For example, one group with 5 and 7 and
                // another with 9 give AND BranchId in (5,7,9).
                wherept2 = "AND BranchId in (" + string.Join(',', aggregateIds) + ") ";
            }
            else if (payload.Dimension.Branch != null && payload.Dimension.Branch.Count() > 0)
            {

                // Same JSON query shape as the Company path, but filtered on the branch ids
                // instead of the company.
                List<string> objectList = new List<string>();
                if (payload.Split.Area) objectList.Add("Area");
                if (payload.Split.Branch) objectList.Add("Branch");
                if (payload.Split.Company) objectList.Add("Company");


                JObject queryPayload = new JObject()
                {
                    {"StartDate",  Convert.ToDateTime(payload.Time.Start).ToString("yyyy'-'MM'-'dd' 'HH':'mm")},
                    {"EndDate", Convert.ToDateTime(payload.Time.End).ToString("yyyy'-'MM'-'dd' 'HH':'mm")},
                    {
                        "Metrics" , new JArray
                                    {
                                        payload.MetricCodes.Where(w=>w.MetricCode == "FC01_1").Select(s=>s.AggregationMode).ToList()[0].Select(t=> "FC01_1_" + t[0].ToString() + t.Substring(1, t.Count()-1).ToLower() ).ToList()
                                    }
                    },
                    {
                        "Splits" , new JArray  //Time Split Object
                        {
                            objectList
                            ,
                            new JObject
                            {
                                {"Time",
                                    payload.Split.TimeResolution.ToLower() == "yearly" ? "P1Y"
                                    : payload.Split.TimeResolution.ToLower() == "monthly" ? "P1M"
                                    : payload.Split.TimeResolution.ToLower() == "weekly" ? "P7D"
                                    : payload.Split.TimeResolution.ToLower() == "daily" ? "P1D"
                                    : payload.Split.TimeResolution.ToLower() == "hourly" ? "PT1H"
                                    : payload.Split.TimeResolution.ToLower() == "minutely" ? "PT1M"
                                    : throw new Exception("Invalid timeResolution")
                                    }
                            }
                        }
                    },
                    {"FilterObject",
                        new JObject
                        {
                            {"BranchId", new JArray{payload.Dimension.Branch}}
                        }
                    }
                };

                ExportAPIPayload queryPayload1 = new ExportAPIPayload { Type = "area", QueryPayload = JsonConvert.SerializeObject(queryPayload) };

                dList = dbiPlywood.PlywoodQueryData(queryPayload1, token);

                if (dList.IsSuccessful)
                {
                    List<SiteArea1mData> temp = MapPlywoodData(dList.ResultData);
                    rawData.AddRange(temp);
                }

                commonData = false;
            }
            else if (payload.Dimension.AreaGroup != null && payload.Dimension.AreaGroup.Count() > 0)
            {
                // Same unit mapping and inclusive range as the BranchGroup path, here for area
                // groups.
                select = "SELECT DATE_TRUNC('" + payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "").Replace("'", "''") + "',__time) as DateTime, SUM(FC01_1) as FC01_1_SUM ";
                from = "FROM \"site-area-1m-data\" ";
                where = "WHERE __time >= '" + SqlLiteral(payload.Time.Start) + "' and __time <= '" + SqlLiteral(payload.Time.End) + "' ";
                groupby = "GROUP BY 1";
                // A single Druid client is created once and serves the query for every area group.
                dbiDruid druid = new dbiDruid();
                foreach (var group in payload.Dimension.AreaGroup)
                {
                    List<int> AreaGroupIds = new List<int>();
                    // Only the group ids "1" and "2" have area ids listed. Any other group adds no
                    // ids.
                    if (group == "1")
                    {
                        AreaGroupIds.AddRange(new int[] { 140, 142 });
                    }
                    else if (group == "2")
                    {
                        AreaGroupIds.AddRange(new int[] { 151, 153 });
                    }

                    var AreaGroupsString = string.Join(',', AreaGroupIds);

                    // For group "1", this gives AND AreaId in (140,142).
                    wherept2 = "AND AreaId in (" + AreaGroupsString + ") ";
                    aggregateIds.AddRange(AreaGroupIds.Select(s => s.ToString()));

                    // With an area split, each row is one area per time bucket, named through the
                    // area_name lookup, and the aggregate query later groups by AreaId.
                    if (payload.Split.Area)  //split by Area
                    {
                        select = "SELECT DATE_TRUNC('" + payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "").Replace("'", "''") + "',__time) as DateTime,LOOKUP(AreaId,'area_name') as AreaName,AreaId,SUM(FC01_1) as FC01_1_SUM ";
                        groupby = "GROUP BY 1,AreaId";
                        groupbygroup = "AreaId";
                    }

                    dList = druid.QueryData(select + from + where + wherept2 + groupby);

                    if (dList.IsSuccessful)
                    {
                        List<SiteArea1mData> temp = JsonConvert.DeserializeObject<List<SiteArea1mData>>(dList.ResultData);
                        // Without an area split, each row is a group total and is tagged with its
                        // area group id.
                        if (!payload.Split.Area)//group by area, not need to split by area
                        {
                            foreach (var item in temp)
                            {
                                item.AreaGroupId = Convert.ToInt32(group);
                            }
                        }
                        rawData.AddRange(temp);
                    }
                    else
                    {
                        // A failure aborts the whole pull, the same way as on the branch group
                        // path.
                        if (dList.ErrorMessage != "")
                            throw new Exception(dList.ErrorMessage);
                        throw new Exception("Invalid SQL Query");
                    }


                }
                // Covers every group's ids. For groups "1" and "2", this gives AND AreaId in
                // (140,142,151,153).
                wherept2 = "AND AreaId in (" + string.Join(',', aggregateIds) + ") ";
            }
            else if (payload.Dimension.Area != null && payload.Dimension.Area.Count() > 0)
            {
                List<string> objectList = new List<string>();
                if (payload.Split.Area) objectList.Add("Area");
                if (payload.Split.Branch) objectList.Add("Branch");
                if (payload.Split.Company) objectList.Add("Company");


                // Same as the Company path, but filtered on AreaId. Hourly is written PT60M here,
                // which spans the same hour as PT1H.
                JObject queryPayload = new JObject()
                {
                    {"StartDate",  Convert.ToDateTime(payload.Time.Start).ToString("yyyy'-'MM'-'dd' 'HH':'mm")},
                    {"EndDate", Convert.ToDateTime(payload.Time.End).ToString("yyyy'-'MM'-'dd' 'HH':'mm")},
                    {
                        "Metrics" , new JArray
                                    {
                                        payload.MetricCodes.Where(w=>w.MetricCode == "FC01_1").Select(s=>s.AggregationMode).ToList()[0].Select(t=> "FC01_1_" + t[0].ToString() + t.Substring(1, t.Count()-1).ToLower() ).ToList()
                                    }
                    },
                    {
                        "Splits" , new JArray  //Time Split Object
                        {
                            objectList
                            ,
                            new JObject
                            {
                                {"Time",
                                    payload.Split.TimeResolution.ToLower() == "yearly" ? "P1Y"
                                    : payload.Split.TimeResolution.ToLower() == "monthly" ? "P1M"
                                    : payload.Split.TimeResolution.ToLower() == "weekly" ? "P7D"
                                    : payload.Split.TimeResolution.ToLower() == "daily" ? "P1D"
                                    : payload.Split.TimeResolution.ToLower() == "hourly" ? "PT60M"
                                    : payload.Split.TimeResolution.ToLower() == "minutely" ? "PT1M"
                                    : throw new Exception("Invalid timeResolution")
                                    }
                            }
                        }
                    },
                    {"FilterObject",
                        new JObject
                        {
                            {"AreaId", new JArray{payload.Dimension.Area}}
                        }
                    }
                };

                ExportAPIPayload queryPayload1 = new ExportAPIPayload { Type = "area", QueryPayload = JsonConvert.SerializeObject(queryPayload) };

                dList = dbiPlywood.PlywoodQueryData(queryPayload1, token);

                if (dList.IsSuccessful)
                {
                    List<SiteArea1mData> temp = MapPlywoodData(dList.ResultData);
                    rawData.AddRange(temp);
                }

                commonData = false;
            }
            else
            {
                // Reached only when every dimension list is null or empty.
                throw new Exception("Empty Comapany/Site/AreaGroup/Area");
            }



            // Wraps the group query, filtered on the ids of every group, as a subquery and applies
            // each aggregation mode to its FC01_1_SUM column. These rows are added after the
            // per-group rows.
            if (commonData)//Common split not in Plywood
            {
                // Maps the split column to its lookup table and output name. An empty
                // groupbygroup, meaning no branch or area split, leaves both empty.
                var lookupDims = groupbygroup == "CompanyId" ? "'company_name'" : groupbygroup == "BranchId" ? "'branch_name'" : groupbygroup == "AreaId" ? "'area_name'" : "";
                var dimsName = groupbygroup == "CompanyId" ? "CompanyName" : groupbygroup == "BranchId" ? "BranchName" : groupbygroup == "AreaId" ? "AreaName" : "";
                var select1 = "SELECT ";
                var list = "";

                // Closes the subquery that FROM ( opens below. The outer query drops DateTime, so
                // with a split it returns one row per branch or area over the whole range. Without
                // a split it returns a single total row.
                groupby = groupby + ")";
                if (groupbygroup != "")
                {
                    select1 = "SELECT LOOKUP(" + groupbygroup + "," + lookupDims + ") as " + dimsName + ",";
                    groupby = groupby + "group by ";
                    groupby = groupby + groupbygroup;
                }
                foreach (var item in payload.MetricCodes)
                {
                    if (item.MetricCode == "FC01_1")
                    {
                        // Non-letters are stripped from each mode, and the result serves as both
                        // the SQL function and the column suffix. For example, SUM and AVG give
                        // SUM(FC01_1_SUM) as FC01_1_SUM , AVG(FC01_1_SUM) as FC01_1_AVG.
                        list = string.Join(',', item.AggregationMode.Select(d => new string(d.Where(char.IsLetter).ToArray())).Select(d => d + "(FC01_1_SUM) as FC01_1_" + d + " "));
                        select1 = select1 + list + "FROM (";

                        dbiDruid druid = new dbiDruid();

                        // For an area split, the full query reads SELECT
                        // LOOKUP(AreaId,'area_name') as AreaName,SUM(FC01_1_SUM) ... FROM (SELECT
                        // DATE_TRUNC(...) ... GROUP BY 1,AreaId)group by AreaId.
                        dList = druid.QueryData(select1 + select + from + where + wherept2 + groupby);

                        if (dList.IsSuccessful)
                        {
                            // Aggregate rows carry only the mode columns and the optional name, so
                            // they differ in shape from the per-group rows before them.
                            List<SiteArea1mData> list1 = JsonConvert.DeserializeObject<List<SiteArea1mData>>(dList.ResultData);

                            rawData.AddRange(list1);
                        }
                        else
                        {
                            // A failure of the aggregate query throws, just as the per-group
                            // queries do.
                            if (dList.ErrorMessage != "")
                                throw new Exception(dList.ErrorMessage);
                            throw new Exception("Invalid SQL Query");
                        }

                    }
                }
            }

            // Rows from whichever path ran, with the per-group rows first, become the object's
            // Data.
            Data = rawData;
        }
    }
}
