/*
 * Exposes GET actions that hand bulk device creation, bulk import of minimal data and bulk
 * deletion of relations to a service built on the injected database context. A test action also
 * builds ROI info from every Roiview row. Each action starts from a failure response and replaces
 * it with the service result. On an exception it keeps IsSuccessful false and stores the exception
 * converted to a string.
 */
using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    [AllowAnonymous]
    public class TBController : ControllerBase
    {

        #region Variable
        private readonly RetailCamControlPanelContext _retailCamControlPanelContext;
        private readonly TBService tBService;
        #endregion
        #region Controller

        public TBController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this._retailCamControlPanelContext = retailCamControlPanelContext;
            // The service receives the same context the controller holds, so the test action's
            // query and the service calls share one context.
            this.tBService = new TBService(retailCamControlPanelContext);
        }
        #endregion
        [HttpGet]
        public ResponseVM CreateDevice()
        {
            var response = new ResponseVM();
            // Set before the call so that a thrown exception returns IsSuccessful false with only
            // ErrorMessage filled in.
            response.IsSuccessful = false;
            try
            {
                response = this.tBService.BukImportCreateDevice();
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return response;
        }

        [HttpGet]
        public ResponseVM BulkImportMinimumDataToTB(long companyId = 0)
        {
            var response = new ResponseVM();
            response.IsSuccessful = false;
            try
            {
                response = this.tBService.BulkImportMinimumDataToTB(companyId);
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return response;
        }

        [HttpGet]
        public ResponseVM BulkDeleteTBRelations(int granularity, long companyId=0)
        {
            var response = new ResponseVM();
            response.IsSuccessful = false;
            try
            {
                // The service takes companyId first and granularity second, the reverse of this
                // action's parameter order.
                response = this.tBService.BulkDeleteTBRelations(companyId, granularity);
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return response;
        }

        [HttpGet]
        public ResponseVM test()
        {
            var response = new ResponseVM();
            response.IsSuccessful = false;
            try
            {
                // Loads the whole Roiview set into memory, then passes it with two fixed numbers
                // to ConstructROIInfo.
                var rois = _retailCamControlPanelContext.Roiview.ToList();
                response.Data = this.tBService.ConstructROIInfo(rois, 472, 28657);
                response.IsSuccessful = true;
                // The same data is also serialized into Message, so it appears twice in the
                // response.
                response.Message = Utility.ConvertModelToString(response.Data, false);
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return response;
        }
    }
}
