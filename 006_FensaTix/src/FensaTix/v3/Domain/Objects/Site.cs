/*
 * Loads a site from the cross-server branch list and offers two reads keyed by its branch id: its
 * opening hours and its upcoming queue predictions. The constructor does the database lookup and
 * copies the row's fields into the properties, throwing when no row matches the server and branch
 * id pair. Both reads filter on Id only, not ServerGuid, and each opens its own repository or
 * context per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A site (branch) of a server, as the branch list of every server shows it.
    /// </summary>
    public class Site
    {
        public string ServerGuid { get; set; }
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Timezone { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int MinDwellThreshold { get; set; }
        public int MaxDwellThreshold { get; set; }

        public Site(string serverGuid, long siteId)
        {
            // Both the server GUID and the branch id must match; GetOne yields null when there is
            // no such row, which leads to the exception below.
            AllServerBranches branch = new AllServerBranchesRepository().GetOne(w => w.ServerGuid == serverGuid && w.BranchId == siteId);
            if (branch == null) { throw new Exception("Site not found"); }
            ServerGuid = branch.ServerGuid;
            Id = branch.BranchId;
            CompanyId = branch.CompanyId;
            Code = branch.BranchCode;
            Name = branch.BranchName;
            Timezone = branch.Timezone;
            Latitude = branch.Latitude;
            Longitude = branch.Longitude;
            MinDwellThreshold = branch.MinDwellThreshold;
            MaxDwellThreshold = branch.MaxDwellThreshold;
        }

        /// <summary>
        /// The site's settings: its opening hours, one a day.
        /// </summary>
        public SiteSetting GetSetting()
        {
            // Only rows with AreaId 0 are taken. They are ordered by Day so that the list reads in
            // day order, one entry per stored row.
            return new SiteSetting
            {
                OperatingHour = new FfbranchOperatingHoursRepository().GetWhere(w => w.BranchId == Id && w.AreaId == 0)
                    .OrderBy(o => o.Day)
                    .Select(s => new OperatingHour { Day = s.Day, StartTime = s.StartTime, EndTime = s.EndTime, IsDayOff = s.IsDayOff })
                    .ToList()
            };
        }

        /// <summary>
        /// The checkout (queue) predictions of the site from today (UTC) on, earliest first.
        /// </summary>
        public List<QueuePredictions> GetSiteCheckoutPrediction()
        {
            // Today starts at midnight UTC, so predictions from earlier today are still included
            // and those of past days are not. The cut-off does not use the site's Timezone.
            DateTime today = DateTime.UtcNow.Date;
            // ToList runs the query before the context is disposed at the end of the method.
            using var db = new RetailCamControlPanelContext();
            return db.QueuePredictions.Where(w => w.BranchId == Id && w.PredictionDateTime >= today)
                .OrderBy(o => o.PredictionDateTime).ToList();
        }
    }

    /// <summary>
    /// Holds the operating hours list that GetSetting fills.
    /// </summary>
    public class SiteSetting
    {
        public List<OperatingHour> OperatingHour { get; set; }
    }
}
