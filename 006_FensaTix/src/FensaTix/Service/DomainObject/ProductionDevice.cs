/*
 * Tracks one manufactured device, keyed by its company serial, through its production stages and
 * commissioning record. The constructor reads the manufacturing order from a commission entity and
 * loads that order's product variants through OdooUtility. It takes the product type of the first
 * variant and asks ProductFactory for the ordered stage sequence that type follows. The stage
 * methods compare the stage stored on the commission record with a requested stage against that
 * sequence, and UpdateProductionStage then saves the new stage and writes a production log. The
 * other methods read or upsert the commission record, camera rows, mesh hub details and
 * ready-stock status by Serial, and GetPreCommissionDetail derives variant codes from the product
 * code and the order's bill of materials.
 */
using FensaTix.Utility;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Service.ViewModel;
using Newtonsoft.Json;
using FensaTix.TORTELIOException;
using Microsoft.CSharp.RuntimeBinder;
using FensaTix.Database.CentralServerControl;
using FensaTix.Repository;
using FensaTix.DomainObject.ViewModel;
using System.Collections.Generic;
using FensaTix.Utility.ViewModel;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Action = LoggingManagers.Helper.Action;
using LoggingManagers.Helper;
using FensaTix.DomainObject.Device.Factory;
using FensaTix.DomainObject.Device;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace FensaTix.Service.DomainObject
{
    /// <summary>
    /// State is filled once by the entity constructor: Serial, ManufacturingOrderNumber,
    /// VariantList, ProductType and ProductionLineSequence are set there, and later calls read them
    /// without reloading.
    /// </summary>
    public class ProductionDevice
    {
        /// <summary>
        /// Every repository lookup in this class uses this value as the device key, so changing it
        /// after construction redirects all later reads and writes to another commission record.
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// The position of each stage in this list defines the allowed order; the stage methods
        /// compare list indexes rather than enum values.
        /// </summary>
        protected List<Action> ProductionLineSequence { get; set; }
        protected FfcommissionRepository FfcommissionRepository { get; set; }
        protected FfcameraRepository FfcameraRepository { get; set; }
        protected FfcounterCameraHcsRepository FfcounterCameraHcsRepository { get; set; }
        protected ComponentConsumptionDetailRepository ComponentConsumptionDetailRepository { get; set; }
        protected ComponentListRepository ComponentListRepository { get; set; }
        protected RCCP_ProductDetailRepository RCCP_ProductDetailRepository { get; set; }
        protected MeshHubDetailsRepository MeshHubDetailsRepository { get; set; }
        public string ManufacturingOrderNumber { get; set; }
        public int ProductType { get; set; }
        /// <summary>
        /// The list is sorted by Variant; the constructor uses only the ProductType of its first
        /// entry.
        /// </summary>
        protected List<OdooProductVariantVM> VariantList { get; set; }

        /// <summary>
        /// ManufacturingOrderNumber must be assigned before SetVariantListByManufacturingOrder
        /// runs, because that method reads it to choose which order to load from Odoo.
        /// </summary>
        public ProductionDevice(Ffcommissions entity)
        {
            Serial = entity.CompanySerial;
            FfcommissionRepository = new FfcommissionRepository();
            FfcameraRepository = new FfcameraRepository();
            FfcounterCameraHcsRepository = new FfcounterCameraHcsRepository();
            ComponentConsumptionDetailRepository = new ComponentConsumptionDetailRepository();
            ComponentListRepository = new ComponentListRepository();
            RCCP_ProductDetailRepository = new RCCP_ProductDetailRepository();
            MeshHubDetailsRepository = new MeshHubDetailsRepository();

            // A null order name throws here, before any Odoo call. An empty string passes this
            // check, but SetVariantListByManufacturingOrder then loads nothing and VariantList
            // stays unset.
            if (entity.ManufacturingOrderName != null)
            {
                ManufacturingOrderNumber = entity.ManufacturingOrderName;
            }
            else
            {
                throw new Exception("Manufacturing Order is not found!");
            }

            SetVariantListByManufacturingOrder();
            // Because VariantList is ordered by Variant, the product type is taken from the
            // variant with the lowest Variant value.
            ProductType = VariantList.FirstOrDefault().ProductType;
            // The factory maps the product type to a Device, and its stage list becomes this
            // object's sequence, so the product type decides which stages CheckProductionStage and
            // UpdateProductionStage accept.
            Device device = ProductFactory.CreateInstance(ProductType);
            ProductionLineSequence = device.ProductionLineSequence;
        }

        /// <summary>
        /// Leaves every property at its default: Serial, the repositories and
        /// ProductionLineSequence are null and ProductType is 0. Methods that reach a repository or
        /// the sequence need those values set first.
        /// </summary>
        public ProductionDevice()
        {
        }

        /// <summary>
        /// The JSON in param is read as a PreCommissionDetailVM, and only its Remarks field is
        /// used. UpdatedDateTime is stamped even when the remark is kept.
        /// </summary>
        internal void UpdateCommissionRemark(string param)
        {
            try
            {
                RetailCamControlPanelContext RCCP = new RetailCamControlPanelContext();
                PreCommissionDetailVM commissionDetail = JsonConvert.DeserializeObject<PreCommissionDetailVM>(param);
                Ffcommissions ffcommissions = FfcommissionRepository.GetOneByDeviceSerial(this.Serial);
                // A null or empty remark keeps the stored one. For example, a JSON body without
                // Remarks leaves the old remark and changes only the timestamp.
                ffcommissions.Remark = ((commissionDetail.Remarks != null && commissionDetail.Remarks != "")) ? commissionDetail.Remarks : ffcommissions.Remark;
                ffcommissions.UpdatedDateTime = DateTime.UtcNow;
                FfcommissionRepository.Upsert(ffcommissions);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Merges the JSON commission details into the stored commission record, marks it with
        /// status 2 and saves it. It then copies values onto the matching camera and its settings,
        /// and finally reports a commission event to Odoo. Each step is saved on its own, so a
        /// failure in a later step leaves the earlier writes in place.
        /// </summary>
        internal void SaveCommissionDetail(string param)
        {
            try
            {
                RetailCamControlPanelContext RCCP = new RetailCamControlPanelContext();
                PreCommissionDetailVM commissionDetail = JsonConvert.DeserializeObject<PreCommissionDetailVM>(param);
                Ffcommissions ffcommissions = FfcommissionRepository.GetOneByDeviceSerial(this.Serial);
                // The text fields all follow the same rule: a null or empty value in the JSON
                // keeps what the record already holds, so a partial JSON body changes only the
                // fields it supplies.
                ffcommissions.CompanySerial = ((commissionDetail.CompanySerial != null && commissionDetail.CompanySerial != "")) ? commissionDetail.CompanySerial : ffcommissions.CompanySerial;
                ffcommissions.Serial = ((commissionDetail.Serial != null && commissionDetail.Serial != "")) ? commissionDetail.Serial : ffcommissions.Serial;
                ffcommissions.MacAddress = ((commissionDetail.MacAddress != null && commissionDetail.MacAddress != "")) ? commissionDetail.MacAddress : ffcommissions.MacAddress;
                ffcommissions.ProductCode = ((commissionDetail.ProductCode != null && commissionDetail.ProductCode != "")) ? commissionDetail.ProductCode : ffcommissions.ProductCode;
                ffcommissions.CaseColour = ((commissionDetail.CaseColour != null && commissionDetail.CaseColour != "")) ? commissionDetail.CaseColour : ffcommissions.CaseColour;
                ffcommissions.Cmtype = ((commissionDetail.CMType != null && commissionDetail.CMType != "")) ? commissionDetail.CMType : ffcommissions.Cmtype;
                ffcommissions.Variant = ((commissionDetail.Variant != null && commissionDetail.Variant != "")) ? commissionDetail.Variant : ffcommissions.Variant;
                ffcommissions.Remark = ((commissionDetail.Remarks != null && commissionDetail.Remarks != "")) ? commissionDetail.Remarks : ffcommissions.Remark;
                // The degree sign is removed before parsing. "120°" becomes 120. Any other
                // non-numeric text makes int.Parse throw, and the catch below rethrows that
                // exception.
                ffcommissions.CameraDegree = ((commissionDetail.CameraLens != null && commissionDetail.CameraLens != "")) ? int.Parse(commissionDetail.CameraLens.Replace("°", "")) : 0;
                // The status is set to 2 on every save, regardless of its earlier value.
                ffcommissions.Status = 2;
                ffcommissions.UpdatedDateTime = DateTime.UtcNow;
                FfcommissionRepository.Upsert(ffcommissions);

                // The camera is matched on the Serial from the JSON, not on this.Serial. When no
                // camera matches, both camera updates below are skipped.
                Ffcameras ffcams = RCCP.Ffcameras.Where(x => x.Serial == commissionDetail.Serial).FirstOrDefault();
                // Settings are looked up only when a camera was found. ffcams?.Id is null when
                // ffcams is null, which yields null settings.
                FfcameraSettings ffcameraSettings = ffcams?.Id != null ? RCCP.FfcameraSettings.Where(x => x.CameraId == ffcams.Id).FirstOrDefault() : null;
                if (ffcams != null)
                {
                    // Unlike the commission fields above, the camera's CompanySerial is copied
                    // straight from the JSON, even when that value is null or empty.
                    ffcams.CompanySerial = commissionDetail.CompanySerial;
                    RCCP.Ffcameras.Update(ffcams);
                    // This commits the camera change immediately. The commission upsert above has
                    // already been saved by then.
                    RCCP.SaveChanges();
                }

                if (ffcameraSettings != null)
                {
                    // The degree is taken from the merged commission record, so it is stored as
                    // text. A lens of "120°" becomes "120", and an empty lens becomes "0".
                    ffcameraSettings.CameraDegree = ffcommissions.CameraDegree.ToString();
                    RCCP.FfcameraSettings.Update(ffcameraSettings);
                    RCCP.SaveChanges();
                }

                // A single log entry is sent to Odoo. It uses the commission record's serial and
                // product code after the merge, so stored values fill in for any fields the JSON
                // left empty.
                List<ActionLogViewModel> ActionLogViewModelist = new List<ActionLogViewModel>
                {
                    new ActionLogViewModel
                    {
                        Event = "Unit Commissioned",
                        Warehouse = "KL",
                        DeviceIsDead = false,
                        EventTypeId = 10,
                        Serial = ffcommissions.CompanySerial,
                        ManufacturingCode = ffcommissions.ProductCode,
                        ReadyStock = false,
                    }
                };

                OdooUtility OdooUtility = new OdooUtility();
                OdooUtility.UpsertDeviceSerial(ActionLogViewModelist);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates a requested stage without writing anything. The current stage must be in the
        /// sequence, and the requested stage may be at most one position ahead. For the sequence
        /// [A,B,C,D] with current stage B at index 1, C (index 2) passes, D (index 3) throws
        /// SkipProductionStageException, and A or B pass.
        /// </summary>
        internal Meta.Response.MethodResponse CheckProductionStage(long userId, Action productionStage, string Grade = null)
        {
            Meta.Response.MethodResponse response = new Meta.Response.MethodResponse();
            try
            {
                // Without a sequence there is nothing to compare against, so the check fails
                // before the commission record is read.
                if (ProductionLineSequence.IsNullOrEmpty()) throw new EmptyValueException("Device Production Line");
                Ffcommissions ffcommissions = FfcommissionRepository.GetOneByDeviceSerial(this.Serial);
                // ProductionStage is stored as an integer and cast to Action. A value with no
                // matching member still casts, and IndexOf then returns -1.
                Action productionLogCurrentStage = (Action)((int)ffcommissions.ProductionStage);

                int index = this.ProductionLineSequence.IndexOf(productionLogCurrentStage);
                int newIndex = this.ProductionLineSequence.IndexOf(productionStage);

                if (index == -1) throw new InvalidProductionStageException();
                // A requested stage that is not in the sequence gives newIndex -1, which is not
                // greater than index, so it passes this check.
                if (newIndex > index && (newIndex - index > 1)) throw new SkipProductionStageException(productionLogCurrentStage.GetEnumDescription());

                response.StatusCode = 200;
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                response.Message = e.ToString();
                throw e;
            }

            return response;
        }

        /// <summary>
        /// Applies the same two checks as CheckProductionStage, then stores the requested stage on
        /// the commission record with the user and a timestamp, and writes a production log entry.
        /// </summary>
        internal Meta.Response.MethodResponse UpdateProductionStage(long userId, Action productionStage, string Grade = null)
        {
            Meta.Response.MethodResponse response = new Meta.Response.MethodResponse();
            try
            {
                if (ProductionLineSequence.IsNullOrEmpty()) throw new EmptyValueException("Device Production Line");

                Ffcommissions ffcommissions = FfcommissionRepository.GetOneByDeviceSerial(this.Serial);
                Action productionLogCurrentStage = (Action)((int)ffcommissions.ProductionStage);

                int index = this.ProductionLineSequence.IndexOf(productionLogCurrentStage);
                int newIndex = this.ProductionLineSequence.IndexOf(productionStage);

                if (index == -1) throw new InvalidProductionStageException();
                if (newIndex > index && (newIndex - index > 1)) throw new SkipProductionStageException(productionLogCurrentStage.GetEnumDescription());

                // A requested stage that is missing from the sequence passes the skip check with
                // newIndex -1. The list indexer throws ArgumentOutOfRangeException here, before
                // anything is written.
                Action nextAction = this.ProductionLineSequence[newIndex];
                // nextAction is the requested stage itself. Moving backwards is allowed: with the
                // current stage at index 3, a request for the stage at index 1 stores that stage.
                ffcommissions.ProductionStage = (Int64)nextAction;
                ffcommissions.OdooUserId = userId;
                ffcommissions.UpdatedDateTime = DateTime.UtcNow;
                FfcommissionRepository.Upsert(ffcommissions);
                // The log is written after the upsert, so if logging throws, the stage change has
                // already been saved.
                LogProduction(nextAction, "", userId, Grade);

                response.StatusCode = 200;
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                response.Message = e.ToString();
                throw e;
            }
            return response;
        }

        /// <summary>
        /// Overwrites Grade with any value, including null or empty. Unlike the other writers, it
        /// leaves UpdatedDateTime unchanged.
        /// </summary>
        internal void SaveGrade(string grade)
        {
            Ffcommissions ffcommissions = FfcommissionRepository.GetOneByDeviceSerial(this.Serial);
            ffcommissions.Grade = grade;
            FfcommissionRepository.Upsert(ffcommissions);
        }

        /// <summary>
        /// Builds one log entry for this device's Serial and hands it to the shared logging module.
        /// The time is taken with DateTime.UtcNow even though it is stored in
        /// UploadedLocalDateTime.
        /// </summary>
        public void LogProduction(Action action, string actionDetails, long userId, string Grade = null)
        {
            DeviceProductionLog deviceProductionLog = new DeviceProductionLog()
            {
                Action = action,
                ActionDetails = actionDetails,
                CompanySerial = this.Serial,
                UpdatedBy = userId,
                Grade = Grade,
                UploadedLocalDateTime = DateTime.UtcNow
            };

            TORTELIOUtility.LoggingModule.CreateLog(deviceProductionLog);
        }

        public int GetProductType()
        {
            return ProductType;
        }

        /// <summary>
        /// Updates the existing mesh hub row for this serial, or creates one with a new GUID id,
        /// then upserts either way. CreatedUtcdateTime is set only when a new row is created.
        /// </summary>
        internal void UpsertMeshHubDetails(string imei)
        {
            MeshHubDetails meshHubDetails = MeshHubDetailsRepository.GetOne(this.Serial);

            if (meshHubDetails != null)
            {
                meshHubDetails.Imei = imei;
                meshHubDetails.LastUpdatedUtcdateTime = DateTime.UtcNow;
            }
            else
            {

                meshHubDetails = new MeshHubDetails()
                {
                    Id = Guid.NewGuid().ToString(),
                    CompanySerial = this.Serial,
                    Imei = imei,
                    CreatedUtcdateTime = DateTime.UtcNow,
                    LastUpdatedUtcdateTime = DateTime.UtcNow
                };
            }

            MeshHubDetailsRepository.Upsert(meshHubDetails);
        }

        /// <summary>
        /// Combines the derived pre-commission details with the stored record. Serial and
        /// MacAddress come from the commission record because GetPreCommissionDetail does not fill
        /// them. The commission record is read twice, once inside that call and once here, and the
        /// Odoo BOM call also runs.
        /// </summary>
        internal PreFinalQCVM GetPreFinalQCDetails()
        {
            PreCommissionDetailVM preCommissionDetail = GetPreCommissionDetail();
            Ffcommissions ffcommissions = FfcommissionRepository.GetOneByDeviceSerial(this.Serial);

            return new PreFinalQCVM
            {
                CompanySerial = preCommissionDetail.CompanySerial,
                Serial = ffcommissions.Serial,
                CameraLens = preCommissionDetail.CameraLens,
                MacAddress = ffcommissions.MacAddress,
                CaseColour = preCommissionDetail.CaseColour,
                Variant = preCommissionDetail.Variant,
                Remarks = preCommissionDetail.Remarks,
                CMType = preCommissionDetail.CMType,
                ProductCode = preCommissionDetail.ProductCode,
                IsRMA = preCommissionDetail.IsRMA,
                IOBoard = preCommissionDetail.IOBoard,
                Model = preCommissionDetail.Model,
                RadioFrequency = preCommissionDetail.RadioFrequency,
                v7fault = preCommissionDetail.v7fault,
                v8fault = preCommissionDetail.v8fault,
                ProductType = preCommissionDetail.ProductType
            };
        }

        /// <summary>
        /// GetPreCommissionDetail runs first, which includes the Odoo BOM request, and its Model is
        /// used in the error message.
        /// </summary>
        internal void CheckIsReadyStock()
        {
            PreCommissionDetailVM preCommissionDetailVM = GetPreCommissionDetail();
            if (preCommissionDetailVM != null)
            {
                List<string> serials = new List<string> { this.Serial.ToString() };
                List<object> rdys = OdooUtility.CheckDeviceReadyStock(serials, FilterReadyStock: true);
                // The check throws only when Odoo returns an empty list. A null result passes
                // without an error, and so does any non-empty result.
                if (rdys != null && rdys.Count == 0)
                {
                    throw new Exception("This product " + preCommissionDetailVM.Model + " with Device Serial " + this.Serial.ToString() + " is not ready stock. ");
                }
            }
        }

        /// <summary>
        /// Reads the commission record, the product details for its product code, and the
        /// manufacturing BOM from an Odoo web API. It then builds radio frequency, case colour,
        /// lens, board and variant codes from the product code and the BOM components. A non-200
        /// API status throws NotFoundException before any mapping.
        /// </summary>
        internal PreCommissionDetailVM GetPreCommissionDetail()
        {
            Ffcommissions ffcommissions = FfcommissionRepository.GetOneByDeviceSerial(this.Serial);
            ProductDetails productDetails = RCCP_ProductDetailRepository.GetOneByManufacturingProductCode(ffcommissions.ProductCode);
            // The query carries the product code and the manufacturing order name stored on the
            // commission record, not this object's ManufacturingOrderNumber.
            string getBomList = "api/odoo/GetManufacturingBomList?manufacturingProductCode=" + ffcommissions.ProductCode + "&manufacturingorder=" + ffcommissions.ManufacturingOrderName;
            ApiResponse apiResponse = JsonConvert.DeserializeObject<ApiResponse>(OdooUtility.CallWebApi(getBomList, RestSharp.Method.GET, null).ToString());
            if (apiResponse.Status != 200) throw new NotFoundException("Manufacturing Order");
            List<ManufacturingBomList> manufacturingBomLists = JsonConvert.DeserializeObject<List<ManufacturingBomList>>(apiResponse.Data.ToString());

            PreCommissionDetailVM preCommissionDetailVM = new PreCommissionDetailVM();
            List<int> preCommissionVariant = new List<int>();
            bool v8fault = false;
            preCommissionDetailVM.CompanySerial = ffcommissions.CompanySerial;
            preCommissionDetailVM.ProductCode = ((ffcommissions.ProductCode != "" && ffcommissions.ProductCode != null)) ? ffcommissions.ProductCode : "";
            preCommissionDetailVM.IsRMA = ffcommissions.IsRma;
            preCommissionDetailVM.Remarks = ffcommissions.Remark;
            preCommissionDetailVM.Model = productDetails.ProductDisplayName;
            // Both checks run in order, so a code containing both "868" and "915" ends with "915".
            // A code with neither leaves RadioFrequency unset.
            if (ffcommissions.ProductCode.Contains("868"))
            {
                preCommissionDetailVM.RadioFrequency = "868";
            }
            if (ffcommissions.ProductCode.Contains("915"))
            {
                preCommissionDetailVM.RadioFrequency = "915";
            }
            // Variant codes are collected in the order they are found, and duplicates are
            // possible. For example, product code "X 868 PA gpio" adds 0 for gpio, 2 for 868 and 3
            // for " pa", giving "0,2,3" before any BOM codes.
            if (ffcommissions.ProductCode.ToLower().Contains("gpio"))
            {
                preCommissionVariant.Add(0);
            }
            if (ffcommissions.ProductCode.Contains("915") || ffcommissions.ProductCode.Contains("868"))
            {
                preCommissionVariant.Add(2);
            }
            if (ffcommissions.ProductCode.ToLower().Contains(" pa"))
            {
                preCommissionVariant.Add(3);
            }
            // ComponentType selects which attribute titles are read. Types without a case are
            // ignored, and a later component of the same type overwrites single-value fields such
            // as CaseColour or IOBoard.
            foreach (ManufacturingBomList manufacturingBomList in manufacturingBomLists)
            {
                switch (manufacturingBomList.ComponentType)
                {
                    case 5:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Color")
                                {
                                    preCommissionDetailVM.CaseColour = ((bomListDetails.Name != "" && bomListDetails.Name != null)) ? bomListDetails.Name : "";
                                }
                            }
                            break;
                        }
                    // This case reads ProductAttributes rather than Attributes and keeps the first
                    // run of digits. "110 Degree" gives "110", and a name with no digits gives an
                    // empty string because an unsuccessful Regex match has an empty Value.
                    case 1:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.ProductAttributes)
                            {
                                if (bomListDetails.AttributeTitle == "Degree Lens")
                                {
                                    if (bomListDetails.Name != "" && bomListDetails.Name != null)
                                    {
                                        string degree = Regex.Match(bomListDetails.Name, @"\d+").Value;
                                        preCommissionDetailVM.CameraLens = degree;
                                    }
                                    else
                                    {
                                        preCommissionDetailVM.CameraLens = "";
                                    }
                                }
                            }
                            break;
                        }
                    // Each "Board Version" entry sets v8fault to true or false, so the flag
                    // reflects the last such entry seen under this component type.
                    case 4:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Board Version")
                                {
                                    preCommissionDetailVM.IOBoard = ((bomListDetails.Name != "" && bomListDetails.Name != null)) ? bomListDetails.Name : "";
                                    // get v8 IOBoard
                                    if (bomListDetails.Name.ToLower().Contains("v8a"))
                                    {
                                        v8fault = true;
                                    }
                                    else
                                    {
                                        v8fault = false;
                                    }

                                }
                            }
                            break;
                        }
                    case 6:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Board Version")
                                {
                                    preCommissionDetailVM.CMType = ((bomListDetails.Name != "" && bomListDetails.Name != null)) ? bomListDetails.Name : "";
                                }
                            }
                            break;
                        }
                    // The substring checks overlap. "IR1" lowercases to "ir1", which also contains
                    // "r1", so it adds both 6 and 14.
                    case 7:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Board Version")
                                {
                                    if (bomListDetails.Name.ToLower().Contains("r1"))
                                    {
                                        preCommissionVariant.Add(6);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("r2"))
                                    {
                                        preCommissionVariant.Add(13);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("t1"))
                                    {
                                        preCommissionVariant.Add(7);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("t2"))
                                    {
                                        preCommissionVariant.Add(8);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("ir1"))
                                    {
                                        preCommissionVariant.Add(14);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("ir2"))
                                    {
                                        preCommissionVariant.Add(15);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("ir3"))
                                    {
                                        preCommissionVariant.Add(16);
                                    }
                                }
                            }
                            break;
                        }
                    // "t1" and "t2" add the same codes 7 and 8 as under component type 7, so a BOM
                    // with both components can list those codes twice.
                    case 11:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Board Version")
                                {
                                    if (bomListDetails.Name.ToLower().Contains("t1"))
                                    {
                                        preCommissionVariant.Add(7);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("t2"))
                                    {
                                        preCommissionVariant.Add(8);
                                    }
                                }
                            }
                            break;
                        }
                    case 14:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Board Version")
                                {
                                    if (bomListDetails.Name.ToLower().Contains("v3"))
                                    {
                                        preCommissionVariant.Add(19);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("v4"))
                                    {
                                        preCommissionVariant.Add(20);
                                    }
                                }
                            }
                            break;
                        }
                    case 2:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Board Version")
                                {
                                    if (bomListDetails.Name.ToLower().Contains("v1"))
                                    {
                                        preCommissionVariant.Add(17);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("v2"))
                                    {
                                        preCommissionVariant.Add(18);
                                    }
                                }
                            }
                            break;
                        }
                    // This case matches the "Type" attribute rather than "Board Version" and maps
                    // the three board names to codes 21, 22 and 23.
                    case 15:
                        {
                            foreach (BomListDetails bomListDetails in manufacturingBomList.Attributes)
                            {
                                if (bomListDetails.AttributeTitle == "Type")
                                {
                                    if (bomListDetails.Name.ToLower().Contains("meshhub"))
                                    {
                                        preCommissionVariant.Add(21);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("jetsonnano"))
                                    {
                                        preCommissionVariant.Add(22);
                                    }
                                    if (bomListDetails.Name.ToLower().Contains("raspberrypi"))
                                    {
                                        preCommissionVariant.Add(23);
                                    }
                                }
                            }
                            break;
                        }
                }
            }


            // v8fault stays false when the BOM has no component of type 4 with a "Board Version"
            // attribute.
            if (v8fault)
            {
                preCommissionDetailVM.v8fault = true;
            }
            else
            {
                preCommissionDetailVM.v8fault = false;
            }

            // The codes are joined with commas, for example [0,2,6,14] becomes "0,2,6,14". An
            // empty list gives an empty string.
            preCommissionDetailVM.Variant = string.Join(",", preCommissionVariant.ToArray());
            // ProductType is the value chosen in the constructor, or 0 when the parameterless
            // constructor was used.
            preCommissionDetailVM.ProductType = this.ProductType;
            return preCommissionDetailVM;
        }

        /// <summary>
        /// Maps the dynamic Odoo rows for the order into typed variants. When the order number is
        /// null or empty, the call is skipped and VariantList keeps its previous value.
        /// </summary>
        protected void SetVariantListByManufacturingOrder()
        {
            if(!ManufacturingOrderNumber.IsNullOrEmpty())
            {
                List<dynamic> productDetails = OdooUtility.GetProductDetailWithManufacturingOrder(ManufacturingOrderNumber);
                VariantList = productDetails.Select(s => new OdooProductVariantVM
                {
                    Id = s.ID,
                    Variant = s.Variant,
                    Prefix = s.Prefix,
                    CharacterCount = s.CharacterCount,
                    AfterPrefixCount = s.AfterPrefixCount,
                    ProductVariantName = s.ProductVariantName,
                    ProductType = s.ProductType ?? 1,
                })
                .OrderBy(o => o.Variant)
                .ToList();
            }
        }

    }
}
