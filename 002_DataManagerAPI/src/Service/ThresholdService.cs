/*
 * Resolves numeric threshold values for metrics, either from stored threshold configurations or
 * from fixed numbers in the code. GetMetricThreshold works through QueryDataService: it finds live
 * metric definitions for a server, company and code, then picks configurations in three steps.
 * First it tries the requested Type and TypeId, then the owning branch's Type 2 rows, then rows
 * with no Type or TypeId. GetThreshold passes a request to SpaceOccupancy, which switches on the
 * metric code and fills two threshold slots on a new ReturnDataVM. For _T1 and _T2 codes it also
 * copies slot 1 or slot 2 into Data. The class keeps no state between calls beyond its two
 * injected dependencies, so each result reflects the database at the moment of the call.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Models;
using DataManagerAPI.ViewModels;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Every public call builds its answer from fresh queries. If configurations change between two
    /// calls, the two calls can return different thresholds, and no call order is required.
    /// </summary>
    public class ThresholdService
    {
        /// <summary>
        /// Used directly by the SO10, SS01 and DS01 branches of SpaceOccupancy to look up a branch
        /// row and to load metric definitions with their configurations eagerly included.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        /// <summary>
        /// Supplies the predicate-based Where lookups used by GetMetricThreshold and by the SO01
        /// branches of SpaceOccupancy.
        /// </summary>
        private readonly QueryDataService queryDataService;

        /// <summary>
        /// Stores both dependencies as given with no null check, so a null dependency only fails
        /// later, when a method first uses it.
        /// </summary>
        public ThresholdService(RetailCamControlPanelContext retailCamControlPanelContext, QueryDataService queryDataService)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
            this.queryDataService = queryDataService;
        }

        /// <summary>
        /// Returns one output row per chosen threshold configuration. The chosen set comes from the
        /// first non-empty step of a three-step fallback: the exact requested scope, then the
        /// branch that owns the requested area, then unscoped rows. If every step comes up empty,
        /// the result is an empty list, never null.
        /// </summary>
        public List<MetricThresholdOutput> GetMetricThreshold(MetricThresholdInput requestObject)
        {
            List<MetricThresholdConfigurations> mtcs = new List<MetricThresholdConfigurations>();
            // Stays null unless the branch fallback below runs and finds an area row. It is only
            // consulted inside that fallback.
            long? branchID = null;
            // Selects live definitions for this server, company and metric code. An empty
            // ThresholdCount list means no slot filter, so every slot is included. A non-empty
            // list, such as [1], keeps only definitions for those slots. md must stay a
            // materialised list because the projection at the end calls Find on it.
            var md = queryDataService.GetMetricDefinitionsWhere(w => w.ServerGuid == requestObject.ServerGuid && w.CompanyId == requestObject.CompanyId && w.MetricCode == requestObject.MetricCode
                                            && (requestObject.ThresholdCount.Count > 0 ? requestObject.ThresholdCount.Contains(w.ThresholdCount) : true) && w.IsDeleted == false);

            // These ids bound every configuration query below, so no configuration from another
            // metric, server or company can enter the result.
            var mdIds = md.Select(s => s.Id).ToList();


            // Holds every live configuration of the matched definitions on this server, whatever
            // its Type. Both fallbacks filter this list in memory, so they need no further
            // database query.
            var mtcsAny = queryDataService.GetMetricThresholdConfigurationWhere(w => w.ServerGuid == requestObject.ServerGuid && w.IsDeleted == false && mdIds.Contains(w.MetricDefinitionId)).ToList();


            // Scoped query. With no requested Type, it takes every row except Type 9. With a Type,
            // only that Type matches, and TypeId narrows further only when the request supplies
            // one. For example, Type 3 with TypeId "42" keeps only rows with Type 3 and TypeId
            // "42", while Type 3 with no TypeId keeps every Type 3 row.
            mtcs = queryDataService.GetMetricThresholdConfigurationWhere(w => w.ServerGuid == requestObject.ServerGuid && w.IsDeleted == false
                                                                                        && mdIds.Contains(w.MetricDefinitionId)
                                                                                        && (requestObject.Type.IsNullOrEmpty() ? w.Type != 9 : (w.Type == requestObject.Type && (requestObject.TypeId.IsNullOrEmpty() ? true : w.TypeId == requestObject.TypeId))));


            // The branch fallback is skipped when the request itself asked for Type 2, because the
            // rows it would find are exactly the Type 2 rows the scoped query already tried.
            if (mtcs.Count() == 0 && requestObject.Type != 2)
            {
                // Reads the request's TypeId as an area id by comparing it to the string form of
                // each Ffareas Id. A TypeId that matches no live area leaves branchInfo null.
                var branchInfo = queryDataService.GetFfareasWhere(w => w.Id.ToString() == requestObject.TypeId && w.IsDeleted == false).FirstOrDefault();
                // The null-conditional keeps branchID null when no area row was found, so the next
                // check skips the branch lookup.
                branchID = branchInfo?.BranchId;

                // Takes configurations keyed to the owning branch. For example, area "42" with
                // BranchId 7 selects rows with Type 2 and TypeId "7" from mtcsAny.
                if (!branchID.IsNullOrEmpty())
                    mtcs = mtcsAny.Where(w => w.Type == 2 && w.TypeId == branchID.Value.ToString()).ToList();

            }

            // Last resort: configurations that carry neither a Type nor a TypeId act as the
            // metric's unscoped values. This step also runs after a failed branch fallback, and
            // when the Type 2 request found nothing.
            if (mtcs.Count() == 0)
            {
                mtcs = mtcsAny.Where(w => w.Type.IsNullOrEmpty() && w.TypeId.IsNullOrEmpty()).ToList();
            }



            // Every configuration here came from a query filtered on mdIds, so Find locates its
            // definition, which supplies the code and slot. Value is copied straight from the
            // configuration, and output order follows the order of mtcs.
            return mtcs.Select(s => new MetricThresholdOutput
            {
                Type = s.Type,
                TypeId = s.TypeId,
                MetricCode = md.Find(f => s.MetricDefinitionId == f.Id).MetricCode,
                ThresholdCount = md.Find(f => s.MetricDefinitionId == f.Id).ThresholdCount,
                Value = s.ThresholdValue
            }).ToList();
        }

        /// <summary>
        /// Thin entry point that delegates everything to SpaceOccupancy. The result it returns is
        /// non-null whenever SpaceOccupancy completes, because that method creates its result
        /// first.
        /// </summary>
        public ReturnDataVM GetThreshold(DataRetrieverTypeVM dataToObtain)
        {
            ReturnDataVM result = null;
            result = SpaceOccupancy(dataToObtain);


            return result;
        }

        /// <summary>
        /// Fills a ReturnDataVM according to the request's metric code. L codes and the bare SS01
        /// and DS01 codes set Threshold1 and Threshold2 only. _T1 codes then copy Threshold1 into
        /// Data, and _T2 codes copy Threshold2 into Data. Each case computes both slots before
        /// copying, so Data always mirrors a final slot value.
        /// </summary>
        private ReturnDataVM SpaceOccupancy(DataRetrieverTypeVM dataToObtain)
        {
            var result = new ReturnDataVM();

            switch (dataToObtain.MetricCodeEnum)
            {
                // These codes fall straight to the end and return the freshly created ReturnDataVM
                // with no slot or Data set, the same outcome as an unlisted code.
                case MetricCode.SO01A:
                case MetricCode.SO09A_PC:
                case MetricCode.SO09A_PL:
                case MetricCode.SO10A_PC:
                case MetricCode.SO10A_PL:
                case MetricCode.WA04A:
                case MetricCode.WA04T:
                case MetricCode.WA05A:
                case MetricCode.WA05T:
                case MetricCode.SO11T:
                case MetricCode.SO11A:
                    break;
                // Looks up stored SO01 configurations for the requested level and first id, with
                // fixed defaults of 50 and 100 when a slot has no stored value.
                case MetricCode.SO01L:
                    {
                        List<MetricThresholdConfigurations> metricThresholdConfigurations = new List<MetricThresholdConfigurations>();

                        // Only slots 1 and 2 are read. A definition with any other ThresholdCount
                        // is ignored even if it is SO01.
                        List<int> ThresholdCount = new List<int> { 1, 2 };
                        // This query does not filter by server or company. A configuration matches
                        // on definition code SO01, the numeric DataLevel as Type, and the first
                        // requested id as TypeId. Any other ids in IDs are not used.
                        metricThresholdConfigurations = queryDataService.GetMetricThresholdConfigurationWhere(w => w.IsDeleted == false && ThresholdCount.Contains(w.MetricDefinition.ThresholdCount)
                                                                                                                    && w.MetricDefinition.MetricCode == Metric_code.SO01
                                                                                                                    && w.Type == (int)dataToObtain.DataLevel
                                                                                                                    && w.TypeId == dataToObtain.IDs.FirstOrDefault());
                        // Definition ids of the matched configurations. The next query uses them
                        // to attach each configuration's slot number.
                        IEnumerable<long> md_id_list = metricThresholdConfigurations.Select(s => s.MetricDefinitionId);

                        // Pairs each configuration's value with its definition's ThresholdCount. A
                        // configuration whose definition is soft-deleted has no partner and drops
                        // out of the join.
                        IEnumerable<MetricThresholdOutput> data2 = queryDataService.GetMetricDefinitionsWhere(w => w.IsDeleted == false && md_id_list.Contains(w.Id))
                            .Join(metricThresholdConfigurations, md => md.Id, mtc => mtc.MetricDefinitionId, (md, mtc) => new MetricThresholdOutput { Value = mtc.ThresholdValue, ThresholdCount = md.ThresholdCount });

                        // Slot 1 takes the first pair with ThresholdCount 1, or 50 if there is
                        // none. For example, a single pair {ThresholdCount 1, Value 60} gives
                        // Threshold1 = 60.
                        result.Threshold1 = data2.Where(w => w.ThresholdCount == 1).FirstOrDefault() == null ? 50 : data2.Where(w => w.ThresholdCount == 1).FirstOrDefault().Value;
                        // Slot 2 defaults to 100 in the same way. With only the slot-1 pair from
                        // the example above, Threshold2 becomes 100.
                        result.Threshold2 = data2.Where(w => w.ThresholdCount == 2).FirstOrDefault() == null ? 100 : data2.Where(w => w.ThresholdCount == 2).FirstOrDefault().Value;
                    }
                   
                    break;
                // Same lookup and defaults as SO01L. Afterwards the slot-1 value is also published
                // as Data.
                case MetricCode.SO01_T1:
                    {
                        List<MetricThresholdConfigurations> metricThresholdConfigurations = new List<MetricThresholdConfigurations>();

                        List<int> ThresholdCount = new List<int> { 1, 2 };
                        metricThresholdConfigurations = queryDataService.GetMetricThresholdConfigurationWhere(w => w.IsDeleted == false && ThresholdCount.Contains(w.MetricDefinition.ThresholdCount)
                                                                                                                    && w.MetricDefinition.MetricCode == Metric_code.SO01
                                                                                                                    && w.Type == (int)dataToObtain.DataLevel
                                                                                                                    && w.TypeId == dataToObtain.IDs.FirstOrDefault());
                        IEnumerable<long> md_id_list = metricThresholdConfigurations.Select(s => s.MetricDefinitionId);

                        IEnumerable<MetricThresholdOutput> data2 = queryDataService.GetMetricDefinitionsWhere(w => w.IsDeleted == false && md_id_list.Contains(w.Id))
                            .Join(metricThresholdConfigurations, md => md.Id, mtc => mtc.MetricDefinitionId, (md, mtc) => new MetricThresholdOutput { Value = mtc.ThresholdValue, ThresholdCount = md.ThresholdCount });

                        result.Threshold1 = data2.Where(w => w.ThresholdCount == 1).FirstOrDefault() == null ? 50 : data2.Where(w => w.ThresholdCount == 1).FirstOrDefault().Value;
                        result.Threshold2 = data2.Where(w => w.ThresholdCount == 2).FirstOrDefault() == null ? 100 : data2.Where(w => w.ThresholdCount == 2).FirstOrDefault().Value;

                        // Assigned after both slots so that Data carries the final slot-1 value,
                        // whether stored or the default 50.
                        result.Data = result.Threshold1;
                    }
                    break;
                // Same lookup and defaults as SO01L, then Data takes the slot-2 value.
                case MetricCode.SO01_T2:
                    {
                        List<MetricThresholdConfigurations> metricThresholdConfigurations = new List<MetricThresholdConfigurations>();

                        List<int> ThresholdCount = new List<int> { 1, 2 };
                        metricThresholdConfigurations = queryDataService.GetMetricThresholdConfigurationWhere(w => w.IsDeleted == false && ThresholdCount.Contains(w.MetricDefinition.ThresholdCount)
                                                                                                                    && w.MetricDefinition.MetricCode == Metric_code.SO01
                                                                                                                    && w.Type == (int)dataToObtain.DataLevel
                                                                                                                    && w.TypeId == dataToObtain.IDs.FirstOrDefault());
                        IEnumerable<long> md_id_list = metricThresholdConfigurations.Select(s => s.MetricDefinitionId);

                        IEnumerable<MetricThresholdOutput> data2 = queryDataService.GetMetricDefinitionsWhere(w => w.IsDeleted == false && md_id_list.Contains(w.Id))
                            .Join(metricThresholdConfigurations, md => md.Id, mtc => mtc.MetricDefinitionId, (md, mtc) => new MetricThresholdOutput { Value = mtc.ThresholdValue, ThresholdCount = md.ThresholdCount });

                        result.Threshold1 = data2.Where(w => w.ThresholdCount == 1).FirstOrDefault() == null ? 50 : data2.Where(w => w.ThresholdCount == 1).FirstOrDefault().Value;
                        result.Threshold2 = data2.Where(w => w.ThresholdCount == 2).FirstOrDefault() == null ? 100 : data2.Where(w => w.ThresholdCount == 2).FirstOrDefault().Value;
                        // Data carries the final slot-2 value, either stored or the default 100.
                        result.Data = result.Threshold2;
                    }
                    break;
                // SO02 codes read nothing from the database. The two slots are fixed at 50 and 80.
                case MetricCode.SO02L:
                    {
                        result.Threshold1 = 50;
                        result.Threshold2 = 80;
                    }
                    break;
                case MetricCode.SO02_T1:
                    {
                        result.Threshold1 = 50;
                        result.Threshold2 = 80;
                        // Data becomes 50, the fixed slot-1 value.
                        result.Data = result.Threshold1;
                    }
                    break;
                case MetricCode.SO02_T2:
                    {
                        result.Threshold1 = 50;
                        result.Threshold2 = 80;
                        // Data becomes 80, the fixed slot-2 value.
                        result.Data = result.Threshold2;
                    }
                    break;
                // SO09 codes are also fixed, at 5 and 10, without any query.
                case MetricCode.SO09L:
                    {
                        result.Threshold1 = 5;
                        result.Threshold2 = 10;
                    }
                    break;
                case MetricCode.SO09_T1:
                    {
                        result.Threshold1 = 5;
                        result.Threshold2 = 10;
                        // Data becomes 5.
                        result.Data = result.Threshold1;
                    }
                    break;
                case MetricCode.SO09_T2:
                    {
                        result.Threshold1 = 5;
                        result.Threshold2 = 10;
                        // Data becomes 10.
                        result.Data = result.Threshold2;
                    }
                    break;
                // Reads SO10 thresholds for the branch named by the first requested id. Each slot
                // falls back to 10 on its own, independently of the other slot.
                case MetricCode.SO10L:
                    {
                        // Converts the first id to an int and takes the first branch row with that
                        // BranchId. When no row matches, both definition lists below are empty and
                        // both slots become 10.
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        // Both slots use the same code, so only the ThresholdCount filter, 1 for
                        // databranch and 2 for dataserver, tells the slots apart.
                        string Metric1 = Metric_code.SO10.ToString();
                        string Metric2 = Metric_code.SO10.ToString();
                        // databranch holds the live slot-1 definitions for the branch's server and
                        // company. The branch's ServerGuid string is parsed into a Guid for the
                        // comparison. Include loads the configurations with the definitions, so
                        // the SelectMany below runs over data already in memory.
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        // dataserver holds the live slot-2 definitions under the same server,
                        // company and code filters as databranch.
                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        // The default of 10 is used when no definition exists for the slot, or
                        // when no live configuration exists for the requested level and id.
                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            // The level and id are taken from the request, not from the branch
                            // row, so a configuration must match the caller's DataLevel and first
                            // id exactly.
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            // Flattens the configurations of all slot-1 definitions and takes the
                            // first live one matching the level and id. For example, a stored
                            // value of 12 for Type 1, TypeId "7", requested at level 1 with id
                            // "7", gives Threshold1 = 12. With no match, the ?? yields 10.
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            // No slot-1 definition exists for this branch's server and company, or
                            // the branch itself was not found.
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            // Same selection as slot 1, drawn from the slot-2 definitions, again
                            // defaulting to 10.
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            // No slot-2 definition, or no branch, so the fixed default applies.
                            result.Threshold2 = 10;
                        }
                    }
                    break;
                // Same branch, definition and slot lookup as SO10L, then Data takes slot 1.
                case MetricCode.SO10_T1:
                    {
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        string Metric1 = Metric_code.SO10.ToString();
                        string Metric2 = Metric_code.SO10.ToString();
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                        // Set after both slots are resolved, so Data holds the final slot-1 value,
                        // stored or 10.
                        result.Data = result.Threshold1;
                    }
                    break;
                // Same lookup as SO10L, then Data takes slot 2.
                case MetricCode.SO10_T2:
                    {
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        string Metric1 = Metric_code.SO10.ToString();
                        string Metric2 = Metric_code.SO10.ToString();
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                        // Data holds the final slot-2 value, stored or 10.
                        result.Data = result.Threshold2;
                    }
                    break;
                case MetricCode.SS01:
                    {
                        // The branch is resolved the same way as for SO10: the first id as an int,
                        // first matching row, no server filter.
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        // Unlike SO10, the two slots come from two different codes: SS01_T1 holds
                        // slot 1 and SS01_T2 holds slot 2.
                        string Metric1 = Metric_code.SS01_T1.ToString();
                        string Metric2 = Metric_code.SS01_T2.ToString();
                        // Besides the code, the ThresholdCount filter still applies: only SS01_T1
                        // definitions marked as slot 1 feed Threshold1, and only SS01_T2
                        // definitions marked as slot 2 feed Threshold2.
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        // The slot rule is the same as for SO10. The default of 10 applies when
                        // the slot has no definition or no matching live configuration.
                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                    }
                    break;
                // Same two-code lookup as SS01, then Data takes slot 1.
                case MetricCode.SS01_T1:
                    {
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        string Metric1 = Metric_code.SS01_T1.ToString();
                        string Metric2 = Metric_code.SS01_T2.ToString();
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                        // Data mirrors the final Threshold1, stored or 10.
                        result.Data = result.Threshold1;
                    }
                    break;
                // Same two-code lookup as SS01, then Data takes slot 2.
                case MetricCode.SS01_T2:
                    {
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        string Metric1 = Metric_code.SS01_T1.ToString();
                        string Metric2 = Metric_code.SS01_T2.ToString();
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                        // Data mirrors the final Threshold2, stored or 10.
                        result.Data = result.Threshold2;
                    }
                    break;
                // Reads DS01_T1 slot-1 and DS01_T2 slot-2 definitions for the resolved branch's
                // server and company, with each slot defaulting to 10.
                case MetricCode.DS01:
                    {
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        // DS01 follows the SS01 pattern. DS01_T1 holds slot 1, DS01_T2 holds slot
                        // 2.
                        string Metric1 = Metric_code.DS01_T1.ToString();
                        string Metric2 = Metric_code.DS01_T2.ToString();
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                    }
                    break;
                // Same lookup as DS01, then Data takes slot 1.
                case MetricCode.DS01_T1:
                    {
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        string Metric1 = Metric_code.DS01_T1.ToString();
                        string Metric2 = Metric_code.DS01_T2.ToString();
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                        // Data mirrors the final Threshold1.
                        result.Data = result.Threshold1;
                    }
                    break;
                // Same lookup as DS01, then Data takes slot 2.
                case MetricCode.DS01_T2:
                    {
                        var branchInfo = retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == Convert.ToInt32(dataToObtain.IDs.FirstOrDefault())).FirstOrDefault();
                        string Metric1 = Metric_code.DS01_T1.ToString();
                        string Metric2 = Metric_code.DS01_T2.ToString();
                        List<MetricDefinitions> databranch = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric1 && x.ThresholdCount == 1 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        List<MetricDefinitions> dataserver = branchInfo == null ? new List<MetricDefinitions>() : retailCamControlPanelContext.MetricDefinitions.Where(x => x.MetricCode == Metric2 && x.ThresholdCount == 2 && x.ServerGuid == new Guid(branchInfo.ServerGuid) && x.CompanyId == branchInfo.CompanyId && x.IsDeleted == false).Include(x => x.MetricThresholdConfigurations).ToList();

                        if (!databranch.IsNullOrEmpty() && databranch.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold1 = Convert.ToInt32(databranch.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold1 = 10;
                        }

                        if (!dataserver.IsNullOrEmpty() && dataserver.Count() > 0)
                        {
                            int Type = dataToObtain.DataLevel.GetEnumInteger();
                            string TypeId = dataToObtain.IDs.FirstOrDefault();
                            result.Threshold2 = Convert.ToInt32(dataserver.SelectMany(s => s.MetricThresholdConfigurations.Where(w => w.Type == Type && w.TypeId == TypeId && w.IsDeleted == false)).FirstOrDefault()?.ThresholdValue ?? 10);
                        }
                        else
                        {
                            result.Threshold2 = 10;
                        }
                        // Data mirrors the final Threshold2.
                        result.Data = result.Threshold2;
                    }
                    break;
                // Unlisted codes return the empty result, just like the explicit no-op group at
                // the top of the switch.
                default:
                    break;
            }


            // The same fresh object is returned on every path. Callers should expect unset slots
            // and Data for codes that take no branch.
            return result;
        }

        /// <summary>
        /// Maps the base part of a metric code to a fixed default number, falling back to 100 when
        /// the base matches no listed constant. A null code makes Regex.Match throw an
        /// ArgumentNullException.
        /// </summary>
        private int GetCodeLevelDefaultThreshold(string MetricCode)
        {
            // \w covers letters, digits and underscore, and greedy backtracking makes the match
            // end at the last digit of the first word run. "SO10L" yields "SO10", "SO09A_PC"
            // yields "SO09", and "SO10_T1" stays whole because its final character is a digit.
            Regex regex = new Regex(@"\w+\d+");
            string letter = regex.Match(MetricCode).Value;

            // The extracted text is compared against the Metric_code constants, so only a code
            // whose base equals one of them picks up a specific default.
            switch (letter)
            {
                case Metric_code.HC01:
                case Metric_code.SO02:
                case Metric_code.SO04:
                    // Shared default for the three codes grouped above it.
                    return 80;
                case Metric_code.HC02:
                    return 200;
                case Metric_code.HC03:
                    return 96;
                case Metric_code.FA01:
                case Metric_code.FA02:
                    // Both grouped codes share this default.
                    return 1500;

                case Metric_code.SM01:
                    return 1000;
                case Metric_code.SM02:
                    return 500000;

                case Metric_code.SM03:
                case Metric_code.SM04:
                case Metric_code.WM01:
                    // The three grouped codes share this default.
                    return 30;
                case Metric_code.WA03:
                    return 1800;

                case Metric_code.QM02:
                case Metric_code.QM09:
                case Metric_code.SO09:
                case Metric_code.SO10:
                    // The four grouped codes share this default.
                    return 10;
                case Metric_code.QM03:
                case Metric_code.QM04:
                case Metric_code.QM05:
                    // The three grouped codes share this default.
                    return 120;
                case Metric_code.QM06:
                case Metric_code.QM07:
                case Metric_code.QM08:
                case Metric_code.PE04:
                    // The four grouped codes share this default.
                    return 180;
                case Metric_code.SB02:
                    return 90;
                case Metric_code.SB03:
                    return 5400;
                default:
                    // Returned for any base that matches no listed constant, including a code with
                    // no digit, where the match is empty.
                    return 100;
            }
        }
    }
}
