/*
 * Anonymous endpoints under api/v2/MongoDB/{action}. Create serialises the posted JSON and hands
 * it with a table name to MongoDBService.CreateData. GetMongoDataForSEO returns the service's
 * list. Each controller instance builds its own MongoDBService in the constructor rather than
 * receiving one by injection.
 */
using DataManagerAPI.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.Service;
using System;
using System.Threading.Tasks;
using FensaTix.Utility.ViewModel;
using System.Collections.Generic;
using FensaTix.Database;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;
using ResponseVM = DataManagerAPI.ViewModels.ResponseVM;

namespace DataManagerAPI.Controllers.v2
{
    [Route("api/v2/MongoDB/[action]")]
    [ApiController]
    public class MongoDBController : ControllerBase
    {
        private readonly MongoDBService mongoDBService;


        public MongoDBController()
        {
            this.mongoDBService = new MongoDBService();
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("Create")]
        public ApiResponse CreateData(string table_name, [FromBody] object bodyJson)
        {
            ApiResponse resp = new ApiResponse();
            String bodyJsonStr = bodyJson.Serialize();
            try
            {
                ResponseVM result = new ResponseVM();
                Task<bool> sendData = mongoDBService.CreateData(table_name, bodyJson.Serialize());
                // Blocks the request thread until the async insert finishes.
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException, so the catch below sees its real message.
                result.IsSuccessful = sendData.GetAwaiter().GetResult();
                if (!result.IsSuccessful)
                {
                    // Failures are reported only inside the ApiResponse body. The returned object
                    // still goes out with HTTP 200.
                    resp.Status = StatusCodes.Status500InternalServerError;
                    resp.Error = "Data was not stored.";
                }

            }
            catch (Exception e)
            {
                resp.Status = StatusCodes.Status500InternalServerError;
                resp.Error = e.Message;
            }

            return resp;
        }

        [AllowAnonymous]
        [HttpGet]
        [ActionName("GetMongoDataForSEO")]
        public List<DataForSEOModel> GetMongoDataForSEO()
        {
            ApiResponse resp = new ApiResponse();
            try
            {
                ResponseVM result = new ResponseVM();
                List<DataForSEOModel> getMongoDBData = mongoDBService.GetMongoDataForSEO();
                result.IsSuccessful = true;
                // On success the raw list is returned; the ApiResponse and ResponseVM built here
                // are not sent.
                return getMongoDBData;
            }
            catch (Exception e)
            {
                resp.Status = StatusCodes.Status500InternalServerError;
                resp.Error = e.Message;
                // On failure the caller receives an empty list, which looks the same as "no data";
                // the error message goes nowhere.
                return new List<DataForSEOModel>();
            }

        }
    }
}
