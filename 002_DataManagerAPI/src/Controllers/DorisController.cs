/*
 * Serves an HTML page and two POST actions under the doris/ route. CreateExternalTableQuery takes
 * three-part table names, asks PrestoHelper for each source CREATE TABLE text, rewrites it into an
 * ODBC external-table statement and collects the results in one list. InsertDataIntoDoris passes
 * the raw body to a DorisManager built with the controller. Both POST actions are marked
 * AllowAnonymous, so the header check inside each action is what gates them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DataManagerAPI.Helper;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using FensaTix.Utility.ViewModel;
using FensaTix.v3.Domain.Services;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("doris/[action]")]
    public class DorisController : ControllerBase
    {
        private readonly DorisManager _dorisManager;

        public DorisController()
        {
            _dorisManager = new DorisManager();
        }
        [AllowAnonymous]
        [HttpGet]
        [ActionName("Index")]
        public ContentResult Index()
        {
            // The relative path is resolved against the process working directory, and the file is
            // read on every request. There is no catch here, so a missing file throws out of the
            // action.
            string path = @"./Views/AutoGenerateExternalTableScript.html";
            string html = System.IO.File.ReadAllText(path);
            return Content(html, "text/html", Encoding.UTF8);
        }

        [AllowAnonymous]
        [HttpPost]
        public ApiResponse CreateExternalTableQuery([FromBody] JToken requestBody)
        {
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                string aT = (string)this.Request.Headers["AccessToken"];
                string aTT = (string)this.Request.Headers["AToken"];

                // Both headers go into the decryption, with an empty third argument. Only a null
                // result counts as unauthorized, and the action still returns normally with Status
                // 401.
                AccessToken accesstoken = Utility.DecryptHexAccessToken(aT, aTT, "");

                if (accesstoken == null)
                {
                    apiResponse.Status = 401;
                    apiResponse.Error = "Unauthorized.";
                    apiResponse.Message = "Invalid Access Token.";
                }
                else if (requestBody["query"].IsNullOrEmpty())
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = "BadRequest.";
                    apiResponse.Message = "Invalid Body.";
                }
                else
                {
                    JToken tableArray = requestBody["query"];
                    List<PrestoTable> prestoTableList = new List<PrestoTable>();

                    for (int i = 0; i < tableArray.Count(); i++)
                    {
                        // Example: "Odoo.Public.Sale_Order" gives catalog "odoo" and table
                        // "sale_order". The odoo branch then sets database to "MetaERPnew" and the
                        // prefix to "odoo_", so the external name is "odoo_sale_order".
                        string[] databaseTable = tableArray[i].ToString().ToLower().Split(".");
                        var catalog = databaseTable[0].ToLower();
                        var database = catalog;
                        // The middle segment is not kept. An entry with fewer than three
                        // dot-separated parts throws here and ends in the 502 branch.
                        var table = databaseTable[2].ToLower();
                        var externalTable = "";

                        // Picks the prefix for the external table name. For the odoo and
                        // magicmirrorv2 groups it also sets the ODBC database; otherwise database
                        // stays equal to the catalog.
                        if (catalog == "retailcamcontrolpanel")
                        {
                            externalTable = "rccp_";
                        }
                        else if (catalog == "centralservercontrol")
                        {
                            externalTable = "csc_";
                        }
                        else if (catalog == "odoo" || catalog == "officeodoo")
                        {
                            database = "MetaERPnew";
                            externalTable = catalog + "_";
                        }
                        else if (catalog == "magicmirrorv2")
                        {
                            database = "MagicMirrorControlPanelv2";
                            externalTable = catalog + "_";
                        }
                        else
                        {
                            externalTable = catalog + "_";
                        }

                        // Wraps each part in double quotes and doubles any embedded quote, so
                        // a.b.c becomes "a"."b"."c".
                        string quotedTableName = string.Join(".", databaseTable.Select(part => "\"" + part.Replace("\"", "\"\"") + "\""));

                        MethodResponse ShowCreateTableResponse = new MethodResponse();
                        ShowCreateTableResponse = PrestoHelper.QueryPrestoDB("show create table " + quotedTableName, true, false);

                        // Success also needs a non-empty Message, because that Message is parsed
                        // as JSON and its data array holds one row per statement.
                        if (ShowCreateTableResponse.IsSuccessful && !string.IsNullOrEmpty(ShowCreateTableResponse.Message))
                        {
                            JToken createStatement = JsonConvert.DeserializeObject<JToken>(ShowCreateTableResponse.Message)["data"];

                            for (int j = 0; j < createStatement.Count(); j++)
                            {
                                string createTable = createStatement[j]["Create Table"].IsNullOrEmpty() ? "" : createStatement[j]["Create Table"].Type == JTokenType.Null ? "" :
                                createStatement[j]["Create Table"].ToString();

                                // Quotes become backticks before the lowercased input name is
                                // swapped for prefix plus table. The type swaps below each need a
                                // leading space, so they only hit tokens that follow a space.
                                createTable = createTable.Replace("CREATE TABLE", "CREATE EXTERNAL TABLE IF NOT EXISTS").Replace("\"", "`").Replace(tableArray[i].ToString().ToLower(), externalTable + table);
                                createTable = createTable.Replace(" boolean", " tinyint");
                                createTable = createTable.Replace(" timestamp", " datetime");
                                createTable = createTable.Replace(" varbinary", " text");
                                createTable = createTable + Environment.NewLine + "engine=odbc" + Environment.NewLine + "PROPERTIES (" + Environment.NewLine + "    \"odbc_catalog_resource\" = \"" + catalog + "\"," + Environment.NewLine + "    \"database\" = \"" + database + "\"," + Environment.NewLine + "    \"table\" = \"" + table + "\"" + Environment.NewLine + ");" + Environment.NewLine;
                                prestoTableList.Add(new PrestoTable { Content = createTable });
                                // Status and Data are set again for every row. Data refers to the
                                // same list, which grows across all requested tables.
                                apiResponse.Status = 200;
                                apiResponse.Message = "OK";
                                apiResponse.Data = prestoTableList;
                            }
                        }
                        else
                        {
                            // The first table whose lookup fails returns at once with 422,
                            // dropping the statements already collected.
                            apiResponse.Status = 422;
                            apiResponse.Message = ShowCreateTableResponse.ErrorMessage;
                            apiResponse.Data = ShowCreateTableResponse.Error;
                            return apiResponse;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                apiResponse.Status = 502;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }
            return apiResponse;
        }

        [AllowAnonymous]
        [HttpPost]
        public IActionResult InsertDataIntoDoris([FromBody] object requestBody)
        {
            try
            {
                string aT = (string)this.Request.Headers["AccessToken"];
                string aTT = (string)this.Request.Headers["AToken"];

                AccessToken accesstoken = Utility.DecryptHexAccessToken(aT, aTT, "");

                if (accesstoken == null)
                {
                    return Unauthorized("Invalid Access Token.");
                }

                // The body is passed on unparsed. Any exception from the manager returns 400 with
                // only the exception message.
                _dorisManager.InsertDataIntoDoris(requestBody);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
