/*
 * Copies call-detail records from the CDR database into the internal dashboard as FreePbxs rows,
 * each enriched with a call direction and a destination device name. MigrateFreePbx reads CDRs
 * either incrementally or in full, depending on whether the dashboard already holds records. It
 * loads every FreePBX device once as a lookup table, maps each CDR, and saves the batch in one
 * AddRange call. Three query services, each wrapping its own injected context, take part in this
 * flow.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using System.Linq;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.CDRdb;
using DataManagerAPI.Databases.FreePBX;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using DataManagerAPI.Databases.InternalDashboard;
using System.Text.RegularExpressions;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class InternalDashboardMigrationController : ControllerBase
    {
        private readonly CDRdbQueryDataService cDRdbQueryDataService;
        private readonly FreePBXQueryDataService freePBXQueryDataService;
        private readonly InternalDashboardQueryDataService internalDashboardQueryDataService;

        public InternalDashboardMigrationController(Databases.CDRdb.asteriskcdrdbContext asteriskcdrdbContext,
           Databases.FreePBX.asteriskContext asteriskContext, InternalDashboardContext internalDashboardContext,
            IMapper _mapper)
        {
            this.cDRdbQueryDataService = new CDRdbQueryDataService(asteriskcdrdbContext);
            this.freePBXQueryDataService = new FreePBXQueryDataService(asteriskContext);
            this.internalDashboardQueryDataService = new InternalDashboardQueryDataService(internalDashboardContext, _mapper);
        }

        [HttpGet]
        [AllowAnonymous]
        public JsonResult MigrateFreePbx()
        {
            //Cdrs
            List<Cdr> TmpCdrList = new List<Cdr>();

            //List of Create
            List<FreePbxs> listofcreate = new List<FreePbxs>();

            // A non-empty result switches to incremental mode; only whether existing entries exist
            // matters here, not their values.
            List<string> DbfreePbxList = internalDashboardQueryDataService.GetExistingCdrData();

            if (!DbfreePbxList.IsNullOrEmpty())
            {
                var existingDate = internalDashboardQueryDataService.GetExistingDate();
                // The comparison is strictly later than the stored date, so records whose CallDate
                // equals it are not copied again.
                TmpCdrList = cDRdbQueryDataService.GetWhereCDRData(w => w.CallDate > existingDate).ToList();
            }
            else
            {
                TmpCdrList = cDRdbQueryDataService.GetAllCDRData().ToList();
            }

            // All devices are loaded once (w => true) so the per-CDR device lookup below runs in
            // memory.
            var TmpDeviceList = freePBXQueryDataService.GetDeviceName(w => true);

            #region CDR
            TmpCdrList.ForEach(x =>
            {
                //CallID is where we can determined CallType IN or OUT
                //DestinationChannel will determined DestinationName

                FreePbxs freePbx = new FreePbxs();
                freePbx.Sources = x.Src;
                freePbx.CallId = x.Clid;
                freePbx.Destination = x.Dst;
                freePbx.DestinationChannel = x.Dstchannel;
                freePbx.LastApp = x.Lastapp;
                freePbx.Disposition = x.Disposition;
                freePbx.Duration = x.Duration;
                freePbx.CallerName = x.Cnam;
                freePbx.CallerNum = x.Cnum;
                freePbx.UniqueId = x.Uniqueid;
                freePbx.CallDate = x.CallDate;

                // Finds the text between the first pair of double quotes in the caller ID.
                // "\"Reception\" <101>" yields Reception and marks the call IN, while no quotes,
                // or an empty pair "" with nothing inside, yields an empty match and marks it OUT.
                String pattern = @"(?<="")(.*?)(?="")";
                Regex checkAField = new Regex(pattern);
                String temp = checkAField.Match(freePbx.CallId).ToString();
                if (temp == "")
                    freePbx.CallType = "OUT";
                else
                    freePbx.CallType = "IN";

                // When the channel is empty, DestinationName is not assigned at all.
                if (freePbx.DestinationChannel.IsNotNullOrEmpty())
                {
                    // Takes the text between the first '/' and the next '-', so SIP/101-0000002a
                    // gives 101, which is matched against device Id; an ID with no device gives an
                    // empty DestinationName.
                    String pattern2 = @"(?<=\/)(.*?)(?=\-)";
                    Regex checkTempDestinationChannel = new Regex(pattern2);
                    String tempDestinationChannel = checkTempDestinationChannel.Match(freePbx.DestinationChannel).ToString();
                    Devices tempDevice = new Devices();
                    tempDevice = TmpDeviceList.Find(w => w.Id == tempDestinationChannel);
                    freePbx.DestinationName = tempDevice != null ? tempDevice.Description : "";
                }

                listofcreate.Add(freePbx);
            });

            #endregion

            // Only the save is inside the try; exceptions from the reads and mapping above escape
            // the action instead of becoming a failure response.
            try
            {
                // An empty batch skips the save but still returns success.
                if (listofcreate.Count() > 0)
                {
                    internalDashboardQueryDataService.AggregationFreePbxAddRange(listofcreate);
                }
            }
            catch (Exception ex)
            {
                return ResponseVM.CreateFail(ex.Message).ToJsonResult();
            }

            return ResponseVM.CreateSuccess("").ToJsonResult();
        }

    }


}
