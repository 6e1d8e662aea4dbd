/*
 * Sets up the web host. ConfigureServices registers MVC with a global authenticated-user filter,
 * GraphQL, OData, Entity Framework contexts for up to four databases, CORS, AutoMapper and JWT
 * bearer authentication. Configure then builds the request pipeline in order: forwarded headers,
 * CORS and custom middleware first, then OData batching, authentication, routing and
 * authorization, then endpoints that map controllers and the OData route. GetEdmModel builds the
 * entity model for the rccp_odi route, choosing which tables and views are exposed, what their
 * keys are and which properties are hidden. Static files for Excel exports, the GraphQL endpoint
 * and its playground are added last.
 */
using AutoMapper;
using DataManagerAPI.Databases.CDRdb;
using DataManagerAPI.Databases.FreePBX;
using GraphQL;
using GraphQL.Server;
using System.Security.Claims;
using System;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNet.OData.Batch;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNet.OData.Routing.Conventions;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Serialization;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using DataManagerAPI.GraphQL;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Logging;
using System.Text;
using System.Transactions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Databases.InternalDashboard;
using DataManagerAPI.Service;
using Z.EntityFramework.Extensions;
using GraphQL.Server.Ui.Playground;

namespace DataManagerAPI
{
    /// <summary>
    /// Entry configuration class: the host calls ConfigureServices to fill the container, then
    /// Configure to build the pipeline from those services.
    /// </summary>
    public class Startup
    {
		public Startup(IConfiguration configuration)
		{
			Configuration = configuration;
		}
		/// <summary>
		/// Configuration passed in by the host at construction. Database connection strings and JWT
		/// settings are read through DBConnection and Config instead of this property.
		/// </summary>
		public IConfiguration Configuration { get; }

		// This method gets called by the runtime. Use this method to add services to the container.
		// For more information on how to configure your application, visit https://go.microsoft.com/fwlink/?LinkID=398940
		public void ConfigureServices(IServiceCollection services)
		{
            // Adds a global AuthorizeFilter, so every MVC controller action needs an authenticated
            // user unless it opts out with AllowAnonymous.
            services.AddMvc(option =>
            {
                var policy = new AuthorizationPolicyBuilder()
                    .RequireAuthenticatedUser()
                    .Build();
                // Turning endpoint routing off for MVC lets the app.UseMvc call in Configure run
                // without throwing, next to the UseEndpoints mapping.
                option.EnableEndpointRouting = false;
                option.Filters.Add(new AuthorizeFilter(policy));
            }).SetCompatibilityVersion(CompatibilityVersion.Version_2_1).AddControllersAsServices();
            // GraphSchema is scoped, as is the schema registration below, so a schema can take the
            // scoped DbContexts registered further down through its constructor.
            services.AddScoped<GraphSchema>();

            services.AddGraphQL(graphQL => graphQL.AddSchema<GraphSchema>(global::GraphQL.DI.ServiceLifetime.Scoped)
                .AddGraphTypes(typeof(GraphSchema).Assembly).AddNewtonsoftJson());
            // Allows controllers to buffer up to 200,000 items from an IAsyncEnumerable result
            // before writing it. The framework default is 8,192, and a result with more items than
            // the limit throws.
            services.AddControllers(options => options.MaxIAsyncEnumerableBufferLimit = 200000);
			// This context is registered without a check. The two Scoped arguments set the
			// lifetime of the context and of its options. The connection string is looked up again
			// each time options are built.
			services.AddDbContext<RetailCamControlPanelContext>(options => options.UseSqlServer(DBConnection.Connect("RetailCamControlPanelDF")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            // The other three contexts are registered only when their connection string is
            // non-empty. A controller or service that asks for a context that was not registered
            // fails when DI tries to resolve it.
            if (!string.IsNullOrEmpty(DBConnection.Connect("FreePBXDF")))
            {
                // The FreePBX and CDR databases use the MySQL provider, while the other two
                // contexts use SQL Server.
                services.AddDbContext<asteriskContext>(options => options.UseMySQL(DBConnection.Connect("FreePBXDF")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            }
            if (!string.IsNullOrEmpty(DBConnection.Connect("CDRdbDF")))
            {
                services.AddDbContext<asteriskcdrdbContext>(options => options.UseMySQL(DBConnection.Connect("CDRdbDF")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            }
            if (!string.IsNullOrEmpty(DBConnection.Connect("InternalDashboardDF")))
            {
                services.AddDbContext<InternalDashboardContext>(options => options.UseSqlServer(DBConnection.Connect("InternalDashboardDF")), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            }
            // DefaultContractResolver replaces the camel-case resolver that Newtonsoft output uses
            // by default. JSON property names therefore keep their C# casing, for example
            // CompanyId rather than companyId.
            services.AddControllers().AddNewtonsoftJson(option =>
            {
                option.SerializerSettings.ContractResolver = new DefaultContractResolver();
            });
            
            services.AddOData();
            // Defines a policy that allows any origin, method and header. It only takes effect
            // where Configure applies it with app.UseCors("CorsPolicy").
            services.AddCors(options =>
            {
                options.AddPolicy("CorsPolicy", builder => builder.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader());
            });
            // AutoMapper scans the assembly that contains Startup for mapping profiles.
            services.AddAutoMapper(typeof(Startup));
            // JWT settings are read once at startup. Changing them requires a restart.
            JwtTokenObject JwtToken = Config.GetJwtToken();
            // Makes JWT bearer the default for authenticate, challenge and every other scheme. An
            // unauthenticated request that hits the global AuthorizeFilter gets a bearer challenge
            // (401) and is not redirected.
            services.AddAuthentication((options =>
                {
                    options.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                    options.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
                    options.DefaultScheme = JwtBearerDefaults.AuthenticationScheme;
                }))
                .AddJwtBearer(options =>
                {
                    // SaveToken keeps the raw token in the authentication properties, so later
                    // code can read it back from the HttpContext.
                    options.SaveToken = true;
                    options.RequireHttpsMetadata = false;
                    // Issuer and audience must match the configured values. The signature is
                    // checked with a symmetric key made from the UTF-8 bytes of the configured
                    // secret, so the issuer must sign with the same bytes. Token lifetime is
                    // validated by default.
                    options.TokenValidationParameters = new TokenValidationParameters()
                    {
                        ValidateIssuer = true,
                        ValidateAudience = true,
                        ValidAudience = JwtToken.ValidAudience,
                        ValidIssuer = JwtToken.ValidIssuer,
                        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(JwtToken.Secret))
                    };
                });

            // Kestrel and IIS both throw InvalidOperationException on synchronous reads or writes
            // of the request or response body unless this is turned on. The same flag is set for
            // both so behaviour matches under either server.
            services.Configure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(options =>
            {
                options.AllowSynchronousIO = true;
            });
            services.Configure<Microsoft.AspNetCore.Builder.IISServerOptions>(options =>
            {
                options.AllowSynchronousIO = true;
            });

            // Request-scoped services. AddHttpContextAccessor lets them reach the current request
            // outside a controller.
            services.AddScoped<IAirflowService, AirflowService>();
            services.AddHttpContextAccessor();
            services.AddScoped<AccountService>();

            LicenseManager.AddLicense("LICENSE_NAME_PLACEHOLDER", "LICENSE_KEY_PLACEHOLDER");

        }

		// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
		public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
		{
            // The proxy's scheme and client address are applied first, so every handler below sees them.
            app.UseForwardedHeaders(new ForwardedHeadersOptions { ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto});
            // CORS runs early so that preflight and error responses also carry the CORS headers.
            app.UseCors("CorsPolicy");
            // Custom middleware that runs for every request before batching, authentication and
            // routing.
            app.UseMiddleware<App_Start.Global>();
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            // OData batching must come before routing. It splits a batch request into sub-requests
            // that then pass through the rest of the pipeline, including authentication and
            // authorization.
            app.UseODataBatching();
            app.UseHttpsRedirection();
            // Authentication runs before routing, and authorization runs after it. Authorization
            // needs the endpoint that routing chose in order to read its Authorize metadata.
            app.UseAuthentication();
            app.UseRouting();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // Turns on the $select, $filter, $expand and $orderby query options for
                // endpoint-routed OData requests.
                endpoints.Select().Filter().Expand().OrderBy();
                // Exposes the EDM model under the rccp_odi route prefix, for example
                // /rccp_odi/Products. The batch handler serves /rccp_odi/$batch, which needs the
                // batching middleware registered above.
                endpoints.MapODataRoute("rccp_odi", "rccp_odi", GetEdmModel(), new DefaultODataBatchHandler());
            });
            // The legacy MVC router is also configured so OData features work for controllers
            // routed through it.
            app.UseMvc(routeBuilder =>
            {
				// DateTime values without an offset are treated as UTC when OData reads or writes
				// them.
				routeBuilder.SetTimeZoneInfo(TimeZoneInfo.Utc);
                routeBuilder.EnableDependencyInjection();
                // MaxTop(null) puts no cap on $top. SkipToken enables server-driven paging tokens,
                // and Count enables $count.
                routeBuilder.Select().Expand().OrderBy().Filter()
                    .MaxTop(null).SkipToken().Count();
                var configuration = ODataRoutingConventions.CreateDefault();
                var configuration2 = configuration.Except(configuration.OfType<MetadataRoutingConvention>());
            });
            try
            {
                // The export folder is created under DataManagerApiPath, while the files are
                // served from ContentRootPath\ExportExcel. Any exception in either step is caught,
                // and startup continues without the /ExportExcel mapping. PhysicalFileProvider
                // throws if its root folder does not exist.
                var exportExcelFolder = "ExportExcel\\";
                DataManagerAPI.Helpers.Utility.CreateMultipleDirectoryIfNotExists(DataManagerAPI.Helpers.Utility.DataManagerApiPath + "\\" + exportExcelFolder);
                app.UseStaticFiles(new StaticFileOptions()
                {
                    FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(
                        Path.Combine(env.ContentRootPath, "ExportExcel")),
                    RequestPath = new PathString("/ExportExcel")
                });
            } catch (Exception)
            {
            }
            
            // The GraphQL endpoint and playground are added after UseEndpoints and UseMvc. A
            // request reaches them only if no endpoint or MVC route has handled it first.
            app.UseGraphQL<GraphSchema>("/graphql");
            app.UseGraphQLPlayground("/ui/playground", new PlaygroundOptions());

		}

		/// <summary>
		/// Builds the OData model once, when Configure maps the rccp_odi route. Each EntitySet name
		/// becomes a URL segment. The convention builder finds keys by itself only for a property
		/// named Id or the type name plus Id, so the other types get explicit HasKey calls.
		/// </summary>
		private IEdmModel GetEdmModel()
		{
			var oDataConventionModelBuilder = new ODataConventionModelBuilder();
			oDataConventionModelBuilder.EntitySet<FfvideoSchedules>("FfvideoSchedules");
			var w = oDataConventionModelBuilder.EntityType<FfvideoSchedules>().HasKey(k => k.Id);
			oDataConventionModelBuilder.EntitySet<Products>("Products");
			oDataConventionModelBuilder.EntitySet<ProductBrands>("ProductBrands");
			var ProductBrands = oDataConventionModelBuilder.EntityType<ProductBrands>().HasKey(k => k.Id);
			oDataConventionModelBuilder.EntitySet<ProductCategories>("ProductCategories");
			var ProductCategories = oDataConventionModelBuilder.EntityType<ProductCategories>().HasKey(k => k.Id);
			oDataConventionModelBuilder.EntitySet<Esltemplates>("Esltemplates");
			oDataConventionModelBuilder.EntitySet<EslCustomFields>("EslCustomFields");
			oDataConventionModelBuilder.EntitySet<EslCustomFieldValues>("EslCustomFieldValues");
			oDataConventionModelBuilder.EntitySet<EslCustomFieldTemplateLinks>("EslCustomFieldTemplateLinks");
			oDataConventionModelBuilder.EntitySet<EslTags>("EslTags");
			oDataConventionModelBuilder.EntitySet<EslactionLogs>("EslActionLogs");
			oDataConventionModelBuilder.EntitySet<SiteFloorplanDetails>("SiteFloorplanDetails");
            oDataConventionModelBuilder.EntitySet<Users>("Users");
            // Asking for the Users set a second time with the same name and type returns the set
            // registered just above. The Ignore calls then remove PasswordHashed and Salt from the
            // model, so these properties are never serialized and cannot be used in $select or
            // $filter.
            var Users = oDataConventionModelBuilder.EntitySet<Users>("Users");
            Users.EntityType.Ignore(x => x.PasswordHashed);
            Users.EntityType.Ignore(x => x.Salt);
            oDataConventionModelBuilder.EntitySet<PulsarItems>("PulsarItems");
            var PulsarItems = oDataConventionModelBuilder.EntityType<PulsarItems>().HasKey(k => k.RowId);
			oDataConventionModelBuilder.EntitySet<Ffservers>("Ffservers");
			oDataConventionModelBuilder.EntitySet<AllServerCompanies>("AllServerCompanies");
			oDataConventionModelBuilder.EntitySet<AllServerBranches>("AllServerBranches");
            oDataConventionModelBuilder.EntitySet<AllServerUsers>("AllServerUsers");
			oDataConventionModelBuilder.EntitySet<AllServerAreas>("AllServerAreas");
			oDataConventionModelBuilder.EntitySet<AreaGroupingConfigurations>("AreaGroupingConfigurations");
            // Same pattern as Users: the returned AllServerUsers set has Email, PasswordHashed and
            // Salt removed from its OData shape.
            var AllServerUsers = oDataConventionModelBuilder.EntitySet<AllServerUsers>("AllServerUsers");
            AllServerUsers.EntityType.Ignore(x => x.Email);
            AllServerUsers.EntityType.Ignore(x => x.PasswordHashed);
            AllServerUsers.EntityType.Ignore(x => x.Salt);
            oDataConventionModelBuilder.EntitySet<CounterHealthChecks>("CounterHealthChecks");
			oDataConventionModelBuilder.EntitySet<Companies>("Companies");
			oDataConventionModelBuilder.EntitySet<FfcameraHourlyValues>("FfcameraHourlyValues");
            // Each HasKey call adds a key property, so this type gets a composite key of
            // ValueDateTime and CameraId. A single entity is then addressed by both values.
            var FfcameraHourlyValues = oDataConventionModelBuilder.EntityType<FfcameraHourlyValues>().HasKey(k => k.ValueDateTime).HasKey(k=>k.CameraId);
			
            oDataConventionModelBuilder.EntitySet<FfreportSummaryDailies>("FfreportSummaryDailies");
			oDataConventionModelBuilder.EntitySet<FfbranchSummaryDailyReports>("FfbranchSummaryDailyReports");
			oDataConventionModelBuilder.EntitySet<FfbranchSummaryHourlyReports>("FfbranchSummaryHourlyReports");
			oDataConventionModelBuilder.EntitySet<FfbranchOperatingHours>("FfbranchOperatingHours");
			oDataConventionModelBuilder.EntitySet<Ffbranches>("Ffbranches");
			oDataConventionModelBuilder.EntitySet<Ffareas>("Ffareas");
			oDataConventionModelBuilder.EntitySet<Ffcameras>("Ffcameras");
			oDataConventionModelBuilder.EntitySet<SystemSettings>("SystemSettings");
			oDataConventionModelBuilder.EntitySet<PrecountTrainLogs>("PrecountTrainLogs");
            var PrecountTrainLogs = oDataConventionModelBuilder.EntityType<PrecountTrainLogs>().HasKey(k => k.RowId);
			oDataConventionModelBuilder.EntitySet<CompanySettings>("CompanySettings");
			var CompanySettings = oDataConventionModelBuilder.EntityType<CompanySettings>().HasKey(k => k.CompanyId);
			oDataConventionModelBuilder.EntitySet<MagicMirrorCompanyLinks>("MagicMirrorCompanyLinks");
			var MagicMirrorCompanyLinks = oDataConventionModelBuilder.EntityType<MagicMirrorCompanyLinks>().HasKey(k => k.RowId);
            oDataConventionModelBuilder.EntitySet<FfbranchMinuteOccupancyValues>("FfbranchMinuteOccupancyValues");
			oDataConventionModelBuilder.EntitySet<FfbranchMinuteStaffOccupancyValues>("FfbranchMinuteStaffOccupancyValues");
			oDataConventionModelBuilder.EntitySet<FfbranchMinuteCarOccupancyValues>("FfbranchMinuteCarOccupancyValues");
			oDataConventionModelBuilder.EntitySet<FfcounterCameraHcs>("FfcounterCameraHcs");
			oDataConventionModelBuilder.EntitySet<CompanyEmailOutpostServers>("CompanyEmailOutpostServers");
			oDataConventionModelBuilder.EntitySet<AllCounterAllocationHistories>("AllCounterAllocationHistories");
			oDataConventionModelBuilder.EntitySet<CounterAllocationHistories>("CounterAllocationHistories");
			oDataConventionModelBuilder.EntitySet<FfverificationStudyReports>("FfverificationStudyReports");
			oDataConventionModelBuilder.EntitySet<SiteTags>("SiteTags");
			oDataConventionModelBuilder.EntitySet<LocationAreaLinks>("LocationAreaLinks");
            oDataConventionModelBuilder.EntitySet<Locations>("Locations");
            oDataConventionModelBuilder.EntitySet<AreaSpaceConfigurations>("AreaSpaceConfigurations");
			oDataConventionModelBuilder.EntitySet<AreaAppPermissions>("AreaAppPermissions");
			oDataConventionModelBuilder.EntitySet<FfbranchSpecialOperatingHours>("FfbranchSpecialOperatingHours");
			oDataConventionModelBuilder.EntitySet<SiteGroups>("SiteGroups");
			oDataConventionModelBuilder.EntitySet<SiteGroupLinks>("SiteGroupLinks");
            // The set name differs from the type name, so this type is served at
            // /rccp_odi/AllServerBranchesTest.
            oDataConventionModelBuilder.EntitySet<AllServerBranchesVM>("AllServerBranchesTest");
            oDataConventionModelBuilder.EntitySet<FfcameraSettings>("FfcameraSettings");
            var FfcameraSettings = oDataConventionModelBuilder.EntityType<FfcameraSettings>().HasKey(k => k.CameraId);
            oDataConventionModelBuilder.EntitySet<FfcameraVersions>("FfcameraVersions");
            oDataConventionModelBuilder.EntitySet<CounterEnvironmentConstraints>("CounterEnvironmentConstraints");
			oDataConventionModelBuilder.EntitySet<CounterEnvironmentConstraintOptions>("CounterEnvironmentConstraintOptions");
			oDataConventionModelBuilder.EntitySet<CounterUsageConfigurations>("CounterUsageConfigurations");
			oDataConventionModelBuilder.EntitySet<UserSiteGroupLinks>("UserSiteGroupLinks");
			oDataConventionModelBuilder.EntitySet<SiteProfileDetails>("SiteProfileDetails");
			oDataConventionModelBuilder.EntitySet<SiteHealthChecks>("SiteHealthChecks");
			oDataConventionModelBuilder.EntitySet<Ffcommissions>("Ffcommissions");
			oDataConventionModelBuilder.EntitySet<ProductDetails>("ProductDetails");
			oDataConventionModelBuilder.EntitySet<MetricDefinitions>("MetricDefinitions");
			oDataConventionModelBuilder.EntitySet<MetricThresholdConfigurations>("MetricThresholdConfigurations");
			oDataConventionModelBuilder.EntitySet<UserGroupLinks>("UserGroupLinks");
			oDataConventionModelBuilder.EntitySet<UserGroupSettings>("UserGroupSettings");
			oDataConventionModelBuilder.EntitySet<ConfigurationUserGroups>("ConfigurationUserGroups");
			oDataConventionModelBuilder.EntitySet<DeviceProfileDetails>("DeviceProfileDetails");
			oDataConventionModelBuilder.EntitySet<Ffcorridors>("Ffcorridors");
			oDataConventionModelBuilder.EntitySet<VirtualReceptionVisitationPurposes>("VirtualReceptionVisitationPurposes");
			oDataConventionModelBuilder.EntitySet<VirtualReceptionRoles>("VirtualReceptionRoles");
			oDataConventionModelBuilder.EntitySet<MacExclusions>("MacExclusions");
			oDataConventionModelBuilder.EntitySet<FfuserAccesses>("FfuserAccesses");
			oDataConventionModelBuilder.EntitySet<SiteHourlyDataView>("SiteHourlyDataView");
			oDataConventionModelBuilder.EntitySet<AreaCameraLinkageView>("AreaCameraLinkageView");
			oDataConventionModelBuilder.EntitySet<SiteFloorPlanView>("SiteFloorPlanView");
			// These views are keyed by CompanyId. OData addresses single entities and builds
			// entity links from this key.
			var SiteHourlyDataView = oDataConventionModelBuilder.EntityType<SiteHourlyDataView>().HasKey(m=>m.CompanyId);
			var AreaCameraLinkageView= oDataConventionModelBuilder.EntityType<AreaCameraLinkageView>().HasKey(m=>m.CompanyId);
			var ssss = oDataConventionModelBuilder.EntityType<SiteFloorPlanView>().HasKey(m=>m.CompanyId);
			oDataConventionModelBuilder.EntitySet<SiteDailyDataView>("SiteDailyDataView");
			// SiteDailyDataView is keyed by its Day property.
			var test = oDataConventionModelBuilder.EntityType<SiteDailyDataView>().HasKey(m=>m.Day);
			// FreePbxs is added as an entity type with a key but without an entity set, so it has
			// no URL of its own in this model.
			var FreePbxs = oDataConventionModelBuilder.EntityType<FreePbxs>().HasKey(m=>m.Id);
			
			oDataConventionModelBuilder.EntitySet<ThresholdConfigurationView>("ThresholdConfigurationView");
			var ThresholdConfigurationView=oDataConventionModelBuilder.EntityType<ThresholdConfigurationView>().HasKey(m=>m.CompanyId);

			oDataConventionModelBuilder.EntitySet<GeneralActionLogs>("GeneralActionLogs");
			oDataConventionModelBuilder.EntitySet<AllServerBranchView>("AllServerBranchView");
			// Both server views are keyed by ServerGuid, while the device tracker types below use
			// CompanySerial.
			var AllServerBranchView = oDataConventionModelBuilder.EntityType<AllServerBranchView>().HasKey(k => k.ServerGuid);
			oDataConventionModelBuilder.EntitySet<AllServerDeviceView>("AllServerDeviceView");
			var Json = oDataConventionModelBuilder.EntityType<AllServerDeviceView>().HasKey(k => k.ServerGuid);
			oDataConventionModelBuilder.EntitySet<AllServerSiteGroups>("AllServerSiteGroups");
			oDataConventionModelBuilder.EntitySet<DeviceTrackerView>("DeviceTrackerView");
			var DeviceTrackerView = oDataConventionModelBuilder.EntityType<DeviceTrackerView>().HasKey(k => k.CompanySerial);
			oDataConventionModelBuilder.EntitySet<DeviceTrackers>("DeviceTrackers");
			var DeviceTrackers = oDataConventionModelBuilder.EntityType<DeviceTrackers>().HasKey(k => k.CompanySerial);
			
			oDataConventionModelBuilder.EntitySet<OptimizedDeviceTrackerView>("OptimizedDeviceTrackerView");
			oDataConventionModelBuilder.EntityType<OptimizedDeviceTrackerView>().HasKey(k => k.CompanySerial);
			oDataConventionModelBuilder.EntitySet<AllUserAccessibleSiteListView>("AllUserAccessibleSiteListView");
			var AllUserAccessibleSiteListView=oDataConventionModelBuilder.EntityType<AllUserAccessibleSiteListView>().HasKey(m=>m.CompanyId);
			oDataConventionModelBuilder.EntitySet<ClientUserAccessibleSiteListView>("ClientUserAccessibleSiteListView");
			// The client site list is keyed by UserId, whereas the all-user list above is keyed by
			// CompanyId.
			var ClientUserAccessibleSiteListView=oDataConventionModelBuilder.EntityType<ClientUserAccessibleSiteListView>().HasKey(m=>m.UserId);
			oDataConventionModelBuilder.EntitySet<BusRoutes>("BusRoutes");
			oDataConventionModelBuilder.EntitySet<BusTrips>("BusTrips");
			oDataConventionModelBuilder.EntitySet<BusStations>("BusStations");
			oDataConventionModelBuilder.EntitySet<BusTripStationLinks>("BusTripStationLinks");
			oDataConventionModelBuilder.EntitySet<Locations>("Locations");
			oDataConventionModelBuilder.EntitySet<PublicHolidayConfigurations>("PublicHolidayConfigurations");
			var PublicHolidayConfigurations = oDataConventionModelBuilder.EntityType<PublicHolidayConfigurations>().HasKey(k => k.CompanyId);
			oDataConventionModelBuilder.EntitySet<PublicHolidayLinks>("PublicHolidayLinks");
			oDataConventionModelBuilder.EntitySet<DeviceListView>("DeviceListView");
			// Device list rows are keyed by Serial, area group rows by AreaId, and area group type
			// rows by AreaGroupTypeId.
			var DeviceListView = oDataConventionModelBuilder.EntityType<DeviceListView>().HasKey(k => k.Serial);
			oDataConventionModelBuilder.EntitySet<AreaGroupView>("AreaGroupView");
			var AreaGroupView = oDataConventionModelBuilder.EntityType<AreaGroupView>().HasKey(k => k.AreaId);
			oDataConventionModelBuilder.EntitySet<EslAreaSpaceLinks>("EslAreaSpaceLinks");
			var EslAreaSpaceLinks = oDataConventionModelBuilder.EntityType<EslAreaSpaceLinks>().HasKey(k => k.AreaId);
			oDataConventionModelBuilder.EntitySet<AreaGroupTypes>("AreaGroupTypes");
			oDataConventionModelBuilder.EntitySet<AreaGroupTypeView>("AreaGroupTypeView");
			var AreaGroupTypeView = oDataConventionModelBuilder.EntityType<AreaGroupTypeView>().HasKey(k => k.AreaGroupTypeId);
			oDataConventionModelBuilder.EntitySet<ReportDashboardTags>("ReportDashboardTags");
			oDataConventionModelBuilder.EntitySet<ReportDashboardTagTypes>("ReportDashboardTagTypes");
			oDataConventionModelBuilder.EntitySet<ReportDashboardTagTypeView>("ReportDashboardTagTypeView");
			oDataConventionModelBuilder.EntitySet<ReportDashboardTagView>("ReportDashboardTagView");
			var ReportDashboardTagTypeView = oDataConventionModelBuilder.EntityType<ReportDashboardTagTypeView>().HasKey(k => k.Id);
			var ReportDashboardTagView = oDataConventionModelBuilder.EntityType<ReportDashboardTagView>().HasKey(k => k.Id);

            // Builds the final immutable IEdmModel from every set, key and ignored property
            // configured above.
            return oDataConventionModelBuilder.GetEdmModel();
		}
	}
}
