/*
 * Fills in device-health details for a list of dashboard widgets, each keyed by a granularity
 * (Company, Branch, Area or Store) and an id. Every database read needed by any widget happens
 * first, in one context. The widgets are then processed in memory. For each non-Store widget it
 * gathers distinct camera serials, asks the data retriever service which of those serials Druid
 * reports through GraphQL, and posts the missing ones to the Central Control Panel API to check
 * feature compatibility. Missing serials whose module supports the health-check-log feature become
 * the widget's OfflineDevices. The input objects are updated in place and returned as JSON; an
 * exception escaping the processing is logged to a dated file and returned with status 500.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using static LoggingManagers.Helper.VariableExtension;

namespace DataManagerAPI.Controllers
{
    /// <summary>
    /// With the "[controller]/[action]" template, the single action below is reached as POST
    /// DataIntegrity/OperatingSiteView.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class DataIntegrityController : ControllerBase
    {
        /// <summary>
        /// Supplied by dependency injection; the action below opens its own context in a using
        /// block rather than reading through this field.
        /// </summary>
        private readonly RetailCamControlPanelContext _retailCamControlPanelContext;
        /// <summary>
        /// Built around a freshly created context, separate from the injected one; it supplies the
        /// Druid lookup of operating devices used per widget.
        /// </summary>
        private readonly DataRetrieverService dataRetrieverService;

        public DataIntegrityController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            _retailCamControlPanelContext = retailCamControlPanelContext;
            dataRetrieverService = new DataRetrieverService(new RetailCamControlPanelContext());
        }

        /// <summary>
        /// Takes a JSON array of widget details; each element's TypeId carries the granularity Type
        /// and the numeric TypeId, and receives TypeName, IsOutOfOperatingHour, TotalDevice and
        /// OfflineDevices.
        /// </summary>
        [HttpPost]
        public JsonResult OperatingSiteView(List<WidgetDetails> widgetDetailsInputList)
        {
            try
            {
                List<WidgetDetails> returnWidgetDetailsList = new List<WidgetDetails>();
                OperatingSiteView operatingSiteView = new OperatingSiteView();


                // Ids are split by granularity so each list can drive one Contains filter (an SQL
                // IN) instead of a query per widget; Store widgets add to none of them, and
                // duplicate ids do no harm in Contains.
                List<long> companyIdList =
                    (
                        from w in widgetDetailsInputList
                        where w.TypeId.Type == DataRetrievalGranularity.Company
                        select w.TypeId.TypeId
                    ).ToList();

                List<long> branchIdList =
                    (
                        from w in widgetDetailsInputList
                        where w.TypeId.Type == DataRetrievalGranularity.Branch
                        select w.TypeId.TypeId
                    ).ToList();
                List<long> areaIdList =
                    (
                        from w in widgetDetailsInputList
                        where w.TypeId.Type == DataRetrievalGranularity.Area
                        select w.TypeId.TypeId
                    ).ToList();

                // These hold ids taken from query results and used to widen later queries, e.g.
                // the branch of a requested area is pulled into the operating-site and branch
                // queries.
                List<long> branchIdExtractedFromtoCheckAreaList = new List<long>();
                List<long> companyIdExtractedFromtoCheckCompanyList = new List<long>();
                List<string> companyCodeExtractedFromtoCheckCompanyList = new List<string>();
                List<long> branchIdExtractedFromtoCheckBranchList = new List<long>();

                List<AreaConfigurationSettings> areaConfigurationSettingList = new List<AreaConfigurationSettings>();
                List<CameraLineSettings> cameraLineSettingList = new List<CameraLineSettings>();
                List<Ffcameras> listOfAllCounters = new List<Ffcameras>();
                List<OperatingSiteView> operatingSiteViews = new List<OperatingSiteView>();
                List<Ffareas>ffareasList = new List<Ffareas>();
                List<Ffbranches> ffbranchesList = new List<Ffbranches>();
                List<Ffcameras> ffcamerasList = new List<Ffcameras>();
                List<Companies> companiesList = new List<Companies>();

                // Cameras whose CameraFirmwareVersion is in this list are filtered out of both
                // camera queries, so they are never counted, looked up in Druid or reported
                // offline.
                List<string> toExclude = new List<string>()
                {
                    "4.0.1"
                };
               
                // All database reads finish inside this one context before the per-widget loop, so
                // the loop below works only on in-memory lists.
                using (RetailCamControlPanelContext retailCamControlPanelContext = new RetailCamControlPanelContext())
                {
                    // Only AreaId and CameraLineId are projected; these rows link each requested
                    // area to its camera lines, whose ids feed the next query.
                    areaConfigurationSettingList =
                        (
                            from w in retailCamControlPanelContext.AreaConfigurationSettings
                            where areaIdList.Contains(w.AreaId)
                            select new AreaConfigurationSettings()
                            {
                                AreaId = w.AreaId,
                                CameraLineId = w.CameraLineId
                            }
                        ).ToList();
                    var cameraLineIdList = areaConfigurationSettingList.Select(s => s.CameraLineId).ToList();
                    // Whole camera-line rows are loaded because the Area case later needs each
                    // line's CameraId.
                    cameraLineSettingList = 
                        (
                            from w in retailCamControlPanelContext.CameraLineSettings
                            where cameraLineIdList.Contains(w.Id)
                            select w
                        ).ToList();

                    // Maps each requested area to its BranchId so that branch is included in the
                    // operating-site and branch queries.
                    ffareasList = 
                        (
                            from w in retailCamControlPanelContext.Ffareas
                            where areaIdList.Contains(w.Id) 
                            select new Ffareas()
                            {
                                Id = w.Id,
                                BranchId = w.BranchId
                            }
                        ).ToList();
                    branchIdExtractedFromtoCheckAreaList = ffareasList.Select(s => s.BranchId).ToList();

                    // A branch gets a row here only when the view holds one for it; the Branch and
                    // Area cases treat a missing row as out of operating hours.
                    operatingSiteViews =
                        (
                            from w in retailCamControlPanelContext.OperatingSiteView
                            where branchIdList.Contains(w.BranchId) || branchIdExtractedFromtoCheckAreaList.Contains(w.BranchId)
                            select new OperatingSiteView()
                            {
                                BranchId = w.BranchId,
                                BranchName = w.BranchName
                            }
                        ).ToList();
                    
                    // Companies supply both Id, used to find their branches, and CompanyCode, used
                    // to find their cameras directly.
                    companiesList = 
                        (
                            from w in retailCamControlPanelContext.Companies
                            where companyIdList.Contains(w.Id)
                            select new Companies()
                            {
                                Id = w.Id,
                                CompanyCode = w.CompanyCode,
                                CompanyName = w.CompanyName
                            }
                        ).ToList();
                    companyIdExtractedFromtoCheckCompanyList = companiesList.Select(s => s.Id).ToList();
                    companyCodeExtractedFromtoCheckCompanyList = companiesList.Select(s => s.CompanyCode).ToList();

                    // Full camera rows for directly requested branches and for requested
                    // companies, matched by CompanyCode rather than through branches; the Branch
                    // and Company cases collect serials from this list.
                    listOfAllCounters = 
                        (
                            from w in retailCamControlPanelContext.Ffcameras 
                            where branchIdList.Contains(w.BranchId)
                                  || companyCodeExtractedFromtoCheckCompanyList.Contains(w.CompanyCode) 
                            where !toExclude.Contains(w.CameraFirmwareVersion)
                            select w
                        ).ToList();

                    // Branch names for direct Branch widgets, for the branches of requested areas
                    // and for every branch of a requested company.
                    ffbranchesList =
                        (
                            from w in retailCamControlPanelContext.Ffbranches
                            where branchIdList.Contains(w.Id) ||
                                  branchIdExtractedFromtoCheckAreaList.Contains(w.Id) ||
                                  companyIdExtractedFromtoCheckCompanyList.Contains(w.CompanyId)
                            select new Ffbranches()
                            {
                                Id = w.Id,
                                BranchName = w.BranchName
                            }
                        ).ToList();
                    branchIdExtractedFromtoCheckBranchList = ffbranchesList.Select(s => s.Id).ToList();

                    // A lighter camera projection (Id, Serial, BranchId) across every branch
                    // gathered above; the Area case resolves a camera line's CameraId to a serial
                    // and a branch through it.
                    ffcamerasList =
                        (
                            from w in retailCamControlPanelContext.Ffcameras
                            where branchIdExtractedFromtoCheckBranchList.Contains(w.BranchId) && !toExclude.Contains(w.CameraFirmwareVersion)
                            select new Ffcameras()
                            {
                                Id = w.Id,
                                Serial = w.Serial,
                                BranchId = w.BranchId
                            }
                        ).ToList();
                }

                // Each widget gets fresh local lists, so counters gathered for one widget never
                // carry into the next.
                foreach (WidgetDetails widgetDetails in widgetDetailsInputList)
                {
                    List<Ffcameras> allCountersList = new List<Ffcameras>();
                    List<Ffcameras> allCoutersList2 = new List<Ffcameras>();
                    List<CameraLineSettings> AllCountersInArea = new List<CameraLineSettings>();
                    
                    // Store widgets are returned exactly as sent, with no counts, name or offline
                    // list.
                    if (widgetDetails.TypeId.Type != DataRetrievalGranularity.Store)
                    {
                        // Matching is on the enum's description text, so the cases only fire when
                        // the descriptions read "Branch", "Area" and "Company"; any other value
                        // leaves both lists empty, giving TotalDevice 0 and an empty offline
                        // check.
                        switch (widgetDetails.TypeId.Type.GetEnumDescription())
                        {
                           
                            case "Branch":
                                // A Branch widget is flagged out of operating hours when no
                                // OperatingSiteView row exists for its id.
                                operatingSiteView = operatingSiteViews.Find(w => w.BranchId == widgetDetails.TypeId.TypeId);
                                if (operatingSiteView == null)
                                    widgetDetails.TypeId.IsOutOfOperatingHour = true;
                                else 
                                    widgetDetails.TypeId.IsOutOfOperatingHour = false;

                                widgetDetails.TypeId.TypeName = ffbranchesList.Find(w => w.Id == widgetDetails.TypeId.TypeId).BranchName;
                                allCountersList = listOfAllCounters.Where(w => w.BranchId == widgetDetails.TypeId.TypeId).ToList();
                                allCoutersList2 = ffcamerasList.Where(w => w.BranchId == widgetDetails.TypeId.TypeId).ToList();
                                break;

                            case "Area":
                                List<AreaConfigurationSettings> areaConfigurationSettingsOfArea = new List<AreaConfigurationSettings>();
                                if (areaConfigurationSettingList != null)
                                {
                                    areaConfigurationSettingsOfArea = areaConfigurationSettingList.Where(w => w.AreaId == widgetDetails.TypeId.TypeId).ToList();
                                    foreach (AreaConfigurationSettings cameraLine in areaConfigurationSettingsOfArea)
                                    {
                                        AllCountersInArea.AddRange
                                        (
                                            cameraLineSettingList.Where
                                            (
                                                w => w.Id == cameraLine.CameraLineId
                                            )
                                            .ToList()
                                        );
                                    }

                                    if (AllCountersInArea.Count > 0)
                                    {
                                        Ffcameras camerasObject = ffcamerasList.Find(w => w.Id == AllCountersInArea[0].CameraId);
                                        if (camerasObject != null)
                                        {
                                            long BranchIdOfArea = camerasObject.BranchId;

                                            operatingSiteView = operatingSiteViews.Find
                                            (
                                                w => w.BranchId == BranchIdOfArea
                                            );

                                            if (operatingSiteView == null)
                                                widgetDetails.TypeId.IsOutOfOperatingHour = true;
                                            else
                                                widgetDetails.TypeId.IsOutOfOperatingHour = false;

                                            widgetDetails.TypeId.TypeName = ffbranchesList.Find
                                            (
                                                w => w.Id == BranchIdOfArea
                                            ).BranchName;
                                        }
                                        
                                    }
                                }

                                break;

                            // Company widgets only gather cameras by company code; no
                            // operating-hours flag or name is set for them.
                            case "Company":
                                List<Companies> companyList = new List<Companies>();
                                companyList = companiesList.Where(w => w.Id == widgetDetails.TypeId.TypeId).ToList();
                                foreach (Companies company in companyList)
                                {
                                    allCountersList.AddRange(listOfAllCounters.Where(w => w.CompanyCode == company.CompanyCode).ToList());
                                }
                                break;
                        }

                        List<string> serialList = new List<string>();

                        // Branch and Company widgets read serials from full camera rows. Area
                        // widgets never fill allCountersList, so they take the else branch and
                        // resolve each camera line's CameraId to a serial. A Branch with no
                        // cameras also falls through but finds nothing.
                        if ( allCountersList.Count > 0 )
                        {
                        
                            foreach (Ffcameras counter in allCountersList)
                            {
                                if (counter.Serial != null)
                                {
                                    // Serials are deduplicated and nulls skipped, so camera rows
                                    // with serials A, A, B and null give a list of A, B.
                                    if (serialList.Where(w => w == counter.Serial).Count() == 0)
                                    {
                                        serialList.Add(counter.Serial);
                                    }
                                }
                            }
                        }
                        else if ( AllCountersInArea != null )
                        {
                            foreach(CameraLineSettings counter in AllCountersInArea)
                            {
                                Ffcameras counterSerial = new Ffcameras();
                                counterSerial = ffcamerasList.Where(w => w.Id == counter.CameraId).FirstOrDefault();
                                if( counterSerial != null)
                                {
                                    // A camera line whose CameraId has no camera in ffcamerasList,
                                    // such as one with excluded firmware, adds nothing.
                                    if (counterSerial.Serial != null && serialList.Where(w => w == counterSerial.Serial).Count() == 0)
                                    {
                                        serialList.Add(counterSerial.Serial);
                                    }
                                }
                            }
                        }

                        // TotalDevice is the number of distinct non-null serials gathered above.
                        widgetDetails.TypeId.TotalDevice = serialList.Count;

                        List<DeviceHealthCheckLogViewModel> deviceHealthCheckLogViewModelList = new List<DeviceHealthCheckLogViewModel>();
                        DeviceHealthCheckLogViewModel deviceHealthCheckLogViewModel = new DeviceHealthCheckLogViewModel();
                        // The service receives all serials as one comma-separated string, e.g.
                        // "A,B"; an empty list gives an empty string.
                        deviceHealthCheckLogViewModel.Serial = string.Join(",",serialList);
                        deviceHealthCheckLogViewModelList = dataRetrieverService.GetOperatingDevicesFromDruidThroughGraphql(deviceHealthCheckLogViewModel);

                        List<string> serialListFromDruid = new List<string>();
                        serialListFromDruid = deviceHealthCheckLogViewModelList.Select(s => s.Serial).ToList();
                        
                        // Except keeps expected serials that Druid did not return, with duplicates
                        // removed; e.g. expected A, B, C with Druid returning A gives B, C.
                        List<string> unsyncedSerialList = serialList.Except(serialListFromDruid).ToList();

                        List<string> onlineButUnsyncedDevices = new List<string>();
                        
                        DeviceModuleFeatureViewModelInput deviceModuleFeatureViewModelInput = new DeviceModuleFeatureViewModelInput();
                        List<DeviceModuleFeatureViewModelOutput> deviceModuleFeatureViewModelOutputList = new List<DeviceModuleFeatureViewModelOutput>();
                        // Only those missing serials are checked, and only for the
                        // health-check-log-in-Druid feature.
                        deviceModuleFeatureViewModelInput.serial = unsyncedSerialList;
                        deviceModuleFeatureViewModelInput.featureNameToCheckList = new List<string>() { DeviceModuleFeatureEnum.deviceHealthCheckLogScriptInDruid.GetEnumDescription() };
                        // A failing HTTP call or deserialization is swallowed; the output list
                        // then stays empty and the widget reports no offline devices.
                        try
                        {
                            using (WebClient webCli = new WebClient())
                            {
                                string environment = Utility.GetThisServerDataManagerHostAddress("CentralControlPanelAPIUrl"); // the Central Control Panel API of Config.json, not a fixed host
                            
                                // The path is appended directly, so the configured address must
                                // end with a separator for the URL to be valid.
                                var url = environment + "api/Action/CheckDeviceFeatureCompatibility";
                                webCli.Headers[HttpRequestHeader.ContentType] = "application/json";
                                webCli.Encoding = System.Text.Encoding.UTF8;
                                // The request body is the serialized input holding the missing
                                // serials and the feature names; the reply is read as one output
                                // entry per device.
                                var responsecrcmobCheck = webCli.UploadString(url, "POST", deviceModuleFeatureViewModelInput.Serialize());
                                deviceModuleFeatureViewModelOutputList = responsecrcmobCheck.Deserialize<List<DeviceModuleFeatureViewModelOutput>>();
                            }
                        }
                        catch (Exception)
                        {
                            
                        }

                        // A device's serial is added once for each entry in its ModuleFeatureList
                        // that names the checked feature and is marked compatible.
                        foreach (DeviceModuleFeatureViewModelOutput deviceModuleFeatureViewModelOutput in deviceModuleFeatureViewModelOutputList)
                        {
                            foreach (String featureName in deviceModuleFeatureViewModelInput.featureNameToCheckList)
                            {
                                foreach (ModuleFeature moduleFeature in deviceModuleFeatureViewModelOutput.ModuleFeatureList)
                                {
                                    if (moduleFeature.FeatureName == featureName && moduleFeature.IsCompatible)
                                    {
                                        onlineButUnsyncedDevices.Add(deviceModuleFeatureViewModelOutput.serial);
                                    }
                                }
                            }
                        }

                        // OfflineDevices holds serials that support the Druid health-check log yet
                        // were not returned by the Druid lookup.
                        widgetDetails.TypeId.OfflineDevices = onlineButUnsyncedDevices;
                    }

                }

                // The same objects, now updated, are copied into a new list in input order, so
                // Store widgets come back unchanged alongside the filled ones.
                foreach (WidgetDetails widgetDetails in widgetDetailsInputList)
                {
                    returnWidgetDetailsList.Add(widgetDetails);
                }
                return returnWidgetDetailsList.ToJsonResult();

            }
            catch (Exception e)
            {
                // One UTC timestamp names a per-day file under ErrorLogs and also stamps the
                // entry, in yyyy-MM-dd HH-mm-ss form.
                DateTime es = DateTime.UtcNow;
                Utility.WriteLogs("\n==\n" + es.ToString("yyyy-MM-dd HH-mm-ss") + "\nException Details: " + e.GetExceptionDetails(), @"ErrorLogs\", "OperatingSiteView-Exception-" + es.ToString("yyyy-MM-dd") + ".log", true);
                // The client gets status 500 with the exception details as the JSON body rather
                // than a partial widget list.
                Response.StatusCode = 500;
                return e.GetExceptionDetails().ToJsonResult();
            }
        }
    }
}
