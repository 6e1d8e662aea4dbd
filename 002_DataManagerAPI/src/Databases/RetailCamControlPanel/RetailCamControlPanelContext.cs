/*
 * Defines the EF Core context for the RetailCamControlPanel SQL Server database: one DbSet per
 * table or view, plus mapping that fixes keys, views and relationships that conventions alone
 * would get wrong. A context gets its connection either from options handed to the options
 * constructor, as PMSqlConfig.MigrationSettings does, or from OnConfiguring when it was built
 * without options. OnModelCreating configures the entities one by one and ends by calling
 * OnModelCreatingPartial, so configuration placed there is applied last. Entities not named in
 * OnModelCreating are mapped by convention alone.
 */
using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.RetailCamControlPanel
{
    public partial class RetailCamControlPanelContext : DbContext
    {
        /// <summary>
        /// Parameterless constructor leaves options unset, so OnConfiguring supplies the connection.
        /// </summary>
        public RetailCamControlPanelContext()
        {
        }

        /// <summary>
        /// Takes ready-made options, for example from PMSqlConfig.MigrationSettings; because these
        /// already name SQL Server, OnConfiguring sees the builder as configured and leaves the
        /// connection alone.
        /// </summary>
        public RetailCamControlPanelContext(DbContextOptions<RetailCamControlPanelContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// Each DbSet puts its entity type into the model. Where no ToTable or ToView is given, EF
        /// Core uses the DbSet property name as the table name, so renaming one of these properties
        /// changes the table it queries; a set mapped with ToView below is read from that view
        /// instead.
        /// </summary>
        public virtual DbSet<AlertRules> AlertRules { get; set; }
        public virtual DbSet<AllCounterAllocationHistories> AllCounterAllocationHistories { get; set; }
        public virtual DbSet<AllServerAreas> AllServerAreas { get; set; }
        public virtual DbSet<AllServerBranchView> AllServerBranchView { get; set; }
        public virtual DbSet<AllServerBranchViewIndexed> AllServerBranchViewIndexed { get; set; }
        public virtual DbSet<AllServerBranches> AllServerBranches { get; set; }
        public virtual DbSet<AllServerCompanies> AllServerCompanies { get; set; }
        public virtual DbSet<AllServerDeviceView> AllServerDeviceView { get; set; }
        public virtual DbSet<AllServerSiteGroups> AllServerSiteGroups { get; set; }
        public virtual DbSet<AllServerUsers> AllServerUsers { get; set; }
        public virtual DbSet<AllUserAccessibleSiteListView> AllUserAccessibleSiteListView { get; set; }
        public virtual DbSet<AnnouncementMessages> AnnouncementMessages { get; set; }
        public virtual DbSet<AppInstances> AppInstances { get; set; }
        public virtual DbSet<AreaAppPermissions> AreaAppPermissions { get; set; }
        public virtual DbSet<AreaCameraLinkageView> AreaCameraLinkageView { get; set; }
        public virtual DbSet<AreaCameraLinks> AreaCameraLinks { get; set; }
        public virtual DbSet<AreaConfigurationSettings> AreaConfigurationSettings { get; set; }
        public virtual DbSet<AreaStaffHours> AreaStaffHours { get; set; }
        public virtual DbSet<AreaGroupTypeView> AreaGroupTypeView { get; set; }
        public virtual DbSet<AreaGroupTypes> AreaGroupTypes { get; set; }
        public virtual DbSet<AreaGroupView> AreaGroupView { get; set; }
        public virtual DbSet<AreaGroupingConfigurations> AreaGroupingConfigurations { get; set; }
        public virtual DbSet<AreaPlots> AreaPlots { get; set; }
        public virtual DbSet<AreaSpaceAmenities> AreaSpaceAmenities { get; set; }
        public virtual DbSet<AreaSpaceConfigurations> AreaSpaceConfigurations { get; set; }
        public virtual DbSet<AreaSpaceImages> AreaSpaceImages { get; set; }
        public virtual DbSet<AreaUsageSessions> AreaUsageSessions { get; set; }
        /// <summary>
        /// The only set whose type comes from the ViewModels namespace; OnModelCreating maps it,
        /// last of all, as a keyless view named ChartData.
        /// </summary>
        public virtual DbSet<ViewModels.ChartData> ChartData { get; set; }
        public virtual DbSet<AreaUsageSessionsSummaries> AreaUsageSessionsSummaries { get; set; }
        public virtual DbSet<BookingSchedules> BookingSchedules { get; set; }
        public virtual DbSet<BranchCurrentLocalTimeInfo> BranchCurrentLocalTimeInfo { get; set; }
        public virtual DbSet<BranchWorkspaceDetails> BranchWorkspaceDetails { get; set; }
        public virtual DbSet<BusBusTripLink> BusBusTripLink { get; set; }
        public virtual DbSet<BusRoutes> BusRoutes { get; set; }
        public virtual DbSet<BusSiteIdView> BusSiteIdView { get; set; }
        public virtual DbSet<BusStations> BusStations { get; set; }
        public virtual DbSet<BusTicketSalesDatas> BusTicketSalesDatas { get; set; }
        public virtual DbSet<BusTripStationLinks> BusTripStationLinks { get; set; }
        public virtual DbSet<BusTripStations> BusTripStations { get; set; }
        public virtual DbSet<BusTrips> BusTrips { get; set; }
        public virtual DbSet<CameraLineSettings> CameraLineSettings { get; set; }
        public virtual DbSet<ClientUserAccessibleSiteListView> ClientUserAccessibleSiteListView { get; set; }
        public virtual DbSet<Companies> Companies { get; set; }
        public virtual DbSet<CompanyBusPostProcessLogs> CompanyBusPostProcessLogs { get; set; }
        public virtual DbSet<CompanyBusPostProcesses> CompanyBusPostProcesses { get; set; }
        public virtual DbSet<CompanyDeviceUsageBills> CompanyDeviceUsageBills { get; set; }
        public virtual DbSet<CompanyEmailOutpostServers> CompanyEmailOutpostServers { get; set; }
        public virtual DbSet<CompanySettings> CompanySettings { get; set; }
        public virtual DbSet<CompanySiteAreaDeviceView> CompanySiteAreaDeviceView { get; set; }
        public virtual DbSet<CompanySupportContractSubscriptions> CompanySupportContractSubscriptions { get; set; }
        public virtual DbSet<ConfigurationUserGroups> ConfigurationUserGroups { get; set; }
        public virtual DbSet<CounterAllocationHistories> CounterAllocationHistories { get; set; }
        public virtual DbSet<CounterEnvironmentConstraintOptions> CounterEnvironmentConstraintOptions { get; set; }
        public virtual DbSet<CounterEnvironmentConstraints> CounterEnvironmentConstraints { get; set; }
        public virtual DbSet<CounterHealthChecks> CounterHealthChecks { get; set; }
        public virtual DbSet<CounterUsageConfigurations> CounterUsageConfigurations { get; set; }
        public virtual DbSet<CustomDashboardWidgets> CustomDashboardWidgets { get; set; }
        public virtual DbSet<CustomReports> CustomReports { get; set; }
        public virtual DbSet<DataSyncs> DataSyncs { get; set; }
        public virtual DbSet<DateCommentDetails> DateCommentDetails { get; set; }
        public virtual DbSet<DeviceListView> DeviceListView { get; set; }
        public virtual DbSet<DevicePathmapStatus> DevicePathmapStatus { get; set; }
        public virtual DbSet<DeviceConfigurationJobRequests> DeviceConfigurationJobRequests { get; set; }
        public virtual DbSet<DevicePlots> DevicePlots { get; set; }
        public virtual DbSet<DeviceProfileDetails> DeviceProfileDetails { get; set; }
        public virtual DbSet<DeviceProfiles> DeviceProfiles { get; set; }
        public virtual DbSet<DeviceTrackerView> DeviceTrackerView { get; set; }
        public virtual DbSet<DeviceTrackers> DeviceTrackers { get; set; }
        public virtual DbSet<DeviceUsages> DeviceUsages { get; set; }
        public virtual DbSet<DeviceVerificationDetails> DeviceVerificationDetails { get; set; }
        public virtual DbSet<EntityCommentDetails> EntityCommentDetails { get; set; }
        public virtual DbSet<EslAreaSpaceLinks> EslAreaSpaceLinks { get; set; }
        public virtual DbSet<EslCustomFieldTemplateLinks> EslCustomFieldTemplateLinks { get; set; }
        public virtual DbSet<EslCustomFieldValues> EslCustomFieldValues { get; set; }
        public virtual DbSet<EslCustomFields> EslCustomFields { get; set; }
        public virtual DbSet<EslTags> EslTags { get; set; }
        public virtual DbSet<EslactionLogs> EslactionLogs { get; set; }
        public virtual DbSet<Esltemplates> Esltemplates { get; set; }
        public virtual DbSet<FfareaMinuteOccupancyValues> FfareaMinuteOccupancyValues { get; set; }
        public virtual DbSet<Ffareas> Ffareas { get; set; }
        public virtual DbSet<FfbranchMinuteCarOccupancyValues> FfbranchMinuteCarOccupancyValues { get; set; }
        public virtual DbSet<FfbranchMinuteOccupancyValues> FfbranchMinuteOccupancyValues { get; set; }
        public virtual DbSet<FfbranchMinuteStaffOccupancyValues> FfbranchMinuteStaffOccupancyValues { get; set; }
        public virtual DbSet<FfbranchOperatingHourArchives> FfbranchOperatingHourArchives { get; set; }
        public virtual DbSet<FfbranchOperatingHours> FfbranchOperatingHours { get; set; }
        public virtual DbSet<FfbranchSpecialOperatingHours> FfbranchSpecialOperatingHours { get; set; }
        public virtual DbSet<FfbranchSummaryDailyReports> FfbranchSummaryDailyReports { get; set; }
        public virtual DbSet<FfbranchSummaryHourlyReports> FfbranchSummaryHourlyReports { get; set; }
        public virtual DbSet<Ffbranches> Ffbranches { get; set; }
        public virtual DbSet<FfcameraHourlyValues> FfcameraHourlyValues { get; set; }
        public virtual DbSet<FfcameraSettings> FfcameraSettings { get; set; }
        public virtual DbSet<FfcameraVersions> FfcameraVersions { get; set; }
        public virtual DbSet<Ffcameras> Ffcameras { get; set; }
        public virtual DbSet<Ffcommissions> Ffcommissions { get; set; }
        public virtual DbSet<Ffcorridors> Ffcorridors { get; set; }
        public virtual DbSet<FfcounterCameraHcs> FfcounterCameraHcs { get; set; }
        public virtual DbSet<ComponentConsumptionDetails> ComponentConsumptionDetails { get; set; }
        public virtual DbSet<ComponentList> ComponentList { get; set; }
        public virtual DbSet<FfpageAccesses> FfpageAccesses { get; set; }
        /// <summary>
        /// A different table from FfpageAccesses a line above: PageAccesses grants a string PageId
        /// to a company or a user, while FfpageAccesses grants a numeric Page to a user only and
        /// has a User navigation.
        /// </summary>
        public virtual DbSet<PageAccesses> PageAccesses { get; set; }
        public virtual DbSet<FfreportSummaryDailies> FfreportSummaryDailies { get; set; }
        public virtual DbSet<Ffservers> Ffservers { get; set; }
        public virtual DbSet<FfuserAccesses> FfuserAccesses { get; set; }
        public virtual DbSet<FfverificationStudyReports> FfverificationStudyReports { get; set; }
        public virtual DbSet<FfvideoSchedules> FfvideoSchedules { get; set; }
        public virtual DbSet<FolderSubscribers> FolderSubscribers { get; set; }
        public virtual DbSet<GeneralActionLogs> GeneralActionLogs { get; set; }
        public virtual DbSet<LocationAreaLinks> LocationAreaLinks { get; set; }
        public virtual DbSet<Locations> Locations { get; set; }
        public virtual DbSet<MacExclusions> MacExclusions { get; set; }
        public virtual DbSet<MagicMirrorCompanyLinks> MagicMirrorCompanyLinks { get; set; }
        /// <summary>
        /// MeshHubDetails is keyed on a string Id; EF Core generates no values for string keys, so
        /// Id has to be set before a row is added.
        /// </summary>
        public virtual DbSet<MeshHubDetails> MeshHubDetails { get; set; }
        public virtual DbSet<MetricDefinitions> MetricDefinitions { get; set; }
        public virtual DbSet<MetricThresholdConfigurations> MetricThresholdConfigurations { get; set; }
        public virtual DbSet<NotificationMessages> NotificationMessages { get; set; }
        public virtual DbSet<NotificationRecipients> NotificationRecipients { get; set; }
        public virtual DbSet<NotificationUserLinks> NotificationUserLinks { get; set; }
        public virtual DbSet<OccupancyDataManualLogs> OccupancyDataManualLogs { get; set; }
        public virtual DbSet<OperatingSiteView> OperatingSiteView { get; set; }
        public virtual DbSet<OptimizedDeviceTrackerView> OptimizedDeviceTrackerView { get; set; }
        public virtual DbSet<PrecountTrainLogs> PrecountTrainLogs { get; set; }
        public virtual DbSet<PredictiveAnalyzationValues> PredictiveAnalyzationValues { get; set; }
        public virtual DbSet<ProductBrands> ProductBrands { get; set; }
        public virtual DbSet<ProductCategories> ProductCategories { get; set; }
        public virtual DbSet<ProductDetails> ProductDetails { get; set; }
        public virtual DbSet<ProductSupportServicePrices> ProductSupportServicePrices { get; set; }
        public virtual DbSet<Products> Products { get; set; }
        public virtual DbSet<PublicHolidayConfigurations> PublicHolidayConfigurations { get; set; }
        public virtual DbSet<PublicHolidayLinks> PublicHolidayLinks { get; set; }
        public virtual DbSet<PulsarItems> PulsarItems { get; set; }
        public virtual DbSet<QueuePredictions> QueuePredictions { get; set; }
        public virtual DbSet<ReportDashboardTagTypeView> ReportDashboardTagTypeView { get; set; }
        public virtual DbSet<ReportDashboardTagTypes> ReportDashboardTagTypes { get; set; }
        public virtual DbSet<ReportDashboardTagView> ReportDashboardTagView { get; set; }
        public virtual DbSet<ReportDashboardTags> ReportDashboardTags { get; set; }
        public virtual DbSet<ReportSchedulerSettings> ReportSchedulerSettings { get; set; }
        public virtual DbSet<Roiview> Roiview { get; set; }
        public virtual DbSet<RuleActions> RuleActions { get; set; }
        public virtual DbSet<RuleEngineActions> RuleEngineActions { get; set; }
        public virtual DbSet<RuleTriggerConditions> RuleTriggerConditions { get; set; }
        public virtual DbSet<Rules> Rules { get; set; }
        public virtual DbSet<SalesTransactions> SalesTransactions { get; set; }
        public virtual DbSet<ScheduledNotifications> ScheduledNotifications { get; set; }
        public virtual DbSet<ServerIdentifications> ServerIdentifications { get; set; }
        public virtual DbSet<SiteDailyDataView> SiteDailyDataView { get; set; }
        public virtual DbSet<SiteFloorPlanView> SiteFloorPlanView { get; set; }
        public virtual DbSet<SiteFloorplanDetails> SiteFloorplanDetails { get; set; }
        public virtual DbSet<SiteGroupLinks> SiteGroupLinks { get; set; }
        public virtual DbSet<SiteGroups> SiteGroups { get; set; }
        public virtual DbSet<SiteHealthChecks> SiteHealthChecks { get; set; }
        public virtual DbSet<SiteHourlyDataView> SiteHourlyDataView { get; set; }
        public virtual DbSet<SiteDiscrepancySummaries> SiteDiscrepancySummaries { get; set; }
        public virtual DbSet<SiteProfileDetails> SiteProfileDetails { get; set; }
        public virtual DbSet<SiteTags> SiteTags { get; set; }
        public virtual DbSet<SupportServicePlans> SupportServicePlans { get; set; }
        public virtual DbSet<SystemSettings> SystemSettings { get; set; }
        public virtual DbSet<TestAllServerDeviceView> TestAllServerDeviceView { get; set; }
        public virtual DbSet<ThresholdConfigurationView> ThresholdConfigurationView { get; set; }
        public virtual DbSet<ThresholdMetricRules> ThresholdMetricRules { get; set; }
        public virtual DbSet<TimeZoneFunctionView> TimeZoneFunctionView { get; set; }
        public virtual DbSet<TimeZoneView> TimeZoneView { get; set; }
        public virtual DbSet<UpdateControls> UpdateControls { get; set; }
        public virtual DbSet<UserBookmarkedReports> UserBookmarkedReports { get; set; }
        public virtual DbSet<UserComments> UserComments { get; set; }
        public virtual DbSet<UserCpis> UserCpis { get; set; }
        public virtual DbSet<UserDefinedImportFileHeaderMappings> UserDefinedImportFileHeaderMappings { get; set; }
        public virtual DbSet<UserDevices> UserDevices { get; set; }
        public virtual DbSet<UserGroupLinks> UserGroupLinks { get; set; }
        public virtual DbSet<UserGroupSettings> UserGroupSettings { get; set; }
        public virtual DbSet<UserGroups> UserGroups { get; set; }
        public virtual DbSet<UserGroupsEmails> UserGroupsEmails { get; set; }
        public virtual DbSet<UserGroupsScheduledNotifications> UserGroupsScheduledNotifications { get; set; }
        public virtual DbSet<UserSiteGroupLinks> UserSiteGroupLinks { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<VcountCredentials> VcountCredentials { get; set; }
        public virtual DbSet<VerificationReports> VerificationReports { get; set; }
        public virtual DbSet<VerificationReviewers> VerificationReviewers { get; set; }
        public virtual DbSet<VerificationTuners> VerificationTuners { get; set; }
        public virtual DbSet<VerificationView> VerificationView { get; set; }
        public virtual DbSet<VideoConversions> VideoConversions { get; set; }
        public virtual DbSet<VideoScheduleDatas> VideoScheduleDatas { get; set; }
        public virtual DbSet<VideoSchedules> VideoSchedules { get; set; }
        public virtual DbSet<ViewSessions> ViewSessions { get; set; }
        public virtual DbSet<VirtualReceptionRoles> VirtualReceptionRoles { get; set; }
        public virtual DbSet<VirtualReceptionVisitationPurposes> VirtualReceptionVisitationPurposes { get; set; }
        public virtual DbSet<VisitorCapacities> VisitorCapacities { get; set; }
        public virtual DbSet<WidgetInstances> WidgetInstances { get; set; }
        public virtual DbSet<Staffs> Staffs { get; set; }
        public virtual DbSet<ShiftPreferences> ShiftPreferences { get; set; }
        public virtual DbSet<ShiftWages> ShiftWages { get; set; }
        public virtual DbSet<StaffRelationLinks> StaffRelationLinks { get; set; }
        public virtual DbSet<StaffSchedules> StaffSchedules { get; set; }
        public virtual DbSet<Dashboards> Dashboards { get; set; }
        public virtual DbSet<DataPreparationJobs> DataPreparationJobs { get; set; }
        public virtual DbSet<WidgetMetricSets> WidgetMetricSets { get; set; }
        public virtual DbSet<WidgetSsiTemplates> WidgetSsiTemplates { get; set; }
        public virtual DbSet<WorkWeekConfigurations> WorkWeekConfigurations { get; set; }
        public virtual DbSet<WorkspaceAttendees> WorkspaceAttendees { get; set; }
        public virtual DbSet<WorkspaceGuests> WorkspaceGuests { get; set; }
        public virtual DbSet<WorkspacePeriods> WorkspacePeriods { get; set; }
        public virtual DbSet<WashroomTasks> WashroomTasks { get; set; }
        public virtual DbSet<WashroomAreaMetrics> WashroomAreaMetrics { get; set; }
        public virtual DbSet<Events> Events { get; set; }
        public virtual DbSet<EventTypes> EventTypes { get; set; }
        /// <summary>
        /// Keyed on its Guid Id, found by convention in the same way as the long Id keys of most
        /// sets here.
        /// </summary>
        public virtual DbSet<MessageJobs> MessageJobs { get; set; }
        public virtual DbSet<MessageTemplates> MessageTemplates { get; set; }
        public virtual DbSet<QueryOutputs> QueryOutputs { get; set; }

        /// <summary>
        /// Runs when a context instance is first used, before any query or save.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // IsConfigured is true once a provider has been chosen, which is the case for options
            // from the second constructor; only a context from the parameterless constructor
            // reaches the line below.
            if (!optionsBuilder.IsConfigured)
            {
                // Asks DBConnection.Connect for the same name PMSqlConfig.MigrationSettings uses,
                // so both ways of building the context target the connection configured under that
                // name.
                optionsBuilder.UseSqlServer(DBConnection.Connect("RetailCamControlPanelDF"));
            }
        }

        /// <summary>
        /// EF Core builds the model once per context type and caches it for later instances, so
        /// nothing here may depend on the state of one context instance, and a change here needs a
        /// new process to take effect.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AllServerBranchView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.ServerGuid);

                // ToView maps the entity to the database view of that name: EF Core reads from it,
                // and migrations create no table for it. Entities below that get no ToView are
                // treated as tables named after their DbSet, even when their name ends in View.
                entity.ToView("AllServerBranchView");
            });

            modelBuilder.Entity<AllServerBranchViewIndexed>(entity =>
            {
                // Keyless: EF Core never tracks these rows, returns them as the query yields them,
                // duplicates included, and refuses to Add, Update or Remove them. The other
                // HasNoKey entities below behave the same way.
                entity.HasNoKey();

                entity.ToView("AllServerBranchViewIndexed");
            });

            // This entity gets no ToView, so EF Core maps AllServerDeviceView as a table named
            // after its DbSet.
            modelBuilder.Entity<AllServerDeviceView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.ServerGuid);
            });

            modelBuilder.Entity<AllUserAccessibleSiteListView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.CompanyId);

                // A single long key is made an identity column by convention; ValueGeneratedNever
                // turns that off, so EF Core sends the CompanyId it is given instead of expecting
                // the database to produce one.
                entity.Property(e => e.CompanyId).ValueGeneratedNever();
            });

            modelBuilder.Entity<AreaCameraLinkageView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.CompanyId);

                entity.Property(e => e.CompanyId).ValueGeneratedNever();
            });

            modelBuilder.Entity<AreaGroupTypeView>(entity =>
            {
                // AreaGroupTypeId is neither Id nor AreaGroupTypeViewId, the two names convention
                // looks for, so the key has to be named here.
                entity.HasKey(e => e.AreaGroupTypeId);

                entity.ToView("AreaGroupTypeView");

                entity.Property(e => e.AreaGroupTypeId).ValueGeneratedNever();
            });

            modelBuilder.Entity<AreaGroupView>(entity =>
            {
                // Keyed on AreaId, so a tracking query returns one object per AreaId; two view
                // rows sharing an AreaId would come back as the first one twice.
                entity.HasKey(e => e.AreaId);

                entity.ToView("AreaGroupView");

                entity.Property(e => e.AreaId).ValueGeneratedNever();
            });

            modelBuilder.Entity<AreaUsageSessions>(entity =>
            {
                // SessionId is not a name convention looks for, so it is named here as the key.
                entity.HasKey(e => e.SessionId);
            });

            modelBuilder.Entity<BranchCurrentLocalTimeInfo>(entity =>
            {
                // BranchId is both the key and the branch reference, so this set yields at most
                // one tracked row per branch; ValueGeneratedNever below stops it being treated as
                // an identity column.
                entity.HasKey(e => e.BranchId);

                entity.Property(e => e.BranchId).ValueGeneratedNever();
            });

            modelBuilder.Entity<BranchWorkspaceDetails>(entity =>
            {
                // Ties each workspace detail to its period by WorkspacePeriodId and fills the
                // period's BranchWorkspaceDetails collection. ClientSetNull acts only inside the
                // context: when a tracked period is deleted, EF Core sets WorkspacePeriodId to
                // null on tracked details, and it asks the database for no cascade. Every
                // relationship configured in this method uses the same setting.
                entity.HasOne(d => d.WorkspacePeriod)
                    .WithMany(p => p.BranchWorkspaceDetails)
                    .HasForeignKey(d => d.WorkspacePeriodId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<BusSiteIdView>(entity =>
            {
                // Keyless, and with no ToView the name BusSiteIdView is mapped as a table.
                entity.HasNoKey();
            });

            modelBuilder.Entity<ClientUserAccessibleSiteListView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.UserId);

                entity.Property(e => e.UserId).ValueGeneratedNever();
            });

            modelBuilder.Entity<Companies>(entity =>
            {
                // Links a company to a user by UserId, listed in the user's Companies collection;
                // the same kind of user link is set up below for several other entities, each with
                // its own collection on Users.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.Companies)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<CompanySettings>(entity =>
            {
                // CompanyId is the key, so a context can hold at most one CompanySettings per
                // company; the caller must supply CompanyId, since ValueGeneratedNever below
                // disables generation.
                entity.HasKey(e => e.CompanyId);

                entity.Property(e => e.CompanyId).ValueGeneratedNever();
            });

            // Keyless and given no ToView, so it is mapped as a table named after its DbSet.
            modelBuilder.Entity<CompanySiteAreaDeviceView>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<CustomReports>(entity =>
            {
                entity.HasOne(d => d.User)
                    .WithMany(p => p.CustomReports)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<DeviceListView>(entity =>
            {
                // Serial is the key, so rows are told apart by serial alone; with no ToView,
                // DeviceListView is mapped as a table.
                entity.HasKey(e => e.Serial);
            });

            modelBuilder.Entity<DeviceTrackerView>(entity =>
            {
                // Keyed on CompanySerial and read from the DeviceTrackerView view, unlike
                // OptimizedDeviceTrackerView, which has the same key but no ToView.
                entity.HasKey(e => e.CompanySerial);

                entity.ToView("DeviceTrackerView");
            });

            modelBuilder.Entity<DeviceTrackers>(entity =>
            {
                // CompanySerial is the key (as in the EDM); Id is still an identity column.
                entity.HasKey(e => e.CompanySerial);

                // With CompanySerial as the key, Id would get no generation; ValueGeneratedOnAdd
                // leaves Id out of the INSERT and reads the database's value back after
                // SaveChanges.
                entity.Property(e => e.Id).ValueGeneratedOnAdd();
            });

            modelBuilder.Entity<EslAreaSpaceLinks>(entity =>
            {
                // Keyed on Id rather than on AreaId (the EDM's key): an area links to several ESL tags, so
                // AreaId repeats, and the services find a link by its Id.
                entity.HasKey(e => e.Id);
            });

            modelBuilder.Entity<EslCustomFields>(entity =>
            {
                // ESL custom fields belong to a user through UserId and appear in the user's
                // EslCustomFields collection.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.EslCustomFields)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<Esltemplates>(entity =>
            {
                entity.HasOne(d => d.User)
                    .WithMany(p => p.Esltemplates)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<Ffareas>(entity =>
            {
                // WithMany() with no argument gives the branch side no collection of areas; the
                // areas of a branch are found by querying Ffareas on BranchId.
                entity.HasOne(d => d.Branch)
                    .WithMany()
                    .HasForeignKey(d => d.BranchId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<Ffbranches>(entity =>
            {
                // Ffbranches.UserId is nullable, so this link is optional: deleting a tracked user
                // clears UserId on its tracked branches instead of failing.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.Ffbranches)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<FfcameraHourlyValues>(entity =>
            {
                // Composite key in the order ValueDateTime, CameraId: Find takes the values in
                // that order, and a row is unique per camera and time, so camera 42 at 09:00 and
                // at 10:00 are two rows while a second row for 42 at 09:00 clashes with the first.
                entity.HasKey(e => new { e.ValueDateTime, e.CameraId });
            });

            modelBuilder.Entity<FfcameraSettings>(entity =>
            {
                // CameraId is the key and is never generated, so each camera has at most one
                // settings entity in a context and the caller sets the id.
                entity.HasKey(e => e.CameraId);

                entity.Property(e => e.CameraId).ValueGeneratedNever();
            });

            modelBuilder.Entity<FfpageAccesses>(entity =>
            {
                // FfpageAccesses.UserId is a non-nullable long, which makes this link required.
                // ClientSetNull cannot set it to null, so deleting a tracked user whose page
                // accesses are also tracked makes SaveChanges throw; those rows have to be removed
                // or moved first. The same holds for other links below whose foreign key is not
                // nullable, such as those of FfuserAccesses, FolderSubscribers and
                // MetricThresholdConfigurations.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.FfpageAccesses)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<FfuserAccesses>(entity =>
            {
                entity.HasOne(d => d.User)
                    .WithMany(p => p.FfuserAccesses)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<FolderSubscribers>(entity =>
            {
                entity.HasOne(d => d.User)
                    .WithMany(p => p.FolderSubscribers)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<MagicMirrorCompanyLinks>(entity =>
            {
                // RowId is not named Id, so it is declared as the key; as a single long key it
                // becomes an identity column by convention, so the database assigns it.
                entity.HasKey(e => e.RowId);
            });

            modelBuilder.Entity<MetricThresholdConfigurations>(entity =>
            {
                // A configuration added to a definition's MetricThresholdConfigurations collection
                // gets MetricDefinitionId from it on SaveChanges, even when the definition is new
                // and its Id comes from the database in the same save.
                entity.HasOne(d => d.MetricDefinition)
                    .WithMany(p => p.MetricThresholdConfigurations)
                    .HasForeignKey(d => d.MetricDefinitionId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<NotificationRecipients>(entity =>
            {
                // UserGroupId is a non-nullable long, so this link is required, and the user group
                // lists its recipients in NotificationRecipients.
                entity.HasOne(d => d.UserGroup)
                    .WithMany(p => p.NotificationRecipients)
                    .HasForeignKey(d => d.UserGroupId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<NotificationUserLinks>(entity =>
            {
                // NotificationUserLinks.UserId is nullable, so a link can exist without a user,
                // and deleting a tracked user clears UserId on tracked links rather than failing.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.NotificationUserLinks)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<OperatingSiteView>(entity =>
            {
                entity.HasNoKey();

                entity.ToView("OperatingSiteView");
            });

            modelBuilder.Entity<OptimizedDeviceTrackerView>(entity =>
            {
                // Keyed on CompanySerial but given no ToView, so it is mapped as a table named
                // after its DbSet.
                entity.HasKey(e => e.CompanySerial);
            });

            modelBuilder.Entity<PrecountTrainLogs>(entity =>
            {
                // Same as MagicMirrorCompanyLinks: RowId is declared as the key and, being a
                // single long, is generated by the database.
                entity.HasKey(e => e.RowId);
            });

            modelBuilder.Entity<PublicHolidayConfigurations>(entity =>
            {
                // Keyed on Id rather than on CompanyId (the EDM's key): a company has many holidays, and
                // PublicHolidayLinks.PublicHolidayId points at Id.
                entity.HasKey(e => e.Id);
            });

            modelBuilder.Entity<PublicHolidayLinks>(entity =>
            {
                // PublicHolidayId refers to PublicHolidayConfigurations.Id, the key set just
                // above; the holiday has no collection of its links, and because the foreign key
                // is a non-nullable long the link is required.
                entity.HasOne(d => d.PublicHoliday)
                    .WithMany()
                    .HasForeignKey(d => d.PublicHolidayId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<PulsarItems>(entity =>
            {
                // RowId is declared as the key and, as a single long key, is generated by the
                // database.
                entity.HasKey(e => e.RowId);
            });

            modelBuilder.Entity<ReportDashboardTagTypeView>(entity =>
            {
                entity.ToView("ReportDashboardTagTypeView");

                // No HasKey is given, so Id is the key by convention; ValueGeneratedNever keeps it
                // from being treated as an identity column of the view.
                entity.Property(e => e.Id).ValueGeneratedNever();
            });

            modelBuilder.Entity<ReportDashboardTagView>(entity =>
            {
                entity.ToView("ReportDashboardTagView");

                entity.Property(e => e.Id).ValueGeneratedNever();
            });

            modelBuilder.Entity<Roiview>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<ServerIdentifications>(entity =>
            {
                // The key property is called Guid, a name convention does not look for, so it is
                // set here.
                entity.HasKey(e => e.Guid);
            });

            modelBuilder.Entity<SiteDailyDataView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.Day);
            });

            modelBuilder.Entity<SiteFloorPlanView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.CompanyId);

                entity.ToView("SiteFloorPlanView");

                entity.Property(e => e.CompanyId).ValueGeneratedNever();
            });

            modelBuilder.Entity<SiteHourlyDataView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.CompanyId);

                entity.Property(e => e.CompanyId).ValueGeneratedNever();
            });

            modelBuilder.Entity<TestAllServerDeviceView>(entity =>
            {
                // Keyless and read from the TestAllServerDeviceView view, unlike
                // AllServerDeviceView above, which is keyed and mapped as a table.
                entity.HasNoKey();

                entity.ToView("TestAllServerDeviceView");
            });

            modelBuilder.Entity<ThresholdConfigurationView>(entity =>
            {
                // The key is the one Startup's EDM gives, and it repeats from row to row: a tracking query
                // hands back the first row again for every repeat, so read this set with AsNoTracking.
                entity.HasKey(e => e.CompanyId);

                entity.Property(e => e.CompanyId).ValueGeneratedNever();
            });

            modelBuilder.Entity<ThresholdMetricRules>(entity =>
            {
                // Links a metric rule to an alert rule by AlertRuleId; the alert rule side has no
                // collection, so the rules of one alert are found by querying
                // ThresholdMetricRules.
                entity.HasOne(d => d.AlertRule)
                    .WithMany()
                    .HasForeignKey(d => d.AlertRuleId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<TimeZoneFunctionView>(entity =>
            {
                // Keyless rows read from the TimeZoneFunctionView view; the same setup follows for
                // TimeZoneView.
                entity.HasNoKey();

                entity.ToView("TimeZoneFunctionView");
            });

            modelBuilder.Entity<TimeZoneView>(entity =>
            {
                entity.HasNoKey();

                entity.ToView("TimeZoneView");
            });

            modelBuilder.Entity<UserBookmarkedReports>(entity =>
            {
                // Two separate links: the bookmarked report has no collection back, while the user
                // lists bookmarks in UserBookmarkedReports.
                entity.HasOne(d => d.Report)
                    .WithMany()
                    .HasForeignKey(d => d.ReportId)
                    .OnDelete(DeleteBehavior.ClientSetNull);

                entity.HasOne(d => d.User)
                    .WithMany(p => p.UserBookmarkedReports)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<UserDefinedImportFileHeaderMappings>(entity =>
            {
                entity.HasOne(d => d.Company)
                    .WithMany()
                    .HasForeignKey(d => d.CompanyId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<UserGroupLinks>(entity =>
            {
                // Both links of a group link are configured here; the configuration group side has
                // no collection, while the user side lists links in UserGroupLinks.
                entity.HasOne(d => d.ConfigurationUserGroup)
                    .WithMany()
                    .HasForeignKey(d => d.ConfigurationUserGroupId)
                    .OnDelete(DeleteBehavior.ClientSetNull);

                entity.HasOne(d => d.User)
                    .WithMany(p => p.UserGroupLinks)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<UserGroupSettings>(entity =>
            {
                entity.HasOne(d => d.ConfigurationUserGroup)
                    .WithMany()
                    .HasForeignKey(d => d.ConfigurationUserGroupId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<UserGroupsEmails>(entity =>
            {
                // A row ties one user to one user group, and both sides list such rows in a
                // collection named UserGroupsEmails.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.UserGroupsEmails)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);

                entity.HasOne(d => d.UserGroup)
                    .WithMany(p => p.UserGroupsEmails)
                    .HasForeignKey(d => d.UserGroupId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<UserGroupsScheduledNotifications>(entity =>
            {
                // Join rows keyed on the pair (UserGroupsId, ScheduledNotificationsId), so a group
                // gets a given scheduled notification at most once: the pair (3, 8) twice clashes,
                // while (3, 8) and (3, 9) can both exist.
                entity.HasKey(e => new { e.UserGroupsId, e.ScheduledNotificationsId });

                entity.HasOne(d => d.ScheduledNotifications)
                    .WithMany()
                    .HasForeignKey(d => d.ScheduledNotificationsId)
                    .OnDelete(DeleteBehavior.ClientSetNull);

                entity.HasOne(d => d.UserGroups)
                    .WithMany(p => p.UserGroupsScheduledNotifications)
                    .HasForeignKey(d => d.UserGroupsId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<UserSiteGroupLinks>(entity =>
            {
                entity.HasOne(d => d.SiteGroup)
                    .WithMany()
                    .HasForeignKey(d => d.SiteGroupId)
                    .OnDelete(DeleteBehavior.ClientSetNull);

                entity.HasOne(d => d.User)
                    .WithMany(p => p.UserSiteGroupLinks)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<VerificationView>(entity =>
            {
                // Keyless and given no ToView, so VerificationView is mapped as a table named
                // after its DbSet.
                entity.HasNoKey();
            });

            modelBuilder.Entity<VideoScheduleDatas>(entity =>
            {
                // Keyed on RowId; VideoScheduleId is a separate foreign key to the entity behind
                // VideoSchedule, and that side has no collection of these rows.
                entity.HasKey(e => e.RowId);

                entity.HasOne(d => d.VideoSchedule)
                    .WithMany()
                    .HasForeignKey(d => d.VideoScheduleId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<VideoSchedules>(entity =>
            {
                // Also keyed on RowId, with its own VideoScheduleId link; a row can point to the
                // entity behind VideoSchedule without that side listing it.
                entity.HasKey(e => e.RowId);

                entity.HasOne(d => d.VideoSchedule)
                    .WithMany()
                    .HasForeignKey(d => d.VideoScheduleId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<ViewSessions>(entity =>
            {
                // SessionKey is named as the key because convention would not find it.
                entity.HasKey(e => e.SessionKey);
            });

            modelBuilder.Entity<VirtualReceptionRoles>(entity =>
            {
                // A role row ties a user to a visitation purpose, and both sides keep a
                // VirtualReceptionRoles collection of such rows.
                entity.HasOne(d => d.User)
                    .WithMany(p => p.VirtualReceptionRoles)
                    .HasForeignKey(d => d.UserId)
                    .OnDelete(DeleteBehavior.ClientSetNull);

                entity.HasOne(d => d.VisitationPurpose)
                    .WithMany(p => p.VirtualReceptionRoles)
                    .HasForeignKey(d => d.VisitationPurposeId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<VirtualReceptionVisitationPurposes>(entity =>
            {
                // The branch side has no collection, so the purposes of a branch are found by
                // querying on BranchId.
                entity.HasOne(d => d.Branch)
                    .WithMany()
                    .HasForeignKey(d => d.BranchId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<WidgetMetricSets>(entity =>
            {
                entity.HasOne(d => d.CustomDashboardWidget)
                    .WithMany()
                    .HasForeignKey(d => d.CustomDashboardWidgetId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<WidgetSsiTemplates>(entity =>
            {
                // SsiTemplateId is the key, named here because convention looks for Id or
                // WidgetSsiTemplatesId.
                entity.HasKey(e => e.SsiTemplateId);

                entity.HasOne(d => d.Company)
                    .WithMany()
                    .HasForeignKey(d => d.CompanyId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<WorkWeekConfigurations>(entity =>
            {
                entity.HasOne(d => d.Company)
                    .WithMany()
                    .HasForeignKey(d => d.CompanyId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<WorkspaceAttendees>(entity =>
            {
                // Attendees point to a booking through BookingId; the booking side keeps no
                // collection of them.
                entity.HasOne(d => d.Booking)
                    .WithMany()
                    .HasForeignKey(d => d.BookingId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<WorkspacePeriods>(entity =>
            {
                entity.HasOne(d => d.Company)
                    .WithMany()
                    .HasForeignKey(d => d.CompanyId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
            });

            // ChartData, from the ViewModels namespace, is made keyless and mapped to a view named
            // ChartData, so it is read-only and its rows are never tracked.
            modelBuilder.Entity<ViewModels.ChartData>().HasNoKey().ToView("ChartData");
            // Called last, after every mapping above, so configuration added through this hook
            // overrides what is set here.
            OnModelCreatingPartial(modelBuilder);
        }

        /// <summary>
        /// Declared without a body; if no declaration of this partial class implements it, the call
        /// above has no effect.
        /// </summary>
        partial void OnModelCreatingPartial(ModelBuilder modelBuilder);
    }
}
