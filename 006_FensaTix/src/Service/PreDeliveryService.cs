/*
 * Serves the pre-delivery commissioning stage of a device. It lists rows from two CubeUtility data
 * sets and enriches one device's entity rows with its pre-commission detail. It also logs the
 * start and end of commissioning and keeps the remark in step across the commission and
 * pre-delivery records. Device work goes through
 * ProductionDeviceFactory.CreateInstance(companySerial), and writes go through the two
 * repositories created in the constructor. EndPreDelivery saves the pre-delivery record first,
 * then copies its remark onto the pre-commission detail, and logs either success or failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using FensaTix.Database.CentralServerControl;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Service.DomainObject;
using FensaTix.Utility;
using LoggingManagers.Helper;
using Newtonsoft.Json;
using Action = LoggingManagers.Helper.Action;

namespace Service
{
    public class PreDeliveryService
    {
        private PreDeliveryDetailRepository preDeliveryDetailRepository;
        private FfcommissionRepository ffcommissionRepository;
        

        public PreDeliveryService()
        {
            preDeliveryDetailRepository = new PreDeliveryDetailRepository();
            ffcommissionRepository = new FfcommissionRepository();
        }
        

        /// <summary>
        /// Passes the caller's DevExtreme load options (filter, sort, paging) to CubeUtility
        /// against the pre_delivery set, which also fills totalCount.
        /// </summary>
        public IEnumerable<PreDeliveryDetail> GetPreDeliveryDetail(DataSourceLoadOptions loadOptions, out int totalCount, string accessToken = null)
        {
            // A null or empty token yields no rows and a count of 0 without querying.
            if (accessToken.IsNullOrEmpty())
            {
                totalCount = 0;
                return Enumerable.Empty<PreDeliveryDetail>();
            }
            else
            {
                IEnumerable<PreDeliveryDetail> results = CubeUtility.GetData<PreDeliveryDetail>(loadOptions, "pre_delivery", out totalCount, accessToken);
                return results;
            }
        }
        
        /// <summary>
        /// Follows the same token rule as GetPreDeliveryDetail but reads the product_device_entity
        /// set.
        /// </summary>
        public IEnumerable<ProductDeviceEntity> GetProductionDeviceEntity(DataSourceLoadOptions loadOptions, out int totalCount, string accessToken = null)
        {
            if (accessToken.IsNullOrEmpty())
            {
                totalCount = 0;
                return Enumerable.Empty<ProductDeviceEntity>();
            }
            else
            {
                IEnumerable<ProductDeviceEntity> results = CubeUtility.GetData<ProductDeviceEntity>(loadOptions, "product_device_entity", out totalCount, accessToken);
                return results;
            }
        }
        
        /// <summary>
        /// Fetches the entity rows for one company serial and stamps each row with the user id and
        /// the device's pre-commission attributes.
        /// </summary>
        public IEnumerable<ProductDeviceEntityExtend> GetOneProductionDeviceEntity(string companySerial, long userId, out int totalCount, string accessToken = null)
        {
            // Assigned before the token check so the out parameter is set on the early return as
            // well.
            totalCount = 0;
            if (accessToken.IsNullOrEmpty())
                return Enumerable.Empty<ProductDeviceEntityExtend>();

            IEnumerable<ProductDeviceEntityExtend> results = new List<ProductDeviceEntityExtend>();

            // The pre-commission detail is read once, before the query, and applied to every
            // returned row.
            ProductionDevice pd = ProductionDeviceFactory.CreateInstance(companySerial);
            ViewModel.PreCommissionDetailVM resultPreCommissionDetail = pd.GetPreCommissionDetail();

            // Uses DevExtreme's array filter form [field, operator, value], so only rows whose
            // CompanySerial equals the argument are returned.
            DataSourceLoadOptions loadOption = new DataSourceLoadOptions
            {
                Filter = new List<object>() { "CompanySerial", "=", companySerial }
            };
            IEnumerable<ProductDeviceEntity> resultTask = CubeUtility.GetData<ProductDeviceEntity>(loadOption, "product_device_entity", out totalCount, accessToken);

            try
            {
                // Re-reads the serialized base rows as ProductDeviceEntityExtend. Fields shared by
                // name carry over, and the extra fields start at their defaults until the loop
                // fills them.
                results = JsonConvert.DeserializeObject<List<ProductDeviceEntityExtend>>(resultTask.Serialize());

                Ffcommissions resultTORTELIO = ffcommissionRepository.GetOneByDeviceSerial(companySerial);
                
                foreach (var item in results)
                {
                    item.OdooUserId = userId;
                    item.VariantName = resultPreCommissionDetail.Variant;
                    item.RadioFrequency = resultPreCommissionDetail.RadioFrequency;
                    item.CaseColour = resultPreCommissionDetail.CaseColour;
                    item.CameraLens = resultPreCommissionDetail.CameraLens;
                    item.CMType = resultPreCommissionDetail.CMType;
                    // IOBoard from the pre-commission detail becomes BoardVersion on the row.
                    item.BoardVersion = resultPreCommissionDetail.IOBoard;
                    item.ProductType = resultPreCommissionDetail.ProductType;
                }

            }
            catch (Exception ex)
            {
                // Any failure surfaces as a plain Exception whose message is the original
                // exception's full text.
                throw new Exception(ex.ToString());
            }

            return results;

        }

        /// <summary>
        /// Checks ready-stock status and reads the pre-commission detail before logging
        /// DeviceCommissionStart with an empty detail string. If either call throws, nothing is
        /// logged.
        /// </summary>
        public void StartPreDelivery(string companySerial, long userId)
        {
            var productionDevice = ProductionDeviceFactory.CreateInstance(companySerial);
            productionDevice.CheckIsReadyStock();
            productionDevice.GetPreCommissionDetail();
            productionDevice.LogProduction(Action.DeviceCommissionStart, "", userId);
        }

        /// <summary>
        /// The JSON body is parsed here and again inside SavePreDeliveryDetails. CompanySerial
        /// comes from the argument, not from the body.
        /// </summary>
        public void EndPreDelivery(string companySerial, string result, long userId)
        {
            //INPUT SAMPLE
            //{
            //  "Grade": "PQG",
            //  "Remark": "This is a Pre Delivery report",
            //  "CreatedUtcDateTime": "2020-03-31T01:12:37.514Z",
            //  "OdooUserId": 91000009,
            //  "Details": "serial,signalStrengthState,rebootCameraState,..."
            //}
            
            var inputVM = JsonConvert.DeserializeObject<ViewModel.PreDeliveryDetailsVM>(result);
            var productionDevice = ProductionDeviceFactory.CreateInstance(companySerial);

            // Built only to serialize into the success or failure log entry; the stored record is
            // built separately by SavePreDeliveryDetails.
            PreDeliveryDetails preDeliveryDetailsObj = new PreDeliveryDetails
            {
                CompanySerial = companySerial,
                Grade = inputVM.Grade,
                Remark = inputVM.Remark,
                CreatedDateTime = inputVM.CreatedUtcDateTime,
                OdooUserId = inputVM.OdooUserId,
                Details = inputVM.Details
            };
            
            try
            {
                // Saved first, so a later failure in this block still leaves the pre-delivery
                // record stored while the log marks the end as failed.
                SavePreDeliveryDetails(companySerial, result);

                ViewModel.PreCommissionDetailVM resultPreCommissionDetail = productionDevice.GetPreCommissionDetail();
                // Only the remark changes; the rest of the pre-commission detail is written back
                // as it was read.
                resultPreCommissionDetail.Remarks = inputVM.Remark;
                string jsonResultPCD = JsonConvert.SerializeObject(resultPreCommissionDetail);
                // Update pre commission remark
                productionDevice.UpdateCommissionRemark(jsonResultPCD);
                
                // The grade is passed on the success log only; the failure log below omits it.
                productionDevice.LogProduction(Action.DeviceCommissionEnd, preDeliveryDetailsObj.Serialize(), userId, inputVM.Grade);
            }
            catch (Exception ex)
            {
                // Logs the failure with the same payload, then rethrows as a new Exception
                // carrying the original's text so the caller still sees an error.
                productionDevice.LogProduction(Action.DeviceCommissionEndFail, preDeliveryDetailsObj.Serialize(), userId);
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Maps the JSON body onto PreDeliveryDetails, storing CreatedUtcDateTime as
        /// CreatedDateTime.
        /// </summary>
        public void SavePreDeliveryDetails(string companySerial, string result)
        {
            //INPUT SAMPLE
            //{
            //  "Grade": "PQG",
            //  "Remark": "This is a Pre Delivery report",
            //  "CreatedUtcDateTime": "2020-03-31T01:12:37.514Z",
            //  "OdooUserId": 91000009,
            //  "Details": "serial,signalStrengthState,rebootCameraState,..."
            //}

            var inputVM = JsonConvert.DeserializeObject<ViewModel.PreDeliveryDetailsVM>(result);

            PreDeliveryDetails preDeliveryDetailsObj = new PreDeliveryDetails
            {
                CompanySerial = companySerial,
                Grade = inputVM.Grade,
                Remark = inputVM.Remark,
                CreatedDateTime = inputVM.CreatedUtcDateTime,
                OdooUserId = inputVM.OdooUserId,
                Details = inputVM.Details
            };

            preDeliveryDetailRepository.Upsert(preDeliveryDetailsObj);
        }
        
        /// <summary>
        /// Updates the remark in the commission record and the pre-delivery record independently,
        /// each followed by its own log entry.
        /// </summary>
        public void UpdateDeviceRemark(string companySerial, string remark, long userId)
        {
            Ffcommissions ffcommissionsObj = ffcommissionRepository.GetOneByDeviceSerial(companySerial);
            PreDeliveryDetails preDeliveryDetailObj = preDeliveryDetailRepository.GetOneByDeviceSerial(companySerial);

            ProductionDevice productionDevice = ProductionDeviceFactory.CreateInstance(companySerial);

            // A record missing from either store is skipped. If neither exists, nothing is written
            // or logged.
            if (ffcommissionsObj != null)
            {
                ffcommissionsObj.Remark = remark;
                ffcommissionRepository.Upsert(ffcommissionsObj);
                productionDevice.LogProduction(Action.CommissionRemarkUpdated, "Updated device remark in FFCommissions table: " + remark, userId);
            }

            if (preDeliveryDetailObj != null)
            {
                preDeliveryDetailObj.Remark = remark;
                preDeliveryDetailRepository.Upsert(preDeliveryDetailObj);
                productionDevice.LogProduction(Action.CommissionRemarkUpdated, "Updated device remark in PreDeliveryDetails table: " + remark, userId);

            }
        }
    }
}
