/*
 * Finds devices reporting health checks from this server for a company's live branches, or for
 * every live branch when the company id is zero. It keeps those configured for site-entrance
 * usage, drops any already linked to a site-entrance area, and asks the site service to add each
 * remaining one to its branch's site entrance area. Each query narrows the serials used by the
 * next. A failure for one device is logged and the loop continues.
 */
using DataManagerAPI.Controllers;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Models;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using DomainObject;
using FensaTix.TORTELIOEnum;
using FensaTix.Service;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodaTime;
using QRCoder;
using RestSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        public void AllocateDeviceToSiteEntrance(long companyId)
        {
            List<long> branchIds;

            // Zero means all companies, and the resulting branch list bounds both the health-check
            // and linkage queries.
            if (companyId == 0)
            {
                branchIds = queryDataService
                    .GetFfbranchesWhere(w => w.IsDeleted == false)
                    .Select(s => s.Id).ToList();
            }
            else
            {
                branchIds = queryDataService
                    .GetFfbranchesWhere(w => (w.IsDeleted == false && w.CompanyId == companyId))
                    .Select(s => s.Id).ToList();
            }

            // Health checks and usage configurations are matched only against rows tagged with
            // this server's GUID.
            var serverGUID = Utility.GetServerGuid();

            // The company and branch codes are trimmed and upper-cased before being compared with
            // the excluded code.
            var healthCheckData = queryDataService
                .GetCounterHealthChecksWhere(w =>
                            w.CompanySerial != null && "".Equals(w.CompanySerial.Trim()) == false &&
                            w.Serial != null && w.BranchId != 0
                            && "RMA1234".Equals(w.CompanyCode.Trim().ToUpper()) == false
                            && "RMA1234".Equals(w.BranchCode.Trim().ToUpper()) == false
                            && branchIds.Contains(w.BranchId)
                            && serverGUID.Equals(w.ServerGuid));

            var serials = healthCheckData.Select(s => s.Serial).ToList();

            // Only non-deleted site-entrance configurations for serials already found are fetched.
            var siteEntranceSerials = queryDataService
                .GetCounterUsageConfigurationsWhere(w => w.IsDeleted == false && w.UsageType == (int)EUsageType.SiteEntrance 
                    && serverGUID.Equals(w.ServerGuid) && serials.Contains(w.CounterSerial))
                .Select(s => s.CounterSerial).ToList();

            healthCheckData = healthCheckData.Where(w => siteEntranceSerials.Contains(w.Serial)).ToList();
            // At this point, the serials in healthCheckData are configured for Site Entrance usage.

            var allocatedSerials = queryDataService
                .GetAreaCameraLinkageViewWhere(w => w.AreaType == (int)AreaType.SiteEntrance && w.CameraSerial != null 
                    && branchIds.Contains(w.BranchId))
                .Select(s => s.CameraSerial).ToList();

            // The linkage camera serial is compared with the health-check serial, so a device
            // linked in any selected branch is skipped.
            healthCheckData = healthCheckData.Where(w => !allocatedSerials.Contains(w.Serial)).ToList();
            // At this point, the serials in healthCheckData are not yet linked to any Site Entrance area.

            foreach (var item in healthCheckData)
            {
                try
                {
                    // The site service receives the device's company serial, not the health-check
                    // serial used for filtering.
                    SiteService.AddDeviceToSiteEntranceArea(item.BranchId, item.CompanySerial);
                }
                catch (Exception ex)
                {
                    // The log file name carries the UTC day, so one day's errors share a file.
                    Utility.WriteLogs("\nBranchId: " + item.BranchId + ", CompanySerial: " + item.CompanySerial + "\nError: " + ex.ToString(), "ErrorLogs\\", "AllocateDeviceToSiteEntrance-Exception-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log", true);
                }
            }
        }
    }
}
