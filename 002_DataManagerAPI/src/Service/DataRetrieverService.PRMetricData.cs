/*
 * Computes one metric value per call and stores it as a single dated row. GetData branches first
 * on the metric's data source and then on its metric code. Only MSSQL with codes PR01, PR02, PR04,
 * PR05, PR06 and PR07 does any work; FC01, FC02, SO01, DRUID and unlisted codes write nothing.
 * Each working case filters branch or device view rows through Shared.queryDataService, narrows
 * them by the ids or codes in DataInput.Query when present, and drops rows whose ServerGuid equals
 * otherServerGuid or whose trimmed company name is blank. The resulting count or sum is wrapped in
 * a QueryOutput stamped with Query.ValueDateTime.Start and passed with the metric to
 * InsertQueryOutput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Helpers;
using Database;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        /// <summary>
        /// Reads the request from DataInput.Query and the caller role from DecryptedAccessToken,
        /// both members of this partial class, so they must be set before the call. Nothing is
        /// returned: the only effect is the insert made inside the matching case, and each case
        /// builds its own local list.
        /// </summary>
        public void GetData(ViewModels.MetricVM Metric)
        {
            // Every filter lambda below captures Query. TypeId and TypeCode must not be null,
            // because each case calls Count() on them before any other check.
            var Query = DataInput.Query;
            // Every working case reassigns this list before use, so this first empty list is never
            // inserted.
            List<ViewModels.QueryOutput> dataVM = new List<ViewModels.QueryOutput>();

            // There is no default arm, so a data source other than MSSQL or DRUID falls through
            // without writing anything.
            switch (Metric.DataSource)
            {
                // An unlisted metric code falls through the inner switch and reaches the outer
                // break, again writing nothing.
                case EnumItem.DataRetrievalDataSource.MSSQL:
                    switch (Metric.MetricCode)
                    {
                        // FC01, FC02 and SO01 are accepted but do nothing, so no row is stored for
                        // them.
                        case "FC01":
                            break;
                        case "FC02":
                            break;
                        case "SO01":
                            break;
                        case "PR01":
                            // PR01 runs only when the role string is superadmin; for any other
                            // role the case ends with no query and no stored row.
                            if (DecryptedAccessToken.Role == "superadmin")
                            {
                                List<Databases.RetailCamControlPanel.AllServerBranchView> tempBranchList = new List<Databases.RetailCamControlPanel.AllServerBranchView>();
                                dataVM = new List<ViewModels.QueryOutput>();
                                // This is midnight of the current UTC day. The filters subtract
                                // one day, so at 15:00 UTC the cutoff is midnight at the start of
                                // the previous UTC day, and only branches updated since then are
                                // kept.
                                var UTC_Date_PR01 = DateTime.UtcNow.Date;

                                // The three arms are tried in order, so when TypeId and TypeCode
                                // are both non-empty only TypeId is applied and the codes are
                                // ignored.
                                if (Query.TypeId.Count() == 0 && Query.TypeCode.Count() == 0)
                                {
                                    // A branch counts when it was updated within the window and
                                    // any one flag is raised: a positive device-problem, step,
                                    // spike or fold count; an InOutDiscrepancy of magnitude 10 or
                                    // more (-12 matches, 9 does not); an OccupancyQualityScore of
                                    // 50 or less; or a CountingAggregationStatus of 0, 3 or 4. A
                                    // branch with several flags is still counted once.
                                    tempBranchList = Shared.queryDataService.GetAllServerBranchViewWhere(w => w.UpdatedDateTime >= UTC_Date_PR01.AddDays(-1) && w.ServerGuid != otherServerGuid && w.CompanyName.Trim() != "" &&
                                     (w.OfflineDeviceCount > 0 || w.HighTemperatureDeviceCount > 0 || w.LowStorageDeviceCount > 0 || w.LowMemoryDeviceCount > 0 || w.FrequentRebootDeviceCount > 0 || w.RaspicamNotRunningDeviceCount > 0 ||
                                     w.CameraIsNotDetectedDeviceCount > 0 || w.StepChangeCount > 0 || w.SpikeCount > 0 || w.SpaceOccupancyFoldCount > 0 || w.InOutDiscrepancy >= 10 || w.InOutDiscrepancy <= -10 || w.OccupancyQualityScore <= 50 || w.CountingAggregationStatus == 0 || w.CountingAggregationStatus == 3 || w.CountingAggregationStatus == 4)).ToList();
                                }
                                else if(Query.TypeId.Count() != 0)
                                {
                                    // BranchId is converted to long so it can be matched against
                                    // the TypeId entries. The time window and flag tests are the
                                    // same as in the unfiltered arm.
                                    tempBranchList = Shared.queryDataService.GetAllServerBranchViewWhere(w => Query.TypeId.Contains(Convert.ToInt64(w.BranchId)) && w.UpdatedDateTime >= UTC_Date_PR01.AddDays(-1) && w.ServerGuid != otherServerGuid && w.CompanyName.Trim() != "" &&
                                     (w.OfflineDeviceCount > 0 || w.HighTemperatureDeviceCount > 0 || w.LowStorageDeviceCount > 0 || w.LowMemoryDeviceCount > 0 || w.FrequentRebootDeviceCount > 0 || w.RaspicamNotRunningDeviceCount > 0 ||
                                     w.CameraIsNotDetectedDeviceCount > 0 || w.StepChangeCount > 0 || w.SpikeCount > 0 || w.SpaceOccupancyFoldCount > 0 || w.InOutDiscrepancy >= 10 || w.InOutDiscrepancy <= -10 || w.OccupancyQualityScore <= 50 || w.CountingAggregationStatus == 0 || w.CountingAggregationStatus == 3 || w.CountingAggregationStatus == 4)).ToList();
                                }
                                else if(Query.TypeCode.Count() != 0)
                                {
                                    // BranchCode is compared against TypeCode here.
                                    tempBranchList = Shared.queryDataService.GetAllServerBranchViewWhere(w => Query.TypeCode.Contains(w.BranchCode) && w.UpdatedDateTime >= UTC_Date_PR01.AddDays(-1) && w.ServerGuid != otherServerGuid && w.CompanyName.Trim() != "" &&
                                     (w.OfflineDeviceCount > 0 || w.HighTemperatureDeviceCount > 0 || w.LowStorageDeviceCount > 0 || w.LowMemoryDeviceCount > 0 || w.FrequentRebootDeviceCount > 0 || w.RaspicamNotRunningDeviceCount > 0 ||
                                     w.CameraIsNotDetectedDeviceCount > 0 || w.StepChangeCount > 0 || w.SpikeCount > 0 || w.SpaceOccupancyFoldCount > 0 || w.InOutDiscrepancy >= 10 || w.InOutDiscrepancy <= -10 || w.OccupancyQualityScore <= 50 || w.CountingAggregationStatus == 0 || w.CountingAggregationStatus == 3 || w.CountingAggregationStatus == 4)).ToList();
                                }

                                // The row is stamped with the start of the requested window, while
                                // the filter above uses the current UTC clock, so the stored date
                                // and the data window are set independently. Total is the number
                                // of flagged branches, or zero when none match.
                                dataVM.Add(new ViewModels.QueryOutput() {
                                    ValueDateTime = Query.ValueDateTime.Start,
                                    Total = tempBranchList.Count()
                                });

                                // dataVM holds exactly one row here, so this makes a single insert
                                // paired with Metric.
                                dataVM.ForEach(p =>
                                {
                                    Database.Shared.queryDataService.InsertQueryOutput(p, Metric);
                                });
                            }
                            break;
                        // Unlike PR01, PR02 has no role check. It works on device rows rather than
                        // branch rows and applies no time window.
                        case "PR02":
                            dataVM = new List<ViewModels.QueryOutput>();
                            var tempDeviceList5 = new List<Databases.RetailCamControlPanel.AllServerDeviceView>();
                            // Thresholds come only from configuration rows with CompanyId 4 and
                            // MetricCode PR02. Each of the four is looked up by its
                            // ThresholdDefinition name below, and any that is absent falls back to
                            // a built-in default.
                            var tempThresholdViewList = Shared.queryDataService.GetThresholdConfigurationViewWhere(w => w.CompanyId == 4 && w.MetricCode == "PR02").ToList();

                            // FirstOrDefault takes the first row with this definition, so later
                            // duplicates are ignored. When there is no such row the result is the
                            // type's default, which the check below replaces with 200.
                            var StorageThreshold = tempThresholdViewList.Where(w => w.ThresholdDefinition == "StorageThreshold").Select(w => w.ThresholdValue).FirstOrDefault();
                            if (StorageThreshold.IsNullOrEmpty())
                            {
                                StorageThreshold = 200;
                            }
                            // The value is scaled by one million before the comparison with
                            // CounterStorageSize: the default 200 becomes 200,000,000, and a
                            // device at or below that value is flagged.
                            StorageThreshold = StorageThreshold * 1000000;

                            // Devices with RebootCount at or above this value are flagged. With
                            // the default of 3, a device with 3 reboots matches and one with 2
                            // does not.
                            var RebootCountThreshold = tempThresholdViewList.Where(w => w.ThresholdDefinition == "RebootThreshold").Select(w => w.ThresholdValue).FirstOrDefault();
                            if (RebootCountThreshold.IsNullOrEmpty())
                            {
                                RebootCountThreshold = 3;
                            }

                            // The memory threshold is read the same way and defaults to 200 before
                            // the division below.
                            var MemoryThreshold = tempThresholdViewList.Where(w => w.ThresholdDefinition == "MemoryThreshold").Select(w => w.ThresholdValue).FirstOrDefault();
                            if (MemoryThreshold.IsNullOrEmpty())
                            {
                                MemoryThreshold = 200;
                            }
                            // Dividing by 0.000128 turns the default 200 into 1,562,500; devices
                            // whose CounterMemorySize is at or below the result are flagged.
                            MemoryThreshold = MemoryThreshold / 0.000128;

                            // Temperature is compared without scaling. With the default 75, a
                            // reading of 75 or more flags the device.
                            var TemperatureThreshold = tempThresholdViewList.Where(w => w.ThresholdDefinition == "TempThreshold").Select(w => w.ThresholdValue).FirstOrDefault();
                            if (TemperatureThreshold.IsNullOrEmpty())
                            {
                                TemperatureThreshold = 75;
                            }

                            // A device is counted when any one of the six conditions holds, and
                            // each threshold comparison is inclusive. As in PR01, TypeId wins over
                            // TypeCode when both are present.
                            if (Query.TypeId.Count() == 0 && Query.TypeCode.Count() == 0)
                            {
                                /// Total PR02
                                tempDeviceList5 = Shared.queryDataService.GetAllServerDeviceViewsWhere(w =>
                                w.ServerGuid != otherServerGuid && w.CompanyName.Trim() != "" &&
                                ((double?)w.CounterStorageSize <= StorageThreshold || (double?)w.RebootCount >= RebootCountThreshold || w.RaspicamNotRunning == true ||
                                w.CameraNotDetected == true || (double?)w.CounterMemorySize <= MemoryThreshold || w.Temperature >= TemperatureThreshold)
                                );
                            }
                            else if (Query.TypeId.Count() != 0)
                            {
                                // TypeId values are turned into strings here because this arm
                                // matches them against the device Serial. The TypeCode arm matches
                                // its codes against Serial directly.
                                var tempTypeIdList = Query.TypeId.Select(t => t.ToString()).ToList();
                                /// Total PR02
                                tempDeviceList5 = Shared.queryDataService.GetAllServerDeviceViewsWhere(w =>
                                tempTypeIdList.Contains(w.Serial) &&
                                w.ServerGuid != otherServerGuid && w.CompanyName.Trim() != "" &&
                                ((double?)w.CounterStorageSize <= StorageThreshold || (double?)w.RebootCount >= RebootCountThreshold || w.RaspicamNotRunning == true ||
                                w.CameraNotDetected == true || (double?)w.CounterMemorySize <= MemoryThreshold || w.Temperature >= TemperatureThreshold)
                                );
                            }
                            else if (Query.TypeCode.Count() != 0)
                            {
                                /// Total PR02
                                tempDeviceList5 = Shared.queryDataService.GetAllServerDeviceViewsWhere(w =>
                                Query.TypeCode.Contains(w.Serial) &&
                                w.ServerGuid != otherServerGuid && w.CompanyName.Trim() != "" &&
                                ((double?)w.CounterStorageSize <= StorageThreshold || (double?)w.RebootCount >= RebootCountThreshold || w.RaspicamNotRunning == true ||
                                w.CameraNotDetected == true || (double?)w.CounterMemorySize <= MemoryThreshold || w.Temperature >= TemperatureThreshold)
                                );
                            }

                            // Devices are grouped by the issue label
                            // _CalculateAllServerDeviceViewIssue returns for each one, then
                            // counted per label. Every device lands in exactly one group, so the
                            // sum stored below equals the number of matched devices, and the
                            // ordering does not change it.
                            var PR02Result = tempDeviceList5.GroupBy(branch => new
                            {
                                Branch = _CalculateAllServerDeviceViewIssue(branch)
                            }).Select(group => new ViewModels.PR02_Output()
                            {
                                Issue = group.Key.Branch,
                                DeviceCount = group.Count()
                            }).OrderBy(o => o.Issue).ToList();

                            // The stored row carries the date and the sum of the grouped PR02
                            // counts.
                            dataVM.Add(new ViewModels.QueryOutput()
                            {
                                ValueDateTime = Query.ValueDateTime.Start,
                                Total = PR02Result.Sum(s => s.DeviceCount)
                            });

                            // As in every working case, this inserts the single row built just
                            // above.
                            dataVM.ForEach(p =>
                            {
                                Database.Shared.queryDataService.InsertQueryOutput(p, Metric);
                            });
                            break;
                        // PR04 counts branches with no time window and no flag test, only the
                        // server and company-name exclusions.
                        case "PR04":
                            dataVM = new List<ViewModels.QueryOutput>();

                            // Once either list is non-empty, the arm below picks the level from
                            // Query.Type, not from which list is filled, unlike PR01 and PR02.
                            if (Query.TypeId.Count() == 0 && Query.TypeCode.Count() == 0)
                            {
                                /// Total Branch
                                var totalBranch = Shared.queryDataService.GetAllServerBranchViewWhere(x => x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "").Count();

                                dataVM.Add(new ViewModels.QueryOutput()
                                {
                                    ValueDateTime = Query.ValueDateTime.Start,
                                    Total = totalBranch
                                });
                            }
                            else if (Query.TypeId.Count() != 0 || Query.TypeCode.Count() != 0)
                            {
                                /// Total Branch
                                long tempAlias = 0;
                                // At branch level a branch is kept when its BranchId is in TypeId
                                // or its BranchCode is in TypeCode, so both lists apply together.
                                // With ids [5] and codes ["A1"], a branch matching either one
                                // counts once.
                                if (Query.Type == EnumItem.DataRetrievalLevel.Branch)
                                {
                                    tempAlias = Shared.queryDataService.GetAllServerBranchViewWhere(x => (Query.TypeId.Contains(x.BranchId) || Query.TypeCode.Contains(x.BranchCode)) && x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "").Count();
                                }
                                else if (Query.Type == EnumItem.DataRetrievalLevel.Company)
                                {
                                    // At company level only TypeId is matched, against CompanyId;
                                    // TypeCode plays no part here.
                                    tempAlias = Shared.queryDataService.GetAllServerBranchViewWhere(x => (Query.TypeId.Contains(x.CompanyId)) && x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "").Count();
                                }

                                // If Query.Type is neither Branch nor Company, tempAlias stays 0
                                // and a row with Total 0 is still stored.
                                dataVM.Add(new ViewModels.QueryOutput()
                                {
                                    ValueDateTime = Query.ValueDateTime.Start,
                                    Total = tempAlias
                                });
                            }

                            dataVM.ForEach(p =>
                            {
                                Database.Shared.queryDataService.InsertQueryOutput(p, Metric);
                            });
                            break;
                        // PR05 mirrors PR04 but counts device rows, again with no time window or
                        // health test.
                        case "PR05":
                            dataVM = new List<ViewModels.QueryOutput>();

                            // With no ids or codes, every device outside the excluded server and
                            // blank company names is counted.
                            if (Query.TypeId.Count() == 0 && Query.TypeCode.Count() == 0)
                            {
                                /// Total Device
                                var totalDevice = Shared.queryDataService.GetAllServerDeviceViewsWhere(x => x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "").Count();

                                dataVM.Add(new ViewModels.QueryOutput()
                                {
                                    ValueDateTime = Query.ValueDateTime.Start,
                                    Total = totalDevice
                                });
                            }
                            else if (Query.TypeId.Count() != 0 || Query.TypeCode.Count() != 0)
                            {
                                /// Total Device
                                long tempAlias = 0;
                                if (Query.Type == EnumItem.DataRetrievalLevel.Branch)
                                {
                                    tempAlias = Shared.queryDataService.GetAllServerDeviceViewsWhere(x => (Query.TypeId.Contains(x.BranchId) || Query.TypeCode.Contains(x.BranchCode)) && x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "").Count();
                                }
                                else if (Query.Type == EnumItem.DataRetrievalLevel.Company)
                                {
                                    // Unlike PR04, company level here also accepts a CompanyCode
                                    // listed in TypeCode.
                                    tempAlias = Shared.queryDataService.GetAllServerDeviceViewsWhere(x => (Query.TypeId.Contains(x.CompanyId) || Query.TypeCode.Contains(x.CompanyCode)) && x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "").Count();
                                }

                                dataVM.Add(new ViewModels.QueryOutput()
                                {
                                    ValueDateTime = Query.ValueDateTime.Start,
                                    Total = tempAlias
                                });
                            }

                            // Inserts the single PR05 row, including a zero total when Query.Type
                            // matched neither level.
                            dataVM.ForEach(p =>
                            {
                                Database.Shared.queryDataService.InsertQueryOutput(p, Metric);
                            });
                            break;
                        // PR06 counts devices whose IsOnline is 0, grouping them by Alias before
                        // summing.
                        case "PR06":
                            dataVM = new List<ViewModels.QueryOutput>();
                            var PR06_result = new List<ViewModels.PR06_Output>();
                            var UTC_Date_PR06 = DateTime.UtcNow.Date;

                            if (Query.TypeId.Count() == 0 && Query.TypeCode.Count() == 0)
                            {
                                // Grouping by Alias and counting gives one entry per alias. Every
                                // device falls into one group, so the stored total equals the
                                // number of offline devices matched; aliases with 2 and 3 offline
                                // devices give 5.
                                PR06_result = Shared.queryDataService.GetAllServerDeviceViewsWhere(x => x.IsOnline == 0 && x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "")
                                    .GroupBy(branch => new
                                    {
                                        Alias = branch.Alias
                                    }).Select(group => new ViewModels.PR06_Output()
                                    {
                                        TidakAktif = group.Count(),
                                        BranchAlias = group.Key.Alias
                                    }).OrderBy(o => o.BranchAlias).ToList();

                                // As in PR02, a dated row is stored with the sum of the per-alias
                                // counts.
                                dataVM.Add(new ViewModels.QueryOutput()
                                {
                                    ValueDateTime = Query.ValueDateTime.Start,
                                    Total = PR06_result.Sum(s => s.TidakAktif)
                                });
                            }
                            else if (Query.TypeId.Count() != 0 || Query.TypeCode.Count() != 0)
                            {
                                // As in PR05, branch level matches ids against BranchId or codes
                                // against BranchCode, and company level matches ids against
                                // CompanyId or codes against CompanyCode.
                                if (Query.Type == EnumItem.DataRetrievalLevel.Branch)
                                {
                                    PR06_result = Shared.queryDataService.GetAllServerDeviceViewsWhere(x => (Query.TypeId.Contains(x.BranchId) || Query.TypeCode.Contains(x.BranchCode)) && x.IsOnline == 0 && x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "")
                                    .GroupBy(branch => new
                                    {
                                        Alias = branch.Alias
                                    }).Select(group => new ViewModels.PR06_Output()
                                    {
                                        TidakAktif = group.Count(),
                                        BranchAlias = group.Key.Alias
                                    }).OrderBy(o => o.BranchAlias).ToList();
                                }
                                else if (Query.Type == EnumItem.DataRetrievalLevel.Company)
                                {
                                    PR06_result = Shared.queryDataService.GetAllServerDeviceViewsWhere(x => (Query.TypeId.Contains(x.CompanyId) || Query.TypeCode.Contains(x.CompanyCode)) && x.IsOnline == 0 && x.ServerGuid != otherServerGuid && x.CompanyName.Trim() != "")
                                    .GroupBy(branch => new
                                    {
                                        Alias = branch.Alias
                                    }).Select(group => new ViewModels.PR06_Output()
                                    {
                                        TidakAktif = group.Count(),
                                        BranchAlias = group.Key.Alias
                                    }).OrderBy(o => o.BranchAlias).ToList();
                                }

                                // If Query.Type is neither level, PR06_result stays the empty list
                                // made above and the stored total is 0.
                                dataVM.Add(new ViewModels.QueryOutput()
                                {
                                    ValueDateTime = Query.ValueDateTime.Start,
                                    Total = PR06_result.Sum(s => s.TidakAktif)
                                });
                            }

                            dataVM.ForEach(p =>
                            {
                                Database.Shared.queryDataService.InsertQueryOutput(p, Metric);
                            });
                            break;
                        // PR07 does not look at TypeId or TypeCode. It always takes every branch
                        // updated since midnight of the previous UTC day and splits them into six
                        // counts.
                        case "PR07":
                            dataVM = new List<ViewModels.QueryOutput>();
                            var result = new List<ViewModels.PR07_Output>();
                            var UTC_Date = DateTime.UtcNow.Date;

                            // This one set of branches feeds all six counts below, so they share
                            // the same time window and exclusions.
                            var allServerBranch_PR07 = Shared.queryDataService.GetAllServerBranchViewWhere(w => w.UpdatedDateTime >= UTC_Date.AddDays(-1) && w.ServerGuid != otherServerGuid && w.CompanyName.Trim() != "");

                            // A branch raising flags in several categories is counted in each, so
                            // the stored sum can exceed the number of branches: one with
                            // OfflineDeviceCount 2 and OccupancyQualityScore 40 adds 2. Type 1
                            // uses the device-problem counts that PR01 also tests.
                            result.Add(new ViewModels.PR07_Output()
                            {
                                AnalyzeType = "1",
                                Count = allServerBranch_PR07.Where(w => w.OfflineDeviceCount > 0 || w.HighTemperatureDeviceCount > 0 ||
                                w.LowStorageDeviceCount > 0 || w.LowMemoryDeviceCount > 0 || w.FrequentRebootDeviceCount > 0 ||
                                w.RaspicamNotRunningDeviceCount > 0 || w.CameraIsNotDetectedDeviceCount > 0).Count()
                            }); /// 3.1 Tidak Normal

                            // Type 2 counts branches with any positive step, spike or fold count,
                            // the same three that PR01 tests.
                            result.Add(new ViewModels.PR07_Output()
                            {
                                AnalyzeType = "2",
                                Count = allServerBranch_PR07.Where(w => w.StepChangeCount > 0 || w.SpikeCount > 0 || w.SpaceOccupancyFoldCount > 0).Count()
                            }); /// 3.2 Breakdown Not Valid

                            // A discrepancy of 10 or more in either direction counts, matching the
                            // PR01 test.
                            result.Add(new ViewModels.PR07_Output()
                            {
                                AnalyzeType = "3",
                                Count = allServerBranch_PR07.Where(w => w.InOutDiscrepancy >= 10 || w.InOutDiscrepancy <= -10).Count()
                            }); /// In - Out Discrepancy

                            // A score of exactly 50 is counted; 51 is not.
                            result.Add(new ViewModels.PR07_Output()
                            {
                                AnalyzeType = "4",
                                Count = allServerBranch_PR07.Where(w => w.OccupancyQualityScore <= 50).Count()
                            }); /// Occupancy Quality

                            // ServerStatus is tested only here, so a branch flagged only by a
                            // non-zero ServerStatus is counted by PR07 but not by PR01.
                            result.Add(new ViewModels.PR07_Output()
                            {
                                AnalyzeType = "5",
                                Count = allServerBranch_PR07.Where(w => w.ServerStatus != 0).Count()
                            }); /// Server Status

                            // Statuses 0, 3 and 4 count, the same set PR01 uses.
                            result.Add(new ViewModels.PR07_Output()
                            {
                                AnalyzeType = "6",
                                Count = allServerBranch_PR07.Where(w => w.CountingAggregationStatus == 0 || w.CountingAggregationStatus == 3 || w.CountingAggregationStatus == 4).Count()
                            }); /// Counting Aggregation Status

                            // The stored row holds the sum of the six PR07 counts, as PR02 and
                            // PR06 store the sum of theirs.
                            dataVM.Add(new ViewModels.QueryOutput()
                            {
                                ValueDateTime = Query.ValueDateTime.Start,
                                Total = result.Sum(s => s.Count)
                            });

                            // Inserts the single PR07 row carrying the combined total.
                            dataVM.ForEach(p =>
                            {
                                Database.Shared.queryDataService.InsertQueryOutput(p, Metric);
                            });
                            break;
                    }
                    // Ends the MSSQL arm after the inner switch, whichever metric code ran.
                    break;
                // DRUID is accepted but does no work, so no row is stored for that source.
                case EnumItem.DataRetrievalDataSource.DRUID:
                    break;
            }
        }
    }
}
