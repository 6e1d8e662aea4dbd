using AutoMapper;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Services;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Contract for syncing tree data, meaning companies, sites, areas and devices, between a
    /// client database and the central system.
    /// </summary>
    public interface ITBService
    {
        /// <summary>
        /// The main Bulk Import function to update/insert existing Client Side Database to Central
        /// </summary>
        /// <returns></returns>
        ResponseVM BukImportCreateDevice();


        /// <summary>
        /// A bulk import function to update/insert if data does not exist inside the database but exist in the Central System
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        ResponseVM BulkImportMinimumDataToTB(long companyId);

        /// <summary>
        /// Construct ROI Info
        /// </summary>
        /// <param name="RoiDataList"></param>
        /// <param name="AreaId"></param>
        /// <param name="CameraId"></param>
        /// <returns></returns>
        AreaDeviceAdditionalInfo ConstructROIInfo(List<Roiview> RoiDataList, long AreaId, long CameraId);
    }
}
