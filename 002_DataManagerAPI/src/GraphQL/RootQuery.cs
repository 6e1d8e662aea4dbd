/*
 * Defines the root query with three entry points. companies turns its arguments into a filter
 * entity and passes it to QueryDataService. deviceHealthCheck builds Druid SQL from its filter
 * arguments and the paging settings: one query for a page of rows and one for the total count,
 * both handed to QueryDataService. operatingHour turns its arguments into an OData $filter. It
 * fetches a JWT from the auth endpoint, sends an authorized GET and returns the deserialized rows,
 * or an empty list.
 */
using GraphQL;
using System.Collections.Generic; 
using System.Linq;
using DataManagerAPI.GraphQL.Models;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using GraphQL.Types;
using Newtonsoft.Json;
using RestSharp;
using static DataManagerAPI.Helpers.GraphQLUtility;
namespace DataManagerAPI.GraphQL
{
    public class RootQuery : ObjectGraphType
    {
        public RootQuery()
        {

            #region CompanyListType
            Field<CompanyListType>("companies", arguments: GetQueryArguments(new QueryArguments(
                new QueryArgument<IdGraphType> { Name = "id" },
                new QueryArgument<StringGraphType> { Name = "companyName" },
                new QueryArgument<StringGraphType> { Name = "companyCode" }
                )), resolve: context =>
                {
                    // When id is absent it becomes 0, and the name and code become null.
                    var CompanyFilter = new Databases.RetailCamControlPanel.Companies()
                    {
                        Id = context.GetArgument("id", 0L),
                        CompanyName = context.GetArgument<string>("companyName"),
                        CompanyCode = context.GetArgument<string>("companyCode")
                    };
                    return QueryDataService.GetCompanies(CompanyFilter);
                });
            #endregion

            #region DeviceHealthCheckLogType
            Field<DeviceHealthCheckLogResponseType>("deviceHealthCheck", arguments: GetQueryArguments(new QueryArguments(
                new QueryArgument<IdGraphType> { Name = "serial" },
                new QueryArgument<StringGraphType> { Name = "healthCheckType" },
                new QueryArgument<StringGraphType> { Name = "healthCheckInfo" },
                new QueryArgument<StringGraphType> { Name = "uploadedUtcDateTime" }
                )), resolve: context =>
                {
                    // Serial, HealthCheckInfo and the upload time come back from GraphQLUtility as
                    // ready-made condition text. Only HealthCheckType arrives raw and is escaped
                    // below.
                    var Serial = GraphQLUtility.GetStringArguments("Serial", context.GetArgument<string>("serial"));
                    var HealthCheckType = context.GetArgument<string>("healthCheckType");
                    var HealthCheckInfo = GraphQLUtility.GetDoubleArguments("HealthCheckInfo", context.GetArgument<string>("healthCheckInfo"));
                    var UploadUTCDateTime = GraphQLUtility.GetDateTimeArguments("UploadedUTCDateTime", context.GetArgument<string>("uploadedUtcDateTime"));

                    // Two strings are built here, but the join at the end replaces the
                    // concatenated one whenever any part exists. The final filter is either empty
                    // or "WHERE a and b …", so a missing serial never leaves a leading "and".
                    string druidFilter = "";
                    var druidFilterParts = new List<string>();
                    if (Serial.IsNotNullOrEmpty())
                    {
                        druidFilter += $"({Serial})";
                        druidFilterParts.Add($"({Serial})");
                    }
                    if (HealthCheckType != null)
                    {
                        // Backslashes are doubled first, so the backslashes added for double
                        // quotes are not doubled again. Those escapes keep the value valid inside
                        // the JSON string, and doubling single quotes keeps it inside the SQL
                        // literal. Example: O'Neil becomes O''Neil.
                        HealthCheckType = HealthCheckType.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "''");
                        druidFilter += $" and HealthCheckType = '{HealthCheckType}'";
                        druidFilterParts.Add($"HealthCheckType = '{HealthCheckType}'");
                    }
                    if(!HealthCheckInfo.IsNullOrEmpty())
                    {
                        druidFilter += $" and {HealthCheckInfo}";
                        druidFilterParts.Add(HealthCheckInfo ?? "");
                    }
                    if (!UploadUTCDateTime.IsNullOrEmpty())
                    {
                        druidFilter += $" and {UploadUTCDateTime}";
                        druidFilterParts.Add(UploadUTCDateTime ?? "");
                    }
                    if (druidFilterParts.Count > 0)
                    {
                        druidFilter = "WHERE " + string.Join(" and ", druidFilterParts);
                    }

                    var druidPaginationFilter = "";
                    // No LIMIT is emitted when the limit is null or 0, so every matching row is
                    // returned.
                    if (context.Pagination().limit != null && context.Pagination().limit != 0)
                    {
                        druidPaginationFilter += $"LIMIT {context.Pagination().limit}";
                    }
                    string _druidOffset = "";
                    if (context.Pagination().page != null)
                    {
                        // The offset skips the earlier pages. With limit 20 and page 3 it is 20 ×
                        // 2 = 40. Page 1 always gives OFFSET 0.
                        _druidOffset += $"OFFSET {context.Pagination().limit * (context.Pagination().page - 1)}";
                    }
                    // Newest rows come first, ordered by Druid's __time column.
                    string _druidOrderBy = "ORDER BY __time DESC";
                    
                    // The SQL is wrapped in double quotes, and the datasource name in escaped
                    // quotes, so the whole string can sit as a JSON string value in the payload.
                    var sqlQuery = $"\"SELECT * FROM \\\"device-health-check-log\\\" {druidFilter}  {_druidOrderBy} {druidPaginationFilter} {_druidOffset}\"";
                    string druidQueryPayload = $"{{ \"query\" : {sqlQuery}}}";
                    // The count query reuses the same WHERE clause but has no ordering or paging,
                    // so it counts every matching row rather than just the current page.
                    var getTotalCountQuery = $"{{ \"query\" : \"SELECT count(*) as totalCount FROM \\\"device-health-check-log\\\" {druidFilter} \"}}";

                    GraphQL_DruidFilter _graphQLResult = new GraphQL_DruidFilter()
                    {
                        druidQueryPayload = druidQueryPayload,
                        getTotalCountQuery = getTotalCountQuery
                    };
                    return QueryDataService.GetDeviceHealthCheckLog(_graphQLResult);
                });
            #endregion

            // Unlike the other fields, these arguments go straight to QueryArguments. branchId
            // defaults to 0 and isDayOff to false.
            Field<ListGraphType<FfBranchOperatingHourType>>("operatingHour", arguments: new QueryArguments(
                new QueryArgument<IdGraphType> { Name = "branchId" },
                new QueryArgument<IdGraphType> { Name = "isDayOff" }
                ),
                
                resolve: context =>
                {
                    var OpreatingHoursFilter = new Databases.RetailCamControlPanel.FfbranchOperatingHours()
                    {
                        BranchId = context.GetArgument("branchId", 0L),
                        IsDayOff = context.GetArgument("isDayOff", false)                        
                    };
                    return GetOperatingHours(OpreatingHoursFilter);
                }
                );


        }

        /// <summary>
        /// Sends one authorized GET to the OData endpoint, filtered by the entity's branch and
        /// day-off values. It returns the rows from the response's value list, or an empty list on
        /// any non-200 status.
        /// </summary>
        private static List<Databases.RetailCamControlPanel.FfbranchOperatingHours> GetOperatingHours(Databases.RetailCamControlPanel.FfbranchOperatingHours entityFilter)
        {
            var whereClause = new List<string>();
            if (!VariableExtension.IsNullOrEmpty(entityFilter.BranchId)) whereClause.Add($"BranchId eq {entityFilter.BranchId}");
            if (!VariableExtension.IsNullOrEmpty(entityFilter.IsDayOff))
            {
                // Written out as lowercase true/false because OData boolean literals are
                // lowercase, while C# would give True/False.
                string _dayOff = entityFilter.IsDayOff == true ? "true" : "false";
                whereClause.Add($"IsDayOff eq " + _dayOff);
            }
            // Example: branch 5 and a false day-off flag give "$filter=BranchId eq 5 and IsDayOff
            // eq false". With no conditions the query string is left empty.
            var whereClauss = whereClause.Count() > 0 ? "$filter=" + string.Join(" and ", whereClause) : "";

            var odataUrl = $"{Utility.ThisDataManagerOdataInterface}/FfbranchOperatingHours?{whereClauss}";
            var client = new RestClient(odataUrl);
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);

            request.AddHeader("AToken", "<ATOKEN>");
            /* Local URL Endpoint */
            var jwtTokenURL = "http://localhost:8900/account/AuthorizeUser?internaltoken=<INTERNAL_TOKEN>";
           
             // A new token is requested on every call, and its jwtToken is sent as a bearer token.
             var token = Utility.GetModelFromAPICall<JwtTokenVM>(jwtTokenURL);
            request.AddHeader("Authorization", "Bearer " + token.jwtToken);
            request.AddHeader("Cookie", "AspxAutoDetectCookieSupport=1");

            IRestResponse response = client.Execute(request);


            // Non-OK responses yield an empty list, so a failed call looks the same as one with no
            // matching rows.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var get = JsonConvert.DeserializeObject<ODataResponse<Databases.RetailCamControlPanel.FfbranchOperatingHours>>(response.Content);


                return get.value;
            }
            else
            {
                return new List<Databases.RetailCamControlPanel.FfbranchOperatingHours>();
            }
        }
    }
}
