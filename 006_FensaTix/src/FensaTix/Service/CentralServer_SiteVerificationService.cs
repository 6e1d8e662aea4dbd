/*
 * Tracks verification progress for sites on one server and produces their accuracy reports.
 * ListOfSiteDevicesWithinAuditStages is the core query: it starts from the site's
 * CounterHealthCheck rows, can narrow them by usage configuration, builds one workspace per
 * counter, drops disabled ones, and keeps those whose audit stage is in a given set. The tuning,
 * QC and certification methods use it to ask whether any Main counter is still in an earlier
 * stage, then update a CentralServer_VerificationSite. GenerateReport replaces the site's video
 * links, sums recent footfall from a Presto view, stores accuracy and discrepancy, and replaces
 * the stored accuracy report, which GetReportDetail reads back with its URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaTix.Database;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Database.Workspace;
using FensaTix.DomainObject;
using FensaTix.DomainObject.ViewModel;
using FensaTix.TORTELIOEnum;
using FensaTix.Repository;
using FensaTix.Repository.CentralServerControl;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Repository.Workspace;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using Meta.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AccessToken = DataManagerAPI.ViewModels.AccessToken;
using CSC_AllServerBranchesRepository = FensaTix.Repository.AllServerBranchesRepository;
using PrestoUtility = DataManagerAPI.Helper.PrestoHelper;
using SiteVerificationActivityLogsRepository = FensaTix.Repository.DeviceVerificationActivityLogsRepository;

namespace FensaTix.Service
{

    /// <summary>
    /// Each instance is bound to one server GUID, and every query and record it writes is scoped by
    /// that GUID together with a site (branch) id.
    /// </summary>
    public class CentralServer_SiteVerificationService
    {
        private readonly AccessToken _accessToken;
        private readonly string _serverGuid;

        public CentralServer_SiteVerificationService(AccessToken accessToken, string serverGuid)
        {
            _accessToken = accessToken;
            _serverGuid = serverGuid;
        }

        #region Properties

        private CSC_AllServerBranchesRepository _allServerBranchesRepository;

        /// <summary>
        /// Creates the repository on first access and reuses it for the life of this service
        /// instance; the other instance repository properties below follow the same pattern.
        /// </summary>
        private CSC_AllServerBranchesRepository AllServerBranchesRepository
        {
            get
            {
                if (_allServerBranchesRepository == null) _allServerBranchesRepository = new CSC_AllServerBranchesRepository();
                return _allServerBranchesRepository;
            }
        }

        private Workspace_SiteVerificationDetailsRepository _workspace_siteVerificationDetailsRepository;
        private Workspace_SiteVerificationDetailsRepository Workspace_SiteVerificationDetailsRepository
        {
            get
            {
                if (_workspace_siteVerificationDetailsRepository == null) _workspace_siteVerificationDetailsRepository = new Workspace_SiteVerificationDetailsRepository();
                return _workspace_siteVerificationDetailsRepository;
            }
        }

        private CounterHealthCheckRepository _counterHealthCheckRepository;
        private CounterHealthCheckRepository CounterHealthCheckRepository
        {
            get
            {
                if (_counterHealthCheckRepository == null) _counterHealthCheckRepository = new CounterHealthCheckRepository();
                return _counterHealthCheckRepository;
            }
        }

        private RCCP_CounterUsageConfigurationRepository _RCCP_CounterUsageConfigurationRepository;
        private RCCP_CounterUsageConfigurationRepository RCCP_CounterUsageConfigurationRepository
        {
            get
            {
                if (_RCCP_CounterUsageConfigurationRepository == null) _RCCP_CounterUsageConfigurationRepository = new RCCP_CounterUsageConfigurationRepository();
                return _RCCP_CounterUsageConfigurationRepository;
            }
        }

        private SiteVerificationActivityLogsRepository _SiteVerificationActivityLogsRepository;
        private SiteVerificationActivityLogsRepository SiteVerificationActivityLogsRepository
        {
            get
            {
                if (_SiteVerificationActivityLogsRepository == null) _SiteVerificationActivityLogsRepository = new SiteVerificationActivityLogsRepository();
                return _SiteVerificationActivityLogsRepository;
            }
        }

        private Workspace_SiteVerificationVideoLinkRepository _Workspace_SiteVerificationVideoLinkRepository;
        private Workspace_SiteVerificationVideoLinkRepository Workspace_SiteVerificationVideoLinkRepository
        {
            get
            {
                if (_Workspace_SiteVerificationVideoLinkRepository == null) _Workspace_SiteVerificationVideoLinkRepository = new Workspace_SiteVerificationVideoLinkRepository();
                return _Workspace_SiteVerificationVideoLinkRepository;
            }
        }

        private CSC_AllServerSiteDailyFootfallDataRepository _CSC_AllServerSiteDailyFootfallDataRepository;
        private CSC_AllServerSiteDailyFootfallDataRepository CSC_AllServerSiteDailyFootfallDataRepository
        {
            get
            {
                if (_CSC_AllServerSiteDailyFootfallDataRepository == null) _CSC_AllServerSiteDailyFootfallDataRepository = new CSC_AllServerSiteDailyFootfallDataRepository();
                return _CSC_AllServerSiteDailyFootfallDataRepository;
            }
        }

        /// <summary>
        /// This cache is static, so one repository object is shared by every service instance and
        /// by the static GetReportDetail.
        /// </summary>
        private static Workspace_SiteReportRepository _Workspace_SiteReportRepository;
        private static Workspace_SiteReportRepository Workspace_SiteReportRepository
        {
            get
            {
                if (_Workspace_SiteReportRepository == null) _Workspace_SiteReportRepository = new Workspace_SiteReportRepository();
                return _Workspace_SiteReportRepository;
            }
        }

        /// <summary>
        /// Static like the report repository above, so one cached instance is shared across all
        /// service objects.
        /// </summary>
        private static CSC_DevexpressDashboardReportQueriesRepository _CSC_DevexpressDashboardReportQueriesRepository;
        private static CSC_DevexpressDashboardReportQueriesRepository CSC_DevexpressDashboardReportQueriesRepository
        {
            get
            {
                if (_CSC_DevexpressDashboardReportQueriesRepository == null) _CSC_DevexpressDashboardReportQueriesRepository = new CSC_DevexpressDashboardReportQueriesRepository();
                return _CSC_DevexpressDashboardReportQueriesRepository;
            }
        }

        #endregion

        #region COMPLETE SITE

        /// <summary>
        /// Stamps the site's last-tuned time only when no enabled Main counter at the site is still
        /// in a pre-tuning stage, and writes an activity log entry either way.
        /// </summary>
        internal void CompleteSiteTuning(long siteId)
        {
            var verSite = CentralServer_VerificationSite.Create(siteId, _serverGuid);
            //Preserve DR
            var auditStagesOfInterest = new List<VerificationAuditStage>() { };
            auditStagesOfInterest.Add(VerificationAuditStage.FootfallTuningCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.AuditCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.QcCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.QcRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteCertified);
            // The complement of the stages of interest. Enum.GetValues lists every defined stage
            // and Except removes the six above, so any other defined stage counts as still being
            // tuned.
            var otherAuditStages = ((IEnumerable<VerificationAuditStage>)Enum.GetValues(typeof(VerificationAuditStage))).Cast<VerificationAuditStage>().Except(auditStagesOfInterest).ToList();
            // Only counters configured with Main usage are checked, so devices with other usage
            // types never block the site.
            var otherDeviceUsageType = new List<DeviceUsageType>() { DeviceUsageType.Main };
            var flagHasOtherDevicesBeingTuned = HasSiteDevicesWithinAuditStages(siteId, otherAuditStages, otherDeviceUsageType);
            // Example: counter A is in AuditCompleted and counter B is in a stage outside the
            // list. The flag is true and the time is left unchanged; once B reaches
            // FootfallTuningCompleted, the flag turns false and the time is set.
            if (!flagHasOtherDevicesBeingTuned) verSite.UpdateLastTunedDateTime(DateTime.UtcNow);
            // The log records who and when through the server GUID, branch and UTC time; Id and
            // ActionDetails are passed as empty strings.
            var newSiteVerificationActivityLog = new SiteVerificationActivityLog()
            {
                Id = "",
                ServerGuid = _serverGuid,
                BranchId = siteId,
                Time = DateTime.UtcNow,
                ActionDetails = "",
            };
            SiteVerificationActivityLogsRepository.Create(newSiteVerificationActivityLog);
        }
        /// <summary>
        /// Uses the same stage set as CompleteSiteTuning. Here the flag is not used as a guard: the
        /// site is marked ready for QC exactly when no Main counter remains in an earlier stage,
        /// and marked not ready otherwise.
        /// </summary>
        internal void UpdateReadinessForSiteQC(long siteId)
        {
            var verSite = CentralServer_VerificationSite.Create(siteId, _serverGuid);
            //Preserve DR
            var auditStagesOfInterest = new List<VerificationAuditStage>() { };
            auditStagesOfInterest.Add(VerificationAuditStage.FootfallTuningCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.AuditCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.QcCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.QcRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteCertified);
            var otherAuditStages = ((IEnumerable<VerificationAuditStage>)Enum.GetValues(typeof(VerificationAuditStage))).Cast<VerificationAuditStage>().Except(auditStagesOfInterest).ToList();
            var otherDeviceUsageType = new List<DeviceUsageType>() { DeviceUsageType.Main };
            var flagHasOtherDevicesBeingTuned = HasSiteDevicesWithinAuditStages(siteId, otherAuditStages, otherDeviceUsageType);
            verSite.UpdateReadinessForSiteQc(!flagHasOtherDevicesBeingTuned);
        }
        /// <summary>
        /// FootfallTuningCompleted is left out of the stages of interest. That makes a device that
        /// has finished tuning but not audit count as pending, so QC is marked done only once every
        /// Main counter has reached AuditCompleted or later.
        /// </summary>
        internal void UpdateSiteQCDone(long siteId)
        {
            var verSite = CentralServer_VerificationSite.Create(siteId, _serverGuid);
            //Preserve QC
            var auditStagesOfInterest = new List<VerificationAuditStage>() { };
            auditStagesOfInterest.Add(VerificationAuditStage.AuditCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.QcCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.QcRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteCertified);
            var otherAuditStages = ((IEnumerable<VerificationAuditStage>)Enum.GetValues(typeof(VerificationAuditStage))).Cast<VerificationAuditStage>().Except(auditStagesOfInterest).ToList();
            var otherDeviceUsageType = new List<DeviceUsageType>() { DeviceUsageType.Main };
            var flagHasOtherDevicesBeingTuned = HasSiteDevicesWithinAuditStages(siteId, otherAuditStages, otherDeviceUsageType);
            verSite.UpdateSiteQCDone(!flagHasOtherDevicesBeingTuned);
        }

        /// <summary>
        /// Uses the same stage set as UpdateSiteQCDone. It reports its outcome through the status
        /// code instead of an exception.
        /// </summary>
        public Meta.Response.MethodResponse CertifySite(long siteId, long UserId)
        {
            var verSite = CentralServer_VerificationSite.Create(siteId, _serverGuid);
            var response = new Meta.Response.MethodResponse();
            //Preserve RQC
            var auditStagesOfInterest = new List<VerificationAuditStage>() { };
            auditStagesOfInterest.Add(VerificationAuditStage.AuditCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.QcCompleted);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.QcRejected);
            auditStagesOfInterest.Add(VerificationAuditStage.SiteCertified);
            var otherAuditStages = ((IEnumerable<VerificationAuditStage>)Enum.GetValues(typeof(VerificationAuditStage))).Cast<VerificationAuditStage>().Except(auditStagesOfInterest).ToList();
            var otherDeviceUsageType = new List<DeviceUsageType>() { DeviceUsageType.Main };
            var flagHasOtherDevicesBeingTuned = HasSiteDevicesWithinAuditStages(siteId, otherAuditStages, otherDeviceUsageType);
            // The certified time and certifying user are written only on success (status 200).
            // When any Main counter is still pending, the site is left unchanged and 500 is
            // returned.
            if (!flagHasOtherDevicesBeingTuned)
            {
                verSite.UpdateLastCertifiedDateTime(DateTime.UtcNow);
                verSite.UpdateCertifiedBy(UserId);
                response.StatusCode = 200;

            }
            else
            {
                response.StatusCode = 500;
            }
            // The activity log entry is written whether or not certification succeeded.
            var newSiteVerificationActivityLog = new SiteVerificationActivityLog()
            {
                Id = "",
                ServerGuid = _serverGuid,
                BranchId = siteId,
                Time = DateTime.UtcNow,
                ActionDetails = "",
            };
            SiteVerificationActivityLogsRepository.Create(newSiteVerificationActivityLog);
            return response;
        }

        #endregion

        #region HasSiteDevicesWithinAuditStages

        /// <summary>
        /// Passing a null filter means counters of every usage type are considered.
        /// </summary>
        public bool HasSiteDevicesWithinAuditStages(long siteId, List<VerificationAuditStage> auditStages)
        {
            return HasSiteDevicesWithinAuditStages(siteId, auditStages, null);
        }

        /// <summary>
        /// True when the filtered list below has at least one entry. Because the list is built from
        /// CounterHealthCheck rows, workspaces for counters missing from that table are never
        /// counted.
        /// </summary>
        public bool HasSiteDevicesWithinAuditStages(long siteId, List<VerificationAuditStage> auditStages, List<DeviceUsageType> deviceUsageTypeFilter)
        {
            //This step seems redundant, but in case there are any counters in workspace that are not in CounterHealthCheck, this step will remove them
            //Thus giving more assurance of accuracy
            var theseCounters = ListOfSiteDevicesWithinAuditStages(siteId, auditStages, deviceUsageTypeFilter);
            var flagHasAny = theseCounters.Count() > 0 ? true : false;
            return flagHasAny;
        }

        public List<VerificationWorkspace> ListOfSiteDevicesWithinAuditStages(long siteId, List<VerificationAuditStage> auditStages)
        {
            return ListOfSiteDevicesWithinAuditStages(siteId, auditStages, null);
        }

        /// <summary>
        /// Returns the enabled workspaces of this site's counters whose current audit stage is in
        /// auditStages. An empty auditStages list always yields an empty result.
        /// </summary>
        public List<VerificationWorkspace> ListOfSiteDevicesWithinAuditStages(long siteId, List<VerificationAuditStage> auditStages, List<DeviceUsageType> deviceUsageTypeFilter)
        {
            var filteredWorkspaces = new List<VerificationWorkspace>();

            // The starting set is the site's CounterHealthCheck rows for this server, not the
            // workspace table itself.
            var allCounters = CounterHealthCheckRepository.GetWhere(c => c.BranchId == siteId && c.ServerGuid == _serverGuid);
            var counterSerialList = allCounters.Select(s => s.Serial).ToList();
            // With a null filter, the usage-configuration lookup is skipped and all counters pass
            // on to the next step.
            if (deviceUsageTypeFilter != null)
            {
                // Only non-deleted configuration rows count. A counter with no configuration row
                // whose usage type is in the filter is dropped entirely when a filter is given.
                var counterUsageConfigs = RCCP_CounterUsageConfigurationRepository.GetWhere(w => counterSerialList.Contains(w.CounterSerial) && deviceUsageTypeFilter.Contains((DeviceUsageType)w.UsageType) && w.IsDeleted == false);
                // Distinct collapses counters that have several matching configuration rows, such
                // as one row per matching usage type.
                var FilteredCounterSerialList = counterUsageConfigs.Select(s => s.CounterSerial).Distinct().ToList();
                allCounters = allCounters.Where(c => FilteredCounterSerialList.Contains(c.Serial)).ToList();
            }
            // Builds one workspace per counter from its CompanySerial. Select is deferred, so the
            // factory calls run during the foreach below.
            var allWorkspaces = allCounters.Select(c => FensaTix.DomainObject.Factory.VerificationWorkspaceFactory.CreateInstance(c.CompanySerial));
            // Disabled counters are excluded before the stage check, so a disabled device never
            // blocks tuning, QC or certification.
            allWorkspaces = allWorkspaces.Where(w => w.IsCounterDisabled == false);
            foreach (var thisWorkspace in allWorkspaces)
            {
                var thisAuditStage = thisWorkspace.AuditStage;
                // Example: counters A (Main, AuditCompleted), B (Main, disabled) and C (no Main
                // config), asked about pre-audit stages with the Main filter. C is removed by the
                // filter, B by the disabled check, and A by the stage check, so the result is
                // empty.
                if (auditStages.Contains(thisAuditStage) == false) continue;
                filteredWorkspaces.Add(thisWorkspace);
            }

            return filteredWorkspaces;
        }

        #endregion

        #region Generate Report

        /// <summary>
        /// Creates a report for a verification site
        /// </summary>
        /// <param name="ReportType">Report type</param>
        /// <param name="siteId">Branch ID of verification site which is being reported</param>
        /// <param name="videoIds">File IDs of video evidence uploaded to the siteID</param>
        public void GenerateReport(SiteReportType ReportType, long siteId, List<long> videoIds)
        {
            // Insert Video IDs
            UpsertSiteVerificationVideos(siteId, videoIds);

            // A fresh GUID identifies the report record created below.
            var reportGuid = Guid.NewGuid();

            // Get Total IN and OUT
            var InNumber = 0;
            var OutNumber = 0;

            // Single quotes in the server GUID are doubled so they stay inside the SQL string
            // literal. The branch id is a long, so it is appended directly.
            var query = "select * from hive.default.allserversitedailyfootfalldata_last14d_view where serverguid = '" + _serverGuid?.Replace("'", "''") + "' and BranchId = " + siteId.ToString();
            DataManagerAPI.ViewModels.MethodResponse responsePresto = PrestoUtility.QueryPrestoDB(query, true, false);

            if (responsePresto.IsSuccessful && !string.IsNullOrEmpty(responsePresto.Message))
            {
                // The response text is a JSON object whose "data" member holds the rows; it is
                // re-serialised and deserialised into view models.
                var json = JObject.Parse(responsePresto.Message)["data"].ToString(Formatting.None);
                var siteFootfallData = JsonConvert.DeserializeObject<List<AllServerSiteDailyFootfallDataLast14dViewVM>>(json);
                // Rows are sorted oldest first and TakeLast(3) keeps the three most recent, or all
                // of them if there are fewer. Example: five daily rows keep the last three days.
                var fromDate = siteFootfallData.OrderBy(o => o.ValueDateTime).TakeLast(3).ToList();
                // Pfc01 summed over those rows is the IN total and Pfc02 is the OUT total; each
                // sum is cast to int.
                InNumber = (int)fromDate.Select(s => s.Pfc01).ToList().Sum();
                OutNumber = (int)fromDate.Select(s => s.Pfc02).ToList().Sum();
            }

            // Get Accuracy
            var accuracyCalculator = new AccuracyCalculator();
            var inAccuracy = accuracyCalculator.CalculateInOutAccuracy(InNumber, OutNumber);

            // Get Discrepancy
            var discrepancyCalculator = new DiscrepancyCalculator();
            var inDiscrepancy = discrepancyCalculator.CalculateInOutDiscrepancy(InNumber, OutNumber);

            // Save Footfall Data
            var verifiedSite = CentralServer_VerificationSite.Create(siteId, _serverGuid);
            // The computed accuracy and discrepancy are written to the verification site before
            // the report record is built.
            verifiedSite.UpdateSiteInOutAccuracy(inAccuracy);
            verifiedSite.UpdateSiteInOutDiscrepancy(inDiscrepancy);

            // Get meta data
            var site = AllServerBranchesRepository.GetWhere(w => w.ServerGuid == _serverGuid && w.BranchId == siteId).FirstOrDefault();

            var repository = new Workspace_SiteVerificationDetailsRepository();
            var verificationDetails = repository.GetWhere(w => w.ServerGuid == _serverGuid && w.BranchId == siteId).FirstOrDefault();
            // The metadata is serialised to JSON and stored on the report. Each percentage is the
            // calculator's value multiplied by 100 with "%" appended, and the certified date is
            // formatted as day.month.year.
            var meta = new
            {
                SiteCode = site.BranchCode,
                SiteName = site.BranchName,
                InNumber = InNumber,
                OutNumber = OutNumber,
                Discrepancy = (discrepancyCalculator.CalculateInOutDiscrepancy(InNumber, OutNumber) * 100).ToString() + "%",
                Accuracy = (accuracyCalculator.CalculateInOutAccuracy(InNumber, OutNumber) * 100).ToString() + "%",
                CertifiedOn = verificationDetails.SiteLastCertifiedDateTime.ToString("dd.MM.yyyy")
            };

            // The record is stored under the AccuracyReport type, which is the same key used for
            // deletion below and for lookup in GetReportDetail.
            var siteReport = new SiteReport()
            {
                ServerGuid = _serverGuid,
                BranchId = siteId,
                ReportType = (int)SiteReportType.AccuracyReport,
                ReportGuid = reportGuid.ToString(),
                Metadata = JsonConvert.SerializeObject(meta)
            };

            // Delete Old Report
            var siteReportOfInterest = Workspace_SiteReportRepository.GetWhere(w => w.ReportType == (int)SiteReportType.AccuracyReport && w.ServerGuid == _serverGuid && w.BranchId == siteId);
            Workspace_SiteReportRepository.DeleteRange(siteReportOfInterest);

            // Save Report
            Workspace_SiteReportRepository.Create(siteReport);
        }

        /// <summary>
        /// Static, so the server GUID is passed in rather than taken from an instance. It returns
        /// one entry for AccuracyReport and an empty list for any other type.
        /// </summary>
        public static List<ReportDetail> GetReportDetail(SiteReportType Type, long SiteId, string serverGuid)
        {
            List<ReportDetail> list = new List<ReportDetail>();
            string Url = "";
            string Metadata = "";
            string Guid = "";
            switch (Type)
            {
                case SiteReportType.AccuracyReport:

                    // Same quote-doubling as in GenerateReport. The URL stays empty when the query
                    // fails or returns no rows.
                    var AccuracyQuery = "select * from hive.default.site_accuracy_report_url_view where serverguid = '" + serverGuid?.Replace("'", "''") + "' and branchId = " + SiteId.ToString();
                    DataManagerAPI.ViewModels.MethodResponse responseData = PrestoUtility.QueryPrestoDB(AccuracyQuery, true, false);

                    if (responseData.IsSuccessful && !string.IsNullOrEmpty(responseData.Message))
                    {
                        var json = JObject.Parse(responseData.Message)["data"].ToString(Formatting.None);
                        // Only the first row returned is used; a row with a null url also gives an
                        // empty string.
                        var accuracyUrl = JsonConvert.DeserializeObject<List<SiteAccuracyReportUrlViewVM>>(json).FirstOrDefault();
                        Url = accuracyUrl?.url ?? "";
                    }

                    // Reads the record written by GenerateReport. When none exists, Metadata and
                    // Guid become empty strings rather than null.
                    var SiteReportData = Workspace_SiteReportRepository.GetWhere(w => w.ServerGuid == serverGuid && w.BranchId == SiteId && w.ReportType == (int)SiteReportType.AccuracyReport).FirstOrDefault();
                    Metadata = SiteReportData?.Metadata ?? "";
                    Guid = SiteReportData?.ReportGuid ?? "";
                    list.Add(new ReportDetail()
                    {
                        ReportType = SiteReportType.AccuracyReport,
                        Url = Url,
                        Metadata = Metadata,
                        Guid = Guid,
                    });
                    break;
                default:
                    break;
            }
            return list;
        }

        /// <summary>
        /// Replaces the site's entire set of video links, so the list passed in becomes the new
        /// complete set. An empty list removes every link, and a repeated id produces repeated
        /// links.
        /// </summary>
        private void UpsertSiteVerificationVideos(long siteId, List<long> videoIds)
        {
            var ListToCreate = new List<SiteVerificationVideoLink>();
            videoIds.ForEach(thisVideoId =>
            {
                ListToCreate.Add(new SiteVerificationVideoLink
                {
                    ServerGuid = _serverGuid,
                    BranchId = siteId,
                    VideoId = thisVideoId
                });
            });


            // Delete
            var existingList = Workspace_SiteVerificationVideoLinkRepository.GetWhere(w => w.ServerGuid == _serverGuid && w.BranchId == siteId).ToList();
            Workspace_SiteVerificationVideoLinkRepository.DeleteRange(existingList);

            // Create
            Workspace_SiteVerificationVideoLinkRepository.CreateRange(ListToCreate);
        }

        #endregion
    }
}
