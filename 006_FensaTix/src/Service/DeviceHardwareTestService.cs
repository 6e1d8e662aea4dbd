/*
 * Handles the hardware-test stage of a production device, which the code records under the
 * BlackBoxTest actions. Both the start and end methods resolve the device by serial and check the
 * requested transition before updating the stage. Each returns the MethodResponse from that
 * update. The end step first persists the parsed grade and remarks through SaveDetail. The detail
 * repository, created in the constructor, is the only shared state.
 */
using System;
using FensaTix.Database.CentralServerControl;
using FensaTix.DomainObject.Device;
using FensaTix.DomainObject.Device.Factory;
using FensaTix.Repository;
using FensaTix.Service.DomainObject;
using LoggingManagers.Helper;
using Meta.Response;
using Action = LoggingManagers.Helper.Action;

namespace Service
{
    public class DeviceHardwareTestService
    {
        private DeviceHardwareTestDetailRepository deviceHardwareTestDetailRepository;


        public DeviceHardwareTestService()
        {
            deviceHardwareTestDetailRepository = new DeviceHardwareTestDetailRepository();
        }
        

        public MethodResponse StartHardwareTest(string deviceSerial, long userId)
        {
            var productionDevice = ProductionDeviceFactory.CreateInstance(deviceSerial);
            productionDevice.CheckProductionStage(userId, Action.BlackBoxTestStart);
            return productionDevice.UpdateProductionStage(userId, Action.BlackBoxTestStart);
        }

        /// <summary>
        /// Maps Remarks from the JSON body onto the Remark column. Because it is public, details
        /// can be saved without changing the stage.
        /// </summary>
        public void SaveDetail(string deviceSerial, string result)
        {
            //INPUT SAMPLE
            //{
            //  "Grade": "PQG",
            //  "Remarks":"This is a remark",
            //}

            var inputVM = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewModel.HardwareTestDetailVM>(result);

            DeviceHardwareTestDetail deviceHardwareTestDetail = new DeviceHardwareTestDetail
            {
                DeviceSerial = deviceSerial,
                Grade = inputVM.Grade,
                Remark = inputVM.Remarks
            };

            deviceHardwareTestDetailRepository.Upsert(deviceHardwareTestDetail);
        }

        public MethodResponse EndHardwareTest(string deviceSerial, long userId, string result)
        {
            //INPUT SAMPLE
            //{
            //  "Grade": "PQG",
            //  "Remarks":"This is a remark"
            //}

            var inputVM = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewModel.HardwareTestDetailVM>(result);
            var productionDevice = ProductionDeviceFactory.CreateInstance(deviceSerial);
            // The check runs before SaveDetail, so a throwing check leaves no detail written and
            // the stage unchanged.
            productionDevice.CheckProductionStage(userId, Action.BlackBoxTestEnd, inputVM.Grade);

            SaveDetail(deviceSerial, result);
            return productionDevice.UpdateProductionStage(userId, Action.BlackBoxTestEnd, inputVM.Grade);
        }
    }
}
