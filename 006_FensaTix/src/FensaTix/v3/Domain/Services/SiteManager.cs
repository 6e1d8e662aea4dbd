/*
 * Writes settings of a site of this server onto its AllServerBranches row and replaces the site's
 * site-level opening hours. Each setter first finds the row through GetBranch, which matches the
 * current server's GUID and the site id and throws when there is none, so nothing is written for
 * an unknown site. Site objects for reading are built by GetSite, either for a given server GUID
 * or for the current one.
 */
using System;
using HelperUtility = DataManagerAPI.Helpers.Utility;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.v3.Domain.Objects;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The settings of this server's sites; a site of any server is read through Site.
    /// </summary>
    public class SiteManager
    {
        private readonly AllServerBranchesRepository _allServerBranchesRepository = new AllServerBranchesRepository();
        private readonly FfbranchOperatingHoursRepository _operatingHoursRepository = new FfbranchOperatingHoursRepository();

        public void SetWifiDwellTime(long siteId, WifiDwellTimeVM wifiDwellTimeVM)
        {
            AllServerBranches branch = GetBranch(siteId);
            branch.MinDwellThreshold = wifiDwellTimeVM.MinDwellThreshold;
            branch.MaxDwellThreshold = wifiDwellTimeVM.MaxDwellThreshold;
            _allServerBranchesRepository.Update(branch);
        }

        public void SetGeoCoordinate(long siteId, GeoCoordinateVM geoCoordinateVM)
        {
            AllServerBranches branch = GetBranch(siteId);
            branch.Latitude = geoCoordinateVM.Latitude;
            branch.Longitude = geoCoordinateVM.Longitude;
            _allServerBranchesRepository.Update(branch);
        }

        /// <summary>
        /// Replaces the site's opening hours by the days given.
        /// </summary>
        public void SetOperatingHours(long siteId, List<OperatingHour> operatingHours)
        {
            // Called only for its check: it throws before the old hours are deleted when the site
            // is not one of this server's.
            GetBranch(siteId);
            // Only rows with AreaId 0 are removed, so hours stored for an area of the site stay;
            // an empty list leaves the site with no site-level hours.
            _operatingHoursRepository.DeleteRange(_operatingHoursRepository.GetWhere(w => w.BranchId == siteId && w.AreaId == 0));
            _operatingHoursRepository.CreateRange(operatingHours.Select(s => new FfbranchOperatingHours
            {
                BranchId = siteId,
                Day = s.Day,
                StartTime = s.StartTime,
                EndTime = s.EndTime,
                IsDayOff = s.IsDayOff
            }));
        }

        public Site GetSite(string serverGuid, long siteId)
        {
            return new Site(serverGuid, siteId);
        }

        public Site GetSite(long siteId)
        {
            return new Site(HelperUtility.GetServerGuid(), siteId);
        }

        private AllServerBranches GetBranch(long siteId)
        {
            string serverGuid = HelperUtility.GetServerGuid();
            return _allServerBranchesRepository.GetOne(w => w.ServerGuid == serverGuid && w.BranchId == siteId)
                ?? throw new Exception("Site not found");
        }
    }
}
