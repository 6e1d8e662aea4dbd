/*
 * Exposes object-storage actions over HTTP: upload one file from a multipart form, list buckets,
 * list files, and delete one or several files. Each action hands its work to the single
 * MinIOService built in the constructor. Every action has the same shape. It starts with a fresh
 * ResponseVM and replaces it with the service's result. On any exception it marks the response
 * unsuccessful and fills ErrorMessage with the exception details, so failures come back inside the
 * ResponseVM body rather than escaping the action.
 */
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class MinIOController : ControllerBase
    {
        /// <summary>
        /// Built directly in the constructor rather than injected, so each controller instance gets
        /// its own service.
        /// </summary>
        private readonly MinIOService minIOService;
        public MinIOController()
        {
            minIOService = new MinIOService();
        }
        /// <summary>
        /// Uploads only the first file of the multipart form, to BucketName under
        /// DestinationFileName; any further files are ignored. The whole file is buffered in memory
        /// before the service call, so memory use grows with the file size.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public async Task<ResponseVM> UploadFile(string BucketName, string DestinationFileName)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                // Reading Request.Form parses the request body as a form; a request that is not
                // form content throws here and ends in the catch.
                IFormFileCollection FilesToUpload = Request.Form.Files;
                if (FilesToUpload.Count > 0)
                {
                    IFormFile SourceFile = FilesToUpload[0];
                    using (var ms = new System.IO.MemoryStream())
                    {
                        // MemoryStream.ToArray copies the whole buffer whatever the stream
                        // position is, so no rewind is needed after CopyTo.
                        SourceFile.CopyTo(ms);
                        var SourceFileBytes = ms.ToArray();
                        // The service's ResponseVM replaces the default one whole.
                        response = await minIOService.UploadFile(SourceFileBytes, BucketName, DestinationFileName);
                    }
                }
                else
                {
                    // A form with no files is reported as a failure without calling the service.
                    response.IsSuccessful = false;
                    response.ErrorMessage = "No file in request";
                }
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }
        [HttpGet]
        [AllowAnonymous]
        public async Task<ResponseVM> ListBuckets()
        {
            ResponseVM response = new ResponseVM();
            try
            {
                response = await minIOService.ListBuckets();
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }
        /// <summary>
        /// FolderName is null and Recursive is true when the query string omits them; both go to
        /// the service unchanged.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public async Task<ResponseVM> ListFiles(string BucketName, string? FolderName = null, bool Recursive = true)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                response = await minIOService.ListFiles(BucketName, FolderName, Recursive);
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }
        /// <summary>
        /// DeleteFile and DeleteFiles take the same payload type; which service method runs is
        /// decided only by the action called.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public async Task<ResponseVM> DeleteFile(DeleteFilePayloadVM Payload)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                response = await minIOService.DeleteFile(Payload);
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }
        [HttpPost]
        [AllowAnonymous]
        public async Task<ResponseVM> DeleteFiles(DeleteFilePayloadVM Payload)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                response = await minIOService.DeleteFiles(Payload);
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }
    }
}
