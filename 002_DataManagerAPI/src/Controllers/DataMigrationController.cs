/*
 * Exposes two GET actions that build metric data from existing visitor-capacity records.
 * SeedingMetricDefinition finds each company that owns a branch or area with a visitor capacity
 * and adds two SO01 threshold definitions for it. It skips definitions already stored and
 * renumbers threshold counts that clash. MigrateVisitorCapacity maps each capacity's two live
 * thresholds onto those stored definitions, inserting new configurations and updating changed
 * values for this server's GUID. A threshold yields a configuration only when its definition
 * already exists, so seeding has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;


namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class DataMigrationController : ControllerBase
    {
        private readonly QueryDataService queryDataService;

        public DataMigrationController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            // Builds the query service from the injected context, so every query in one request
            // goes through the same context.
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        [HttpGet]
        public JsonResult SeedingMetricDefinition()
        {
            List<MetricDefinitions> metricDefinitions = new List<MetricDefinitions>();
            List<MetricDefinitions> existingMetricDefinitions = new List<MetricDefinitions>();
            List<MetricDefinitions> listToInsert = new List<MetricDefinitions>();

            // Range(1, 2) gives [1, 2]; each value is both the starting ThresholdCount and the key
            // into the definition dictionary below.
            List<int> seedThresholdCount = Enumerable.Range(1, 2).ToList(); //Seeding 2 definition
            // Pool of allowed threshold counts, 1 through 10, used when a seeded count is already
            // taken.
            List<int> thresholdCounts = Enumerable.Range(1, 10).ToList(); 

            Dictionary<int, string> definition = new Dictionary<int, string>();
            definition.Add(1, "Human Occupancy Warning Level");
            definition.Add(2, "Human Occupancy Max. Capacity");

            // Type 2 capacities hold branch ids directly; Type 3 capacities hold area ids, which
            // are turned into their owning branch ids below.
            List<long> branchIds = queryDataService.GetVisitorCapacitiesWhere(w => w.Type == 2).Select(s => s.TypeId).ToList();
            List<long> areaIds = queryDataService.GetVisitorCapacitiesWhere(w => w.Type == 3).Select(s => s.TypeId).ToList();

            branchIds.AddRange(queryDataService.GetFfareasWhere(w => areaIds.Contains(w.Id)).Select(s => s.BranchId));

            List<long> companyIds = new List<long>();
            // Branch ids may repeat after the area branches are appended, and several branches can
            // share a company, hence the Distinct that follows.
            companyIds.AddRange(queryDataService.GetFfbranchesWhere(w => branchIds.Contains(w.Id)).Select(s => s.CompanyId));

            companyIds = companyIds.Distinct().ToList();

            DateTime CurrentDateTime = DateTime.UtcNow;
            // This runs before the try block, so a value Guid.Parse cannot read throws instead of
            // producing a fail response.
            Guid serverGUID = Guid.Parse(Utility.GetServerGuid());

            // Builds one candidate per company per seeded count; for example, 3 companies give 6
            // candidates, with counts 1 and 2 for each company.
            companyIds.ForEach(cid => {
                seedThresholdCount.ForEach(count => {
                    metricDefinitions.Add(new MetricDefinitions()
                    {
                        MetricCode = "SO01",
                        ThresholdCount = count,
                        CompanyId = cid,
                        ThresholdDefinition = definition[count],
                        CreatedDateTime = CurrentDateTime,
                        UpdatedDatetime = CurrentDateTime,
                        IsDeleted = false,
                        DeletedDateTime = null,
                        ServerGuid = serverGUID,
                        IsCreatedOnClientServer = false
                    });
                });
            });

            // Soft-deleted rows are loaded as well, so the filter below also drops a candidate
            // whose only match is deleted.
            existingMetricDefinitions = queryDataService
                .GetMetricDefinitionsWhere(w => companyIds.Contains(w.CompanyId))
                .ToList();

            // Matches on company, metric code, definition text and server GUID but not on
            // ThresholdCount, so an existing definition with the same text blocks the candidate
            // whatever its count.
            metricDefinitions = metricDefinitions
                .Where(w => !existingMetricDefinitions.Any(x => x.CompanyId == w.CompanyId && x.MetricCode == w.MetricCode && x.ThresholdDefinition == w.ThresholdDefinition && x.ServerGuid == w.ServerGuid))
                .ToList();

            // Only live rows count toward used threshold counts; deleted rows free their count for
            // reuse.
            var existingGrouped = existingMetricDefinitions.Where(w => !w.IsDeleted).GroupBy(x => new { x.MetricCode, x.CompanyId, x.ServerGuid });
            var newGrouped = metricDefinitions.GroupBy(x => new { x.MetricCode, x.CompanyId, x.ServerGuid });

            foreach (var gmd in newGrouped)
            {
                // Looks for the live group with the same code, company and GUID as this candidate
                // group.
                var eGrouped = existingGrouped.Where(w => w.Key.ServerGuid == gmd.Key.ServerGuid && w.Key.CompanyId == gmd.Key.CompanyId && w.Key.MetricCode == gmd.Key.MetricCode).FirstOrDefault();
                
                if (eGrouped == null)
                {
                    // With no live definitions for this key, the seeded counts 1 and 2 are kept
                    // unchanged.
                    listToInsert.AddRange(gmd.ToList());
                } else
                {
                    // Example: live counts {1, 3} leave [2, 4, 5, …, 10], so the first remaining
                    // candidate is given count 2.
                    List<int> usedCount = eGrouped.Select(s => s.ThresholdCount).ToList();
                    List<int> availableCount = thresholdCounts.Where(w => !usedCount.Contains(w)).ToList();
                    
                    gmd.ToList().ForEach(d => {
                        // When all ten counts are taken, the remaining candidates are dropped
                        // without a message.
                        if (availableCount.Count() > 0)
                        {
                            d.ThresholdCount = availableCount[0];
                            availableCount.RemoveAt(0);
                            listToInsert.Add(d);
                        }
                    });
                }
            }

            try
            {
                if (listToInsert.Count() > 0)
                {
                    // Inserts are ordered by CompanyId before being handed to the service in one
                    // batch.
                    listToInsert = listToInsert.OrderBy(o => o.CompanyId).ToList();
                    queryDataService.MetricDefinitionsAddRange(listToInsert);
                }
            }
            catch (Exception e)
            {
                // Any exception from the insert is returned as a fail response carrying only its
                // message.
                return ResponseVM.CreateFail(e.Message).ToJsonResult();
            }

            return ResponseVM.CreateSuccess("").ToJsonResult();
        }

        [HttpGet]
        public JsonResult MigrateVisitorCapacity()
        {
            List<MetricDefinitions> metricDefinitions = new List<MetricDefinitions>();
            List<MetricThresholdConfigurations> existingMetricThresholdConfigurations = new List<MetricThresholdConfigurations>();
            List<MetricThresholdConfigurations> metricThresholdConfigurations = new List<MetricThresholdConfigurations>();
            List<MetricThresholdConfigurations> listToInsert = new List<MetricThresholdConfigurations>();
            List<MetricThresholdConfigurations> mtcToUpdate = new List<MetricThresholdConfigurations>();

            List<long> companyIds = new List<long>();

            Guid serverGUID = Guid.Parse(Utility.GetServerGuid());
            Dictionary<int, string> definition = new Dictionary<int, string>();
            definition.Add(1, "Human Occupancy Warning Level");
            definition.Add(2, "Human Occupancy Max. Capacity");

            // Loads every visitor capacity; each one is processed below, whatever its Type.
            List<VisitorCapacities> vCapacity = queryDataService.GetVisitorCapacitiesWhere(w => true);

            List<long> branchIds = vCapacity.Where(w => w.Type == 2).Select(s => s.TypeId).ToList();
            List<long> areaIds = vCapacity.Where(w => w.Type == 3).Select(s => s.TypeId).ToList();

            List<Ffareas> areas = queryDataService.GetFfareasWhere(w => areaIds.Contains(w.Id)).ToList();
            List<Ffbranches> branches = queryDataService.GetFfbranchesWhere(w => branchIds.Contains(w.Id)).ToList();

            // Loads the branches that own the areas, so that each area can be mapped to its
            // company.
            List<Ffbranches> areaBranches = queryDataService.GetFfbranchesWhere(w => areas.Select(s => s.BranchId).Contains(w.Id)).ToList();

            // If an area's branch is not among those loaded, Find returns null and reading
            // CompanyId throws.
            Dictionary<long, long> areaCompanyPair = areas.ToDictionary(x => x.Id, x => areaBranches.Find(f => f.Id == x.BranchId).CompanyId);
            Dictionary<long, long> branchCompanyPair = branches.ToDictionary(x => x.Id, x => x.CompanyId);

            branchIds.AddRange(areas.Select(s => s.BranchId));

            // Companies come from both the direct branches and the area branches, with duplicates
            // removed.
            companyIds = branchCompanyPair.Values.ToList().Concat(areaCompanyPair.Values.ToList()).Distinct().ToList();
            // Only non-deleted definitions are eligible targets for configurations.
            metricDefinitions = queryDataService
                .GetMetricDefinitionsWhere(w => companyIds.Contains(w.CompanyId) && w.IsDeleted == false).ToList();

            vCapacity.ForEach(vc =>
            {
                // The counter makes LiveThreshold1 map to definition 1 (Warning Level) and
                // LiveThreshold2 to definition 2 (Max. Capacity).
                int counter = 0;
                new List<int>() { vc.LiveThreshold1, vc.LiveThreshold2 }.ForEach(th => {
                    int count = ++counter;
                    // Finds the company's SO01 definition for this slot. Types other than 2 and 3
                    // never match, a TypeId missing from its dictionary throws
                    // KeyNotFoundException, and thresholds of zero or less are skipped. Example:
                    // branch 7 of company 4 with thresholds 50 and 80 yields two configurations
                    // pointing at company 4's two definitions.
                    if (metricDefinitions.Find(w => w.MetricCode == "SO01" && w.ThresholdDefinition == definition[count] && (vc.Type == 2 ? branchCompanyPair[vc.TypeId] == w.CompanyId : (vc.Type == 3 ? areaCompanyPair[vc.TypeId] == w.CompanyId : false))) != null  && th >0)
                    {
                        metricThresholdConfigurations.Add(new MetricThresholdConfigurations()
                        {
                            Type = vc.Type,
                            TypeId = vc.TypeId.ToString(),
                            ThresholdValue = th,
                            MetricDefinitionId = metricDefinitions.Find(w => w.MetricCode == "SO01" && w.ThresholdDefinition == definition[count] && (vc.Type == 2 ? branchCompanyPair[vc.TypeId] == w.CompanyId : (vc.Type == 3 ? areaCompanyPair[vc.TypeId] == w.CompanyId : false))).Id,
                            CreatedDateTime = Utility.ConvertToDateTime(vc.CreatedTimestamp),
                            UpdatedDateTime = Utility.ConvertToDateTime(vc.UpdatedTimestamp),
                            ServerGuid = serverGUID,
                            IsDeleted = false,
                            IsCreatedOnClientServer = false,
                            IsDefault = false
                        });
                    }
                });
               
            });

            // Only configurations tagged with this server's GUID are compared against.
            existingMetricThresholdConfigurations = queryDataService.GetMetricThresholdConfigurationWhere(w => w.ServerGuid == serverGUID).ToList();

            // A candidate is inserted unless a server-created row already has the same Type,
            // TypeId and definition; rows created on a client server do not block it.
            listToInsert = metricThresholdConfigurations
                .Where(w => !existingMetricThresholdConfigurations
                .Any(emtc => emtc.Type == w.Type && emtc.TypeId == w.TypeId && emtc.MetricDefinitionId == w.MetricDefinitionId && !emtc.IsCreatedOnClientServer))
                .ToList();

            // Candidates whose server-created counterpart holds a different value are collected
            // for an update.
            List<MetricThresholdConfigurations> thresholdToUpdate = metricThresholdConfigurations
                .Where(w => existingMetricThresholdConfigurations
                .Any(emtc => emtc.Type == w.Type && emtc.TypeId == w.TypeId && emtc.MetricDefinitionId == w.MetricDefinitionId && emtc.ThresholdValue != w.ThresholdValue && !emtc.IsCreatedOnClientServer))
                .ToList();

            thresholdToUpdate.ForEach(x =>
            {
                MetricThresholdConfigurations thresholdConfiguration = existingMetricThresholdConfigurations.Find(emtc => emtc.Type == x.Type && emtc.TypeId == x.TypeId && emtc.MetricDefinitionId == x.MetricDefinitionId && !emtc.IsCreatedOnClientServer);
                if (thresholdConfiguration != null)
                {
                    if (thresholdConfiguration.ThresholdValue != x.ThresholdValue)
                    {
                        // Changes the loaded existing row in place, keeping its identity, and
                        // queues that row rather than the candidate.
                        thresholdConfiguration.ThresholdValue = x.ThresholdValue;
                        mtcToUpdate.Add(thresholdConfiguration);
                    }
                }
            });

            try
            {
                if (listToInsert.Count() > 0)
                {
                    // TypeId is a string, so this sorts as text; for example, "10" comes before
                    // "9".
                    listToInsert = listToInsert.OrderBy(o => o.TypeId).ToList();
                    queryDataService.MetricThresholdConfigurationAddRange(listToInsert);
                }

                // Updates run after the inserts in the same try block, so a failed insert means
                // the updates are not attempted.
                if (mtcToUpdate.Count() > 0)
                {
                    mtcToUpdate = mtcToUpdate.OrderBy(o => o.TypeId).ToList();
                    queryDataService.MetricThresholdConfigurationUpdateRange(mtcToUpdate);
                }
            }
            catch (Exception e)
            {
                return ResponseVM.CreateFail(e.Message).ToJsonResult();
            }

            return ResponseVM.CreateSuccess("").ToJsonResult();
        }
    }
}
