using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.GraphQL.Models;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The GraphQL resolvers' reads: companies, branches and devices from a context of their own, health-check
    /// logs from Druid SQL.
    /// </summary>
    public partial class QueryDataService
    {
        /// <summary>
        /// Companies equal to the filter's set members (Id, CompanyName, CompanyCode); count is the
        /// number of them.
        /// </summary>
        public static CompanyListResponseViewModel GetCompanies(Companies filter)
        {
            var response = new CompanyListResponseViewModel();
            using (var db = new RetailCamControlPanelContext())
            {
                var query = db.Companies.AsQueryable();
                if (filter.Id != 0) query = query.Where(w => w.Id == filter.Id);
                if (filter.CompanyName != null) query = query.Where(w => w.CompanyName == filter.CompanyName);
                if (filter.CompanyCode != null) query = query.Where(w => w.CompanyCode == filter.CompanyCode);

                var companies = query.OrderBy(o => o.Id)
                    .Select(s => new CompaniesViewModel { id = s.Id, companyName = s.CompanyName, companyCode = s.CompanyCode })
                    .ToList();
                response.count = companies.Count;
                response.company = companies;
            }
            return response;
        }

        /// <summary>
        /// Branches equal to the filter entity's set members (Id, BranchName, Timezone, CompanyId), in
        /// Id order and paged by limit and page; count is the number of matches before paging.
        /// </summary>
        public static BranchListResponseViewModel GetFfBranches(GraphQL_OdataFilter filter)
        {
            var entityFilter = (Ffbranches)filter.toFilterEntity;
            var response = new BranchListResponseViewModel();
            using (var db = new RetailCamControlPanelContext())
            {
                var query = db.Ffbranches.AsQueryable();
                if (entityFilter.Id != 0) query = query.Where(w => w.Id == entityFilter.Id);
                if (entityFilter.BranchName != null) query = query.Where(w => w.BranchName == entityFilter.BranchName);
                if (entityFilter.Timezone != null) query = query.Where(w => w.Timezone == entityFilter.Timezone);
                if (entityFilter.CompanyId != 0) query = query.Where(w => w.CompanyId == entityFilter.CompanyId);

                response.count = query.Count();
                response.branch = GetPage(query.OrderBy(o => o.Id), filter)
                    .Select(s => new BranchesViewModel { id = s.Id, branchName = s.BranchName, branchCode = s.BranchCode })
                    .ToList();
            }
            return response;
        }

        /// <summary>
        /// Cameras equal to the filter entity's set members (Id, CameraName, BranchId, CompanyCode), in
        /// Id order and paged by limit and page; device is a List&lt;Ffcameras&gt; and count the number
        /// of matches before paging.
        /// </summary>
        public static DeviceListResponseViewModel GetFfCameras(GraphQL_OdataFilter filter)
        {
            var entityFilter = (Ffcameras)filter.toFilterEntity;
            var response = new DeviceListResponseViewModel();
            using (var db = new RetailCamControlPanelContext())
            {
                var query = db.Ffcameras.AsQueryable();
                if (entityFilter.Id != 0) query = query.Where(w => w.Id == entityFilter.Id);
                if (entityFilter.CameraName != null) query = query.Where(w => w.CameraName == entityFilter.CameraName);
                if (entityFilter.BranchId != 0) query = query.Where(w => w.BranchId == entityFilter.BranchId);
                if (entityFilter.CompanyCode != null) query = query.Where(w => w.CompanyCode == entityFilter.CompanyCode);

                response.count = query.Count();
                response.device = GetPage(query.OrderBy(o => o.Id), filter).ToList();
            }
            return response;
        }

        /// <summary>
        /// Runs the two Druid SQL bodies: count from getTotalCountQuery, data (DeviceHealthCheckLogViewModel
        /// rows) from druidQueryPayload. A Druid error is thrown, so GraphQL reports it.
        /// </summary>
        public static GraphQLResponseViewModel GetDeviceHealthCheckLog(GraphQL_DruidFilter filter)
        {
            var response = new GraphQLResponseViewModel();
            var totalCount = JsonConvert.DeserializeObject<List<DruidResultTotalCountViewModel>>(PostDruidSqlQuery(filter.getTotalCountQuery));
            response.count = totalCount.Select(s => s.totalCount).FirstOrDefault();
            response.data = JsonConvert.DeserializeObject<List<DeviceHealthCheckLogViewModel>>(PostDruidSqlQuery(filter.druidQueryPayload),
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return response;
        }

        /// <summary>
        /// limit 0 (or none) takes every row; otherwise page (1-based, none = 1) picks the slice.
        /// </summary>
        private static IQueryable<T> GetPage<T>(IQueryable<T> query, DruidResultPagination pagination)
        {
            long limit = pagination.limit ?? 0;
            long page = pagination.page ?? 1;
            if (limit > 0)
            {
                query = query.Skip((int)(limit * (page - 1))).Take((int)limit);
            }
            return query;
        }

        /// <summary>
        /// Posts a complete Druid SQL request body to the SQL endpoint, with the headers dbiDruid sends.
        /// </summary>
        private static string PostDruidSqlQuery(string druidSqlPayload)
        {
            var client = new RestClient(SystemSettingService.GetDruidServerUrl() + "druid/v2/sql/");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Authorization", "Basic " + SystemSettingService.GetDruidServerAccessToken());
            request.AddParameter("application/json", druidSqlPayload, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception("Druid query failed (" + (int)response.StatusCode + "): " + (response.ErrorMessage ?? response.Content));
            }
            return response.Content;
        }
    }
}
