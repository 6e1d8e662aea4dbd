/*
 * Exposes the RetailCamControlPanel tables and views as OData entity sets. Each class is a
 * one-line subclass that takes the context from dependency injection and hands it to a generic
 * base, RccpODataController<T> or RccpWritableODataController<T, TKey>, so the serving code lives
 * in those bases and not here. The one exception, AllServerBranchesTestController, queries its own
 * context and reshapes every branch row into AllServerBranchesVM before EnableQuery applies the
 * OData query options. Adding a set therefore means a matching class here as well as the entry in
 * Startup.GetEdmModel.
 */
using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.AspNet.OData;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace DataManagerAPI.Controllers.OData
{
    // One controller per entity set of Startup.GetEdmModel, named after the set; the sets that the Odata gateway writes
    // also take POST, PATCH and DELETE.
    public class AllCounterAllocationHistoriesController : RccpODataController<AllCounterAllocationHistories> { public AllCounterAllocationHistoriesController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// The class name minus Controller is what ties a controller to its entity set, so renaming a
    /// class leaves its set with no controller. Every AllServer* and AllCounterAllocationHistories
    /// set here uses the read-only base.
    /// </summary>
    public class AllServerAreasController : RccpODataController<AllServerAreas> { public AllServerAreasController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Every *View set in this list, this one included, goes through RccpODataController and never
    /// the writable base.
    /// </summary>
    public class AllServerBranchViewController : RccpODataController<AllServerBranchView> { public AllServerBranchViewController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// The same rows are also served, reshaped as AllServerBranchesVM, by
    /// AllServerBranchesTestController at the end of this file.
    /// </summary>
    public class AllServerBranchesController : RccpODataController<AllServerBranches> { public AllServerBranchesController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Reads AllServerCompanies through RetailCamControlPanelContext, not through the
    /// CentralServerControlContext that also declares a set of that name.
    /// </summary>
    public class AllServerCompaniesController : RccpODataController<AllServerCompanies> { public AllServerCompaniesController(RetailCamControlPanelContext db) : base(db) { } }
    public class AllServerDeviceViewController : RccpODataController<AllServerDeviceView> { public AllServerDeviceViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class AllServerSiteGroupsController : RccpODataController<AllServerSiteGroups> { public AllServerSiteGroupsController(RetailCamControlPanelContext db) : base(db) { } }
    public class AllServerUsersController : RccpODataController<AllServerUsers> { public AllServerUsersController(RetailCamControlPanelContext db) : base(db) { } }
    public class AllUserAccessibleSiteListViewController : RccpODataController<AllUserAccessibleSiteListView> { public AllUserAccessibleSiteListViewController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Every Area* set is read-only here, the grouping and space configuration sets included.
    /// </summary>
    public class AreaAppPermissionsController : RccpODataController<AreaAppPermissions> { public AreaAppPermissionsController(RetailCamControlPanelContext db) : base(db) { } }
    public class AreaCameraLinkageViewController : RccpODataController<AreaCameraLinkageView> { public AreaCameraLinkageViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class AreaGroupTypeViewController : RccpODataController<AreaGroupTypeView> { public AreaGroupTypeViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class AreaGroupTypesController : RccpODataController<AreaGroupTypes> { public AreaGroupTypesController(RetailCamControlPanelContext db) : base(db) { } }
    public class AreaGroupViewController : RccpODataController<AreaGroupView> { public AreaGroupViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class AreaGroupingConfigurationsController : RccpODataController<AreaGroupingConfigurations> { public AreaGroupingConfigurationsController(RetailCamControlPanelContext db) : base(db) { } }
    public class AreaSpaceConfigurationsController : RccpODataController<AreaSpaceConfigurations> { public AreaSpaceConfigurationsController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// The second type argument is Guid for the four bus sets and long for every other writable set
    /// in this list.
    /// </summary>
    public class BusRoutesController : RccpWritableODataController<BusRoutes, Guid> { public BusRoutesController(RetailCamControlPanelContext db) : base(db) { } }
    public class BusStationsController : RccpWritableODataController<BusStations, Guid> { public BusStationsController(RetailCamControlPanelContext db) : base(db) { } }
    public class BusTripStationLinksController : RccpWritableODataController<BusTripStationLinks, Guid> { public BusTripStationLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class BusTripsController : RccpWritableODataController<BusTrips, Guid> { public BusTripsController(RetailCamControlPanelContext db) : base(db) { } }
    public class ClientUserAccessibleSiteListViewController : RccpODataController<ClientUserAccessibleSiteListView> { public ClientUserAccessibleSiteListViewController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Companies and Users resolve through the RetailCamControlPanel using directive, not to the
    /// reseller portal classes of the same names.
    /// </summary>
    public class CompaniesController : RccpODataController<Companies> { public CompaniesController(RetailCamControlPanelContext db) : base(db) { } }
    public class CompanyEmailOutpostServersController : RccpODataController<CompanyEmailOutpostServers> { public CompanyEmailOutpostServersController(RetailCamControlPanelContext db) : base(db) { } }
    public class CompanySettingsController : RccpODataController<CompanySettings> { public CompanySettingsController(RetailCamControlPanelContext db) : base(db) { } }
    public class ConfigurationUserGroupsController : RccpODataController<ConfigurationUserGroups> { public ConfigurationUserGroupsController(RetailCamControlPanelContext db) : base(db) { } }
    public class CounterAllocationHistoriesController : RccpODataController<CounterAllocationHistories> { public CounterAllocationHistoriesController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// The Counter* sets from here to CounterUsageConfigurations are all read-only.
    /// </summary>
    public class CounterEnvironmentConstraintOptionsController : RccpODataController<CounterEnvironmentConstraintOptions> { public CounterEnvironmentConstraintOptionsController(RetailCamControlPanelContext db) : base(db) { } }
    public class CounterEnvironmentConstraintsController : RccpODataController<CounterEnvironmentConstraints> { public CounterEnvironmentConstraintsController(RetailCamControlPanelContext db) : base(db) { } }
    public class CounterHealthChecksController : RccpODataController<CounterHealthChecks> { public CounterHealthChecksController(RetailCamControlPanelContext db) : base(db) { } }
    public class CounterUsageConfigurationsController : RccpODataController<CounterUsageConfigurations> { public CounterUsageConfigurationsController(RetailCamControlPanelContext db) : base(db) { } }
    public class DeviceListViewController : RccpODataController<DeviceListView> { public DeviceListViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class DeviceProfileDetailsController : RccpODataController<DeviceProfileDetails> { public DeviceProfileDetailsController(RetailCamControlPanelContext db) : base(db) { } }
    public class DeviceTrackerViewController : RccpODataController<DeviceTrackerView> { public DeviceTrackerViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class DeviceTrackersController : RccpODataController<DeviceTrackers> { public DeviceTrackersController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// All Esl* sets (tags, templates, custom fields, their values and action logs) are read-only
    /// through these controllers.
    /// </summary>
    public class EslAreaSpaceLinksController : RccpODataController<EslAreaSpaceLinks> { public EslAreaSpaceLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class EslCustomFieldTemplateLinksController : RccpODataController<EslCustomFieldTemplateLinks> { public EslCustomFieldTemplateLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class EslCustomFieldValuesController : RccpODataController<EslCustomFieldValues> { public EslCustomFieldValuesController(RetailCamControlPanelContext db) : base(db) { } }
    public class EslCustomFieldsController : RccpODataController<EslCustomFields> { public EslCustomFieldsController(RetailCamControlPanelContext db) : base(db) { } }
    public class EslTagsController : RccpODataController<EslTags> { public EslTagsController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// The class spells EslActionLogs while the entity type is EslactionLogs. Routing follows the
    /// class name, so the set name keeps the capital A.
    /// </summary>
    public class EslActionLogsController : RccpODataController<EslactionLogs> { public EslActionLogsController(RetailCamControlPanelContext db) : base(db) { } }
    public class EsltemplatesController : RccpODataController<Esltemplates> { public EsltemplatesController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Of the Ff* sets only Ffareas, FfbranchOperatingHours and FfvideoSchedules are writable, each
    /// with a long key.
    /// </summary>
    public class FfareasController : RccpWritableODataController<Ffareas, long> { public FfareasController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfbranchMinuteCarOccupancyValuesController : RccpODataController<FfbranchMinuteCarOccupancyValues> { public FfbranchMinuteCarOccupancyValuesController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfbranchMinuteOccupancyValuesController : RccpODataController<FfbranchMinuteOccupancyValues> { public FfbranchMinuteOccupancyValuesController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfbranchMinuteStaffOccupancyValuesController : RccpODataController<FfbranchMinuteStaffOccupancyValues> { public FfbranchMinuteStaffOccupancyValuesController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Regular operating hours can be written, while the special operating hours on the next line
    /// can only be read.
    /// </summary>
    public class FfbranchOperatingHoursController : RccpWritableODataController<FfbranchOperatingHours, long> { public FfbranchOperatingHoursController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// To make this set writable, the base would change to RccpWritableODataController with the
    /// entity's key type as its second argument.
    /// </summary>
    public class FfbranchSpecialOperatingHoursController : RccpODataController<FfbranchSpecialOperatingHours> { public FfbranchSpecialOperatingHoursController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfbranchSummaryDailyReportsController : RccpODataController<FfbranchSummaryDailyReports> { public FfbranchSummaryDailyReportsController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfbranchSummaryHourlyReportsController : RccpODataController<FfbranchSummaryHourlyReports> { public FfbranchSummaryHourlyReportsController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Branches themselves are read-only here, though their operating hours can be written through
    /// the controller above.
    /// </summary>
    public class FfbranchesController : RccpODataController<Ffbranches> { public FfbranchesController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfcameraHourlyValuesController : RccpODataController<FfcameraHourlyValues> { public FfcameraHourlyValuesController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfcameraSettingsController : RccpODataController<FfcameraSettings> { public FfcameraSettingsController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfcameraVersionsController : RccpODataController<FfcameraVersions> { public FfcameraVersionsController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfcamerasController : RccpODataController<Ffcameras> { public FfcamerasController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfcommissionsController : RccpODataController<Ffcommissions> { public FfcommissionsController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfcorridorsController : RccpODataController<Ffcorridors> { public FfcorridorsController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfcounterCameraHcsController : RccpODataController<FfcounterCameraHcs> { public FfcounterCameraHcsController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfreportSummaryDailiesController : RccpODataController<FfreportSummaryDailies> { public FfreportSummaryDailiesController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Reads Ffservers through RetailCamControlPanelContext, while CentralServerControlContext
    /// declares a separate Ffservers set.
    /// </summary>
    public class FfserversController : RccpODataController<Ffservers> { public FfserversController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfuserAccessesController : RccpODataController<FfuserAccesses> { public FfuserAccessesController(RetailCamControlPanelContext db) : base(db) { } }
    public class FfverificationStudyReportsController : RccpODataController<FfverificationStudyReports> { public FfverificationStudyReportsController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Writable with a long key, unlike the camera and report sets around it.
    /// </summary>
    public class FfvideoSchedulesController : RccpWritableODataController<FfvideoSchedules, long> { public FfvideoSchedulesController(RetailCamControlPanelContext db) : base(db) { } }
    public class GeneralActionLogsController : RccpODataController<GeneralActionLogs> { public GeneralActionLogsController(RetailCamControlPanelContext db) : base(db) { } }
    public class LocationAreaLinksController : RccpODataController<LocationAreaLinks> { public LocationAreaLinksController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Locations can be written, but the links between locations and areas on the line above can
    /// only be read.
    /// </summary>
    public class LocationsController : RccpWritableODataController<Locations, long> { public LocationsController(RetailCamControlPanelContext db) : base(db) { } }
    public class MacExclusionsController : RccpODataController<MacExclusions> { public MacExclusionsController(RetailCamControlPanelContext db) : base(db) { } }
    public class MagicMirrorCompanyLinksController : RccpODataController<MagicMirrorCompanyLinks> { public MagicMirrorCompanyLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class MetricDefinitionsController : RccpODataController<MetricDefinitions> { public MetricDefinitionsController(RetailCamControlPanelContext db) : base(db) { } }
    public class MetricThresholdConfigurationsController : RccpODataController<MetricThresholdConfigurations> { public MetricThresholdConfigurationsController(RetailCamControlPanelContext db) : base(db) { } }
    public class OptimizedDeviceTrackerViewController : RccpODataController<OptimizedDeviceTrackerView> { public OptimizedDeviceTrackerViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class PrecountTrainLogsController : RccpODataController<PrecountTrainLogs> { public PrecountTrainLogsController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Brands, categories and products are writable with long keys; ProductDetails below stays
    /// read-only.
    /// </summary>
    public class ProductBrandsController : RccpWritableODataController<ProductBrands, long> { public ProductBrandsController(RetailCamControlPanelContext db) : base(db) { } }
    public class ProductCategoriesController : RccpWritableODataController<ProductCategories, long> { public ProductCategoriesController(RetailCamControlPanelContext db) : base(db) { } }
    public class ProductDetailsController : RccpODataController<ProductDetails> { public ProductDetailsController(RetailCamControlPanelContext db) : base(db) { } }
    public class ProductsController : RccpWritableODataController<Products, long> { public ProductsController(RetailCamControlPanelContext db) : base(db) { } }
    public class PublicHolidayConfigurationsController : RccpODataController<PublicHolidayConfigurations> { public PublicHolidayConfigurationsController(RetailCamControlPanelContext db) : base(db) { } }
    public class PublicHolidayLinksController : RccpODataController<PublicHolidayLinks> { public PublicHolidayLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class PulsarItemsController : RccpODataController<PulsarItems> { public PulsarItemsController(RetailCamControlPanelContext db) : base(db) { } }
    public class ReportDashboardTagTypeViewController : RccpODataController<ReportDashboardTagTypeView> { public ReportDashboardTagTypeViewController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// The dashboard tag types and tags are writable, while their two views beside them are
    /// read-only.
    /// </summary>
    public class ReportDashboardTagTypesController : RccpWritableODataController<ReportDashboardTagTypes, long> { public ReportDashboardTagTypesController(RetailCamControlPanelContext db) : base(db) { } }
    public class ReportDashboardTagViewController : RccpODataController<ReportDashboardTagView> { public ReportDashboardTagViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class ReportDashboardTagsController : RccpWritableODataController<ReportDashboardTags, long> { public ReportDashboardTagsController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteDailyDataViewController : RccpODataController<SiteDailyDataView> { public SiteDailyDataViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteFloorPlanViewController : RccpODataController<SiteFloorPlanView> { public SiteFloorPlanViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteFloorplanDetailsController : RccpODataController<SiteFloorplanDetails> { public SiteFloorplanDetailsController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteGroupLinksController : RccpODataController<SiteGroupLinks> { public SiteGroupLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteGroupsController : RccpODataController<SiteGroups> { public SiteGroupsController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteHealthChecksController : RccpODataController<SiteHealthChecks> { public SiteHealthChecksController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteHourlyDataViewController : RccpODataController<SiteHourlyDataView> { public SiteHourlyDataViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteProfileDetailsController : RccpODataController<SiteProfileDetails> { public SiteProfileDetailsController(RetailCamControlPanelContext db) : base(db) { } }
    public class SiteTagsController : RccpODataController<SiteTags> { public SiteTagsController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// System settings are read-only through OData.
    /// </summary>
    public class SystemSettingsController : RccpODataController<SystemSettings> { public SystemSettingsController(RetailCamControlPanelContext db) : base(db) { } }
    public class ThresholdConfigurationViewController : RccpODataController<ThresholdConfigurationView> { public ThresholdConfigurationViewController(RetailCamControlPanelContext db) : base(db) { } }
    public class UserGroupLinksController : RccpODataController<UserGroupLinks> { public UserGroupLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class UserGroupSettingsController : RccpODataController<UserGroupSettings> { public UserGroupSettingsController(RetailCamControlPanelContext db) : base(db) { } }
    public class UserSiteGroupLinksController : RccpODataController<UserSiteGroupLinks> { public UserSiteGroupLinksController(RetailCamControlPanelContext db) : base(db) { } }
    public class UsersController : RccpODataController<Users> { public UsersController(RetailCamControlPanelContext db) : base(db) { } }
    public class VirtualReceptionRolesController : RccpODataController<VirtualReceptionRoles> { public VirtualReceptionRolesController(RetailCamControlPanelContext db) : base(db) { } }
    /// <summary>
    /// Last of the one-line controllers; the class below ties to its set by name in the same way.
    /// </summary>
    public class VirtualReceptionVisitationPurposesController : RccpODataController<VirtualReceptionVisitationPurposes> { public VirtualReceptionVisitationPurposesController(RetailCamControlPanelContext db) : base(db) { } }

    /// <summary>
    /// AllServerBranchesTest serves the AllServerBranches rows as AllServerBranchesVM.
    /// </summary>
    public class AllServerBranchesTestController : ODataController
    {
        /// <summary>
        /// The context supplied through the constructor; Get reads from it and never writes.
        /// </summary>
        private readonly RetailCamControlPanelContext db;

        public AllServerBranchesTestController(RetailCamControlPanelContext db)
        {
            this.db = db;
        }

        /// <summary>
        /// EnableQuery applies the request's $filter, $orderby, $top, $skip and $select to the
        /// returned IQueryable. Because that is an in-memory sequence, they run in process rather
        /// than in SQL.
        /// </summary>
        [EnableQuery]
        public IQueryable<AllServerBranchesVM> Get()
        {
            // AsNoTracking skips change tracking, since the rows are only read and copied.
            // AsEnumerable ends the database query, so no query option reaches SQL. Each row is
            // serialized and read back as AllServerBranchesVM, which copies values by matching
            // property name: entity properties the VM lacks are dropped, since Newtonsoft ignores
            // unknown members by default, and VM properties the entity lacks stay at their
            // defaults. AsQueryable only wraps the result so EnableQuery can compose on it.
            return db.AllServerBranches.AsNoTracking().AsEnumerable()
                .Select(b => JsonConvert.DeserializeObject<AllServerBranchesVM>(JsonConvert.SerializeObject(b))).AsQueryable();
        }
    }
}
