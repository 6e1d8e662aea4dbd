/*
 * Moves a device, identified by its serial, through the final quality-check stage of production.
 * Each call resolves a ProductionDevice through ProductionDeviceFactory. A transition is validated
 * with CheckProductionStage and only then recorded with UpdateProductionStage. Ending the stage
 * also updates stock through a Device built from the production device's product type, and it
 * stores the grade and remarks through the detail repository. That repository is the only state
 * the service holds, and the constructor creates it.
 */
using System;
using FensaTix.Database.CentralServerControl;
using FensaTix.DomainObject.Device;
using FensaTix.DomainObject.Device.Factory;
using FensaTix.Repository;
using FensaTix.Service.DomainObject;
using LoggingManagers.Helper;
using Action = LoggingManagers.Helper.Action;

namespace Service
{
    public class DeviceFinalQCService
    {
        /// <summary>
        /// Shared by SaveDetail and EndFinalQC, which calls SaveDetail with the same raw JSON.
        /// </summary>
        private DeviceFinalQCDetailRepository deviceFinalQCDetailRepository;


        public DeviceFinalQCService()
        {
            deviceFinalQCDetailRepository = new DeviceFinalQCDetailRepository();
        }


        public ViewModel.PreFinalQCVM GetPreFinalQCDetails(string deviceSerial)
        {
            var productionDevice = ProductionDeviceFactory.CreateInstance(deviceSerial);

            return productionDevice.GetPreFinalQCDetails();
        }

        public void StartFinalQC(string deviceSerial, long userId)
        {
            var productionDevice = ProductionDeviceFactory.CreateInstance(deviceSerial);
            productionDevice.CheckProductionStage(userId, Action.FinalQCStart);
            productionDevice.UpdateProductionStage(userId, Action.FinalQCStart);
        }

        /// <summary>
        /// Parses the JSON body into FinalQCDetailVM and stores its Remarks value in the Remark
        /// column. Being public, it can persist details without touching the production stage.
        /// </summary>
        public void SaveDetail(string deviceSerial, string result)
        {
            //INPUT SAMPLE
            //{
            //  "Grade": "PQG",
            //  "Remarks":"This is a remark"
            //}

            var inputVM = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewModel.FinalQCDetailVM>(result);

            DeviceFinalQcdetail deviceFinalQCDetail = new DeviceFinalQcdetail
            {
                DeviceSerial = deviceSerial,
                Grade = inputVM.Grade,
                Remark = inputVM.Remarks
            };

            deviceFinalQCDetailRepository.Upsert(deviceFinalQCDetail);
        }

        public void EndFinalQC(string deviceSerial, long userId, string result)
        {
            //INPUT SAMPLE
            //{
            //  "Grade": "PQG",
            //  "Remarks":"This is a remark"
            //}

            var inputVM = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewModel.FinalQCDetailVM>(result);
            var productionDevice = ProductionDeviceFactory.CreateInstance(deviceSerial);
            // The grade is part of the check. If the check throws, the stock update, detail save
            // and stage update below do not run.
            productionDevice.CheckProductionStage(userId, Action.FinalQCEnd, inputVM.Grade);

            // Check if its a spare part or device
            Device device = ProductFactory.CreateInstance(productionDevice.ProductType);
            // Serial and grade must be set before DeviceStockUpdate, because the action is the
            // only other input it receives.
            device.Serial = deviceSerial;
            device.Grade = inputVM.Grade;
            device.DeviceStockUpdate(Action.FinalQCEnd);

            // End and update devicelog
            SaveDetail(deviceSerial, result);
            // The stage advances only after the stock update and the detail save have both
            // returned.
            productionDevice.UpdateProductionStage(userId, Action.FinalQCEnd, inputVM.Grade);
        }
    }
    

}
