using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DataManagerAPI.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelbeMex.Enums;
using VelbeMex.ViewModel;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// Patches counting data: Presto counts the hourly counting data of the company, site, area or device (the Pulsar
    /// topic of the data, catalog "pulsar"), and the patch request goes to the patching topic with that count. Data that
    /// has no rows there is refused.
    /// </summary>
    public class DataManupulationManager
    {
        private const string CountingDataTable = "pulsar.\"public/default\".\"site-area-1h-counting-data\"";
        private const string DataPatchingTopic = "data-patching";

        public void PatchData(DataPacthingVM dataPacthingVM)
        {
            if (dataPacthingVM.DataType != DataTypeEnum.CountingData)
            {
                throw new Exception("Only counting data can be patched");
            }
            long count = CountData(dataPacthingVM.GranularityType, dataPacthingVM.GranularityTypeId);
            if (count == 0)
            {
                throw new Exception($"No counting data to patch for {dataPacthingVM.GranularityType} {dataPacthingVM.GranularityTypeId}");
            }
            var activity = new DataPatchingActivityVM
            {
                DataType = (int)dataPacthingVM.DataType,
                GranularityType = (int)dataPacthingVM.GranularityType,
                GranularityTypeId = dataPacthingVM.GranularityTypeId,
                TriggerSource = (int)dataPacthingVM.TriggerSource,
                PatchedByUserId = dataPacthingVM.PatchedByUserId,
                Detail = JsonConvert.SerializeObject(dataPacthingVM.Payload),
                Status = "Requested",
                Message = $"{count} rows to patch",
                CreatedUtcDateTime = DateTime.UtcNow
            };
            var sent = HelperUtility.SendByPulsarClient(DataPatchingTopic, JsonConvert.SerializeObject(activity)).Result;
            if (!sent.IsSuccessful)
            {
                throw new Exception(sent.ErrorMessage);
            }
        }

        /// <summary>
        /// The rows of the entity's hourly counting data (all of them at System level). Presto takes no parameters: the
        /// ids of companies, sites and areas go in as numbers and a device serial only when it is plain letters, digits,
        /// '-' and '_'.
        /// </summary>
        private static long CountData(GranularityTypeEnum granularityType, string granularityTypeId)
        {
            string where;
            switch (granularityType)
            {
                case GranularityTypeEnum.System:
                    where = "";
                    break;
                case GranularityTypeEnum.Company:
                    where = " WHERE CompanyId = " + ParseId(granularityTypeId);
                    break;
                case GranularityTypeEnum.Site:
                    where = " WHERE BranchId = " + ParseId(granularityTypeId);
                    break;
                case GranularityTypeEnum.Area:
                    where = " WHERE AreaId = " + ParseId(granularityTypeId);
                    break;
                case GranularityTypeEnum.Device:
                    if (granularityTypeId == null || !Regex.IsMatch(granularityTypeId, "^[A-Za-z0-9_-]+$"))
                    {
                        throw new Exception("Invalid device serial");
                    }
                    where = " WHERE Serial = '" + granularityTypeId + "'";
                    break;
                default:
                    throw new Exception("Unknown granularity type");
            }
            var response = PrestoHelper.QueryPrestoDB("SELECT count(*) FROM " + CountingDataTable + where, true, false);
            if (!response.IsSuccessful)
            {
                throw new Exception(response.ErrorMessage);
            }
            List<PrestoResultCount> rows = JObject.Parse(response.Message)["data"].ToObject<List<PrestoResultCount>>();
            return rows.Count == 0 ? 0 : long.Parse(rows[0]._col0);
        }

        private static long ParseId(string granularityTypeId)
        {
            if (!long.TryParse(granularityTypeId, out long id))
            {
                throw new Exception("Invalid granularityTypeId");
            }
            return id;
        }
    }
}
