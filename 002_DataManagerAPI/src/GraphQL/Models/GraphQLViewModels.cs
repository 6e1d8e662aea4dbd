/*
 * Defines the GraphQL object types for companies, branches, devices and health-check logs, plus
 * the models they read from and the filter objects passed to QueryDataService. Nested fields chain
 * downward: a company resolves its branches and health-check logs, and a branch resolves its
 * devices. Each resolver reads the parent's id or code from context.Source, merges it with the
 * field's arguments, and hands a filter object to the service. Health-check resolution first
 * fetches the company's cameras. It then builds Druid SQL text limited to their serials, with
 * optional type, value and time conditions, paging, and a separate total-count query.
 */
using GraphQL;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.GraphQL.Models;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using GraphQL.Resolvers;
using GraphQL.Types;
using Microsoft.CodeAnalysis.Scripting;

namespace DataManagerAPI.GraphQL.Models
{
    public class CompanyType : ObjectGraphType<CompaniesViewModel>
    {
        public CompanyType()
        {
            Field(x => x.id);
            Field(x => x.companyName, nullable: false);
            Field(x => x.companyCode, nullable: false);
            // In the resolver, missing arguments fall back to 0 or null. A page below 1 is raised
            // to 1, so page 0 or -3 both mean the first page.
            Field<BranchListType>(
                "branches",
                arguments: GraphQLUtility.GetQueryArguments(
                    new QueryArguments(new QueryArgument<IdGraphType> { Name = "id" },
                    new QueryArgument<StringGraphType> { Name = "branchName" },
                    new QueryArgument<StringGraphType> { Name = "timezone" }
                )),
                resolve: context => {
                    // The branch filter is always scoped to the parent company's id; the id
                    // argument defaults to 0 when not given.
                    var companyId = context.Source.id;
                    var param = new Ffbranches() {
                        Id = context.GetArgument<long>("id", 0),
                        BranchName = context.GetArgument<string>("branchName", null),
                        Timezone = context.GetArgument<string>("timezone", null),
                        CompanyId = companyId
                    };

                    var filterQuery = new GraphQL_OdataFilter {
                        limit = context.GetArgument<long>("limit", 0),
                        page = context.GetArgument<long>("page", 0) < 1 ? 1 : context.GetArgument<long>("page", 0),
                        toFilterEntity = param
                    };

                    return QueryDataService.GetFfBranches(filterQuery);
                }
            );
            Field<DeviceHealthCheckLogResponseType>(
                "healthCheck",
                arguments: GraphQLUtility.GetQueryArguments(
                    new QueryArguments(new QueryArgument<IdGraphType> { Name = "serial" },
                    new QueryArgument<StringGraphType> { Name = "healthCheckType" },
                    new QueryArgument<StringGraphType> { Name = "healthCheckInfo" },
                    new QueryArgument<StringGraphType> { Name = "uploadedUtcDateTime" }
                )),
                resolve: context => {
                    var companyCode = context.Source.companyCode;
                    // Cameras are looked up by company code and the optional serial argument, with
                    // no limit or page set. The device result is cast to List<Ffcameras>, so the
                    // service must return that concrete list type or the cast throws.
                    var devices = QueryDataService.GetFfCameras(new GraphQL_OdataFilter { toFilterEntity = new Ffcameras { CompanyCode = companyCode, Serial = context.GetArgument<string>("serial", null) } });
                    var ffcameras = (List<Ffcameras>)devices.device;
                    var serialList = ffcameras.Select(s => s.Serial).ToList();
                    // Serials are comma-joined and turned into a Serial condition by
                    // GraphQLUtility; with no cameras the joined string is empty.
                    var serialString = GraphQLUtility.GetStringArguments("Serial", string.Join(",", serialList));

                    var healthCheckType = context.GetArgument<string>("healthCheckType", null);
                    var healthCheckInfo = GraphQLUtility.GetDoubleArguments("HealthCheckInfo", context.GetArgument<string>("healthCheckInfo", null));
                    var uploadedUtcDateTime = GraphQLUtility.GetDateTimeArguments("UploadedUTCDateTime", context.GetArgument<string>("uploadedUtcDateTime", null));

                    var queryWhere = "";
                    var queryFilter = new List<string>();
                    // When no serial condition is produced, "1 = 0" is used instead, so the query
                    // matches no rows rather than logs of every company.
                    if (serialString.IsNotNullOrEmpty()) {
                        queryWhere += $"({serialString})";
                        queryFilter.Add($"({serialString})");
                    } else {
                        queryFilter.Add("1 = 0");
                    }
                    if (healthCheckType != null) {
                        // Backslashes and double quotes are escaped for the JSON string the SQL is
                        // embedded in, and single quotes are doubled for the SQL literal, e.g.
                        // O'Neil becomes O''Neil.
                        var safeHealthCheckType = healthCheckType.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "''");
                        queryWhere += $" and HealthCheckType = '{safeHealthCheckType}'";
                        queryFilter.Add($"HealthCheckType = '{safeHealthCheckType}'");
                    }
                    if (!healthCheckInfo.IsNullOrEmpty()) {
                        queryWhere += $" and {healthCheckInfo}";
                        queryFilter.Add($"{healthCheckInfo}");
                    }
                    if (!uploadedUtcDateTime.IsNullOrEmpty()) {
                        queryWhere += $" and {uploadedUtcDateTime}";
                        queryFilter.Add($"{uploadedUtcDateTime}");
                    }
                    // queryFilter holds at least one entry by this point, so the WHERE clause is
                    // rebuilt from its parts, e.g. "WHERE (serials) and HealthCheckType = 'x'".
                    if (queryFilter.Count > 0) {
                        queryWhere = "WHERE " + string.Join(" and ", queryFilter);
                    }

                    var limit = context.GetArgument<long>("limit", 0);
                    var page = context.GetArgument<long>("page", 0) < 1 ? 1 : context.GetArgument<long>("page", 0);

                    var queryLimit = "";
                    // LIMIT is emitted only for a positive limit. OFFSET is limit × (page − 1):
                    // limit 20 on page 3 gives OFFSET 40, and with no limit it is OFFSET 0.
                    if (limit > 0) {
                        queryLimit += $"LIMIT {limit}";
                    }
                    var queryOffset = $"OFFSET {limit * (page - 1)}";
                    var queryOrder = $"ORDER BY __time DESC";
                    // The SQL is wrapped in double quotes, with the table name's quotes escaped,
                    // so it drops in as a JSON string value; rows come newest first by __time.
                    var query = "\"SELECT * FROM \\\"device-health-check-log\\\" " + queryWhere + "  " + queryOrder + " " + queryLimit + " " + queryOffset + "\"";
                    var druidQueryPayload = "{ \"query\" : " + query + "}";
                    // The count query reuses the same WHERE clause without order, limit or offset,
                    // so it counts matches across all pages.
                    var getTotalCountQuery = "{ \"query\" : \"SELECT count(*) as totalCount FROM \\\"device-health-check-log\\\" " + queryWhere + " \"}";

                    var gqlDruidParam = new GraphQL_DruidFilter {
                        druidQueryPayload = druidQueryPayload,
                        getTotalCountQuery = getTotalCountQuery
                    };

                    return QueryDataService.GetDeviceHealthCheckLog(gqlDruidParam);
                }
            );
        }
    }

    /// <summary>
    /// count must be non-null. The branch list has no resolver, so GraphQL.NET reads it from the
    /// source object's matching member.
    /// </summary>
    public class BranchListType : ObjectGraphType<BranchListResponseViewModel>
    {
        public BranchListType()
        {
            Field(x => x.count, nullable: false);
            Field<ListGraphType<BranchType>>("branch");
        }
    }

    public class BranchType : ObjectGraphType<BranchesViewModel>
    {
        public BranchType()
        {
            Field(x => x.id); 
            Field(x => x.branchName, nullable: false);
            Field(x => x.branchCode, nullable: false);
            Field<DeviceListType>(
                "devices",
                arguments: GraphQLUtility.GetQueryArguments(
                    new QueryArguments(new QueryArgument<IdGraphType> { Name = "id" },
                    new QueryArgument<StringGraphType> { Name = "cameraName" },
                    new QueryArgument<StringGraphType> { Name = "serial" }
                )),
                resolve: context => {
                    // Devices are scoped to the parent branch's id, together with the optional id,
                    // camera name and serial arguments.
                    var branchId = context.Source.id;
                    var param = new Ffcameras() {
                        Id = context.GetArgument<long>("id", 0),
                        CameraName = context.GetArgument<string>("cameraName", null),
                        Serial = context.GetArgument<string>("serial", null),
                        BranchId = branchId
                    };

                    // Paging follows the same rule as branches: a missing limit is 0, and a page
                    // below 1 becomes 1.
                    var filterQuery = new GraphQL_OdataFilter {
                        limit = context.GetArgument<long>("limit", 0),
                        page = context.GetArgument<long>("page", 0) < 1 ? 1 : context.GetArgument<long>("page", 0),
                        toFilterEntity = param
                    };

                    return QueryDataService.GetFfCameras(filterQuery);
                }
            );
        }
    }

    public class DeviceListType : ObjectGraphType<DeviceListResponseViewModel>
    {
        public DeviceListType()
        {
            Field(x => x.count, nullable: false);
            Field<ListGraphType<DeviceType>>("device");
        }
    }

    /// <summary>
    /// Exposes only Id, CameraName and Serial of a camera; its other members are not queryable
    /// through this type.
    /// </summary>
    public class DeviceType : ObjectGraphType<Ffcameras>
    {
        public DeviceType()
        {
            Field(x => x.Id);
            Field(x => x.CameraName, nullable: false);
            Field(x => x.Serial, nullable: false);
        }
    }

    /// <summary>
    /// Operating-hour fields of a branch, all declared non-null.
    /// </summary>
    public class FfBranchOperatingHourType : ObjectGraphType<FfbranchOperatingHours>
    {
        public FfBranchOperatingHourType()
        {
            Field(x => x.BranchId, nullable: false);
            Field(x => x.StartTime, nullable: false);
            Field(x => x.EndTime, nullable: false);
            Field(x => x.IsDayOff, nullable: false);
        }
    }

    /// <summary>
    /// Only BranchName is declared non-null here; Id and Timezone are left at the library's default
    /// nullability.
    /// </summary>
    public class FfBranchType : ObjectGraphType<Ffbranches>
    {
        public FfBranchType()
        {
            Field(x => x.BranchName, nullable: false);
            Field(x => x.Id);
            Field(x => x.Timezone);
        }
    }

    /// <summary>
    /// Serial is the one required field; camera, branch and company names are left at default
    /// nullability.
    /// </summary>
    public class CounterHealthChecksType : ObjectGraphType<CounterHealthChecks>
    {
        public CounterHealthChecksType()
        {
            Field(x => x.Serial, nullable: false);
            Field(x => x.CameraName);
            Field(x => x.BranchName);
            Field(x => x.CompanyName);
        }
    }

    public class GraphQLViewModels
    {
        public GraphQLViewModels()
        { }
    }

    /// <summary>
    /// Adds the entity whose set properties act as the filter to the limit and page members
    /// inherited from DruidResultPagination.
    /// </summary>
    public class GraphQL_OdataFilter : DruidResultPagination
    {
        public object toFilterEntity { get; set; }
    }

    /// <summary>
    /// Source object of CompanyType. Its branches and deviceHealthChecks members are typed as graph
    /// types, but CompanyType's branches and healthCheck fields use their own resolvers instead.
    /// </summary>
    public class CompaniesViewModel
    {
        public long count { get; set; }
        public long id { get; set; }
        public string companyName { get; set; }
        public string companyCode { get; set; }
        public ListGraphType<BranchListType> branches { get; set; }
        public ListGraphType<DeviceHealthCheckLogType> deviceHealthChecks { get; set; }
    }

    /// <summary>
    /// Source object of BranchType; the devices field there is filled by BranchType's resolver, not
    /// taken from this property.
    /// </summary>
    public class BranchesViewModel
    {
        public long count { get; set; }
        public long id { get; set; }
        public string branchName { get; set; }
        public string branchCode { get; set; }
        public ListGraphType<DeviceListType> devices { get; set; }
    }

    /// <summary>
    /// Carries the two JSON bodies built in the healthCheck resolver: the paged row query and the
    /// total-count query.
    /// </summary>
    public class GraphQL_DruidFilter
    {
        public string druidQueryPayload { get; set; }
        public string getTotalCountQuery { get; set; }
    }
}
