/*
 * Imports retail data files and area staff hours. It uploads and parses raw files through
 * FileService and DataParserService, then loads the formatted CSV rows into the site service as
 * one bulk request. It also forwards area staff hours to the area service and wraps the outcome in
 * a ResponseVM.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using FensaTix.DomainObject.ViewModel;
using VelbeMex.Enums;
using FensaTix.Service;

namespace DataManagerAPI.Service
{
    public class DataImportService
    {
        FensaTix.Service.SiteService _siteService;
        FensaTix.Service.FfareaService _ffareaService;

        /// <summary>
        /// Creates the site service on first access and reuses it for later calls on the same
        /// instance. FfareaService below follows the same pattern.
        /// </summary>
        public FensaTix.Service.SiteService SiteService
        {
            get
            {
                if (_siteService == null) _siteService = new FensaTix.Service.SiteService();
                return _siteService;
            }
        }

        public FensaTix.Service.FfareaService FfareaService
        {
            get
            {
                if (_ffareaService == null) _ffareaService = new FensaTix.Service.FfareaService();
                return _ffareaService;
            }
        }

        /// <summary>
        /// Any exception from the upload is caught and becomes IsSuccessful false, with the
        /// exception message. On success, Data holds the path returned by the upload.
        /// </summary>
        public async Task<ResponseVM> UploadRawDataFile(string filePath, string destinationFileName)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                var uploadedDestinationFullFilePath = await FileService.UploadFile(filePath, destinationFileName);
                response.IsSuccessful = true;
                response.Data = uploadedDestinationFullFilePath;
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.Message = ex.Message;
            }
            return response;
        }

        public ResponseVM ParseRawData(string filePath, int companyId, int dataType, int dataGranularity, string parserPythonScriptName = null){
            return DataParserService.ParseRawData(filePath, companyId, dataType, dataGranularity, parserPythonScriptName);
        }

        /// <summary>
        /// The integer is converted to DataType through its string form. Only SiteInOutData starts
        /// an import, and any other value returns without doing anything or reporting it.
        /// </summary>
        public void ImportFormattedData(string filePath, int dataType, int dataGranularity){
            Enum.TryParse(dataType.ToString(), out DataType @dataTypeOp);
            switch(@dataTypeOp){
                case DataType.SiteInOutData:
                    ImportSiteInOutData(filePath, dataGranularity);
                    break;
            }
        }

        private void ImportSiteInOutData(string filePath, int dataGranularity){
            try{
                List<FensaTix.DomainObject.ViewModel.SiteInOutDataKafkaPayload> siteInOutDataList = new List<FensaTix.DomainObject.ViewModel.SiteInOutDataKafkaPayload>();

                // Skip(1) drops the header line. Each remaining line becomes one payload through
                // FromCsv. A file with only a header yields an empty list, which is still sent.
                siteInOutDataList = File
                    .ReadAllLines(filePath)
                    .Skip(1)
                    .Select(v => FensaTix.DomainObject.ViewModel.SiteInOutDataKafkaPayload.FromCsv(v))
                    .ToList();

                // All rows go out in a single request that carries the one granularity. That
                // request is wrapped in a one-item list for the bulk call.
                FensaTix.DomainObject.ViewModel.ImportSiteInOutDataRequest importSiteInOutDataRequest = new FensaTix.DomainObject.ViewModel.ImportSiteInOutDataRequest()
                {
                    Granularity = dataGranularity,
                    Data = siteInOutDataList
                };
                
                var importSiteInOutDataRequestList = new List<FensaTix.DomainObject.ViewModel.ImportSiteInOutDataRequest>();
                importSiteInOutDataRequestList.Add(importSiteInOutDataRequest);
                SiteService.BulkImportInOutData(importSiteInOutDataRequestList);
            }
            catch (Exception){
                // The bare throw rethrows the same exception with its stack intact. Errors
                // therefore reach the caller of ImportFormattedData.
                throw;

            }
        }

        public ResponseVM ImportAreaStaffHours(List<AreaStaffHours> AreaStaffHourList, 
        string ATokenString)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                var apiResponse = FfareaService.ImportAreaStaffHours(AreaStaffHourList, ATokenString);
                // Success means a status of exactly 200. Data and Message are copied whatever the
                // status is.
                response.IsSuccessful = (apiResponse.Status == 200);
                response.Data = apiResponse.Data;
                response.Message = apiResponse.Message;
            }
            catch (Exception)
            {
                // When an exception occurs, only the flag is set, so the caller gets no message
                // explaining the failure.
                response.IsSuccessful = false;
            }
            return response;

        }

    }
}
