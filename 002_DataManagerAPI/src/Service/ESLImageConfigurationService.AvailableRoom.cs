/*
 * Builds a room-availability snapshot of branches, areas, locations and upcoming bookings for the
 * caller in the access token. Callers whose role is not "superadmin" see only undeleted branches
 * of their company that the token can access, plus the areas, bookings and space configurations of
 * those branches; superadmin loads everything undeleted. Areas are kept only when a space
 * configuration flags them for the workspace automation app, and branches and locations are then
 * trimmed to those these areas reference. Bookings from today onward are grouped per area as start
 * and end times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Services;
using Microsoft.AspNetCore.Http;
using System.Data;

namespace DataManagerAPI.Service
{
    public partial class ESLImageConfigurationService : IESLImageConfigurationService
    {
        public AvailableRoom GetRoom(AccessToken DecryptedAccessToken)
        {
            AvailableRoom AvailableRoom = new AvailableRoom();
            try
            {
                List<BookingSchedules> Bookings = new List<BookingSchedules>();
                List<Ffbranches> Ffbranches = new List<Ffbranches>();
                List<Ffareas> AvailableFfareas = new List<Ffareas>();
                List<Locations> Locations = new List<Locations>();
                List<AreaSpaceConfigurations> Areaspaceconfigurations = new List<AreaSpaceConfigurations>();
                if (DecryptedAccessToken.Role != "superadmin")
                {
                    // Branches must match the company, be in the token's accessible branch ids and
                    // not be deleted.
                    Ffbranches = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id) && w.IsDeleted == false).ToList();
                    Locations = locationsService.GetLocations(w => w.CompanyId == DecryptedAccessToken.CompanyID && w.IsDeleted == false).ToList();
                    List<long> accessibleBranchId = Ffbranches.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && !w.IsDeleted).Select(s => s.Id).ToList();
                    // Area scope follows the branch scope: only undeleted areas of the branches
                    // loaded above.
                    AvailableFfareas = _retailCamControlPanelContext.Ffareas.Where(s => accessibleBranchId.Contains(s.BranchId) && s.IsDeleted == false).ToList();
                    List<long> accessibleAreaId = AvailableFfareas.Select(s => s.Id).ToList();
                    // Bookings and space configurations are scoped by area id, so the order
                    // branches, then areas, then these lists matters.
                    Bookings = bookingSchedulesService.GetBookingSchedules(s => accessibleAreaId.Contains(s.AreaId)).ToList();
                    Areaspaceconfigurations = _retailCamControlPanelContext.AreaSpaceConfigurations.Where(w => accessibleAreaId.Contains(w.AreaId)).ToList();
                }
                else
                {
                    Ffbranches = _retailCamControlPanelContext.Ffbranches.Where(w => w.IsDeleted == false).ToList();
                    Locations = locationsService.GetLocations(s => s.IsDeleted == false).ToList();
                    AvailableFfareas = _retailCamControlPanelContext.Ffareas.Where(s => s.IsDeleted == false).ToList();
                    // In this branch bookings and space configurations have no deleted filter.
                    Bookings = bookingSchedulesService.GetAllBookingSchedules().ToList();
                    Areaspaceconfigurations = _retailCamControlPanelContext.AreaSpaceConfigurations.ToList();
                }
                // The Join is an inner join, so an area with several space configurations appears
                // once per configuration. GroupJoin with SelectMany and DefaultIfEmpty is a left
                // join to location links: an area with no link gets LocationId 0, and one with two
                // links appears twice.
                var Area = AvailableFfareas.
                    Join(Areaspaceconfigurations, a => a.Id, arsc => arsc.AreaId, (a, arsc) => new { a, arsc }).GroupJoin(

    (locationAreaLinkService.GetAllLocationAreaLinks()), a => a.a.Id, b => b.AreaId, (a, @group1) => new { a, group1 }).SelectMany(a => a.group1.DefaultIfEmpty(), (a, g) => new { a, g }).Where(a => a.a.a.arsc.IncludeInWorkspaceAutomationApp == true).Select(a => new AllAreaDataReturn
                    {
                        Id = a.a.a.a.Id,
                        Name = a.a.a.a.Name,
                        BranchId = a.a.a.a.BranchId,
                        LocationId = !VariableExtension.IsNullOrEmpty(a.g) ? a.g.LocationId : 0,
                    }).ToList();
                // These id lists can hold duplicates; they are only used with Contains.
                var filterBranches = Area.Select(s => s.BranchId).ToList();

                var filterLocation = Area.Select(s => s.LocationId).ToList();

                var Locationsdata = Locations.Where(s => filterLocation.Contains(s.Id)).Select(s => new DataReturn() { Id = s.Id, Name = s.Name }).ToList();

                // Branches without any qualifying area are dropped from the result.
                var Ffbranch = (Ffbranches.Where(s => filterBranches.Contains(s.Id)).Select(s => new DataReturn()
                {
                    Id = s.Id,
                    Name = s.BranchName
                })).ToList();
                AvailableRoom.AllBranches = Ffbranch;
                AvailableRoom.Allffarea = Area;
                AvailableRoom.Location = Locationsdata;
                // BookedRoom is only set when some booking was loaded.
                if (Bookings.Count() > 0)
                {
                    // Today is midnight, so a 09:00 booking still counts when called at 15:00.
                    var date = DateTime.Today;
                    // Ordering before grouping keeps each area's times in start order. EndTime
                    // adds the duration in minutes: 10:00 plus 90 gives 11:30. Each area's name is
                    // looked up per group, and area id 0 gets an empty name.
                    AvailableRoom.BookedRoom = Bookings.Where(p => p.BookingStartDateTime >= date).OrderBy(o => o.BookingStartDateTime).GroupBy(s => s.AreaId, s => new CustomDateTime
                    {
                        StartTime = s.BookingStartDateTime,
                        EndTime = s.BookingStartDateTime.AddMinutes(s.BookingDuration)
                    }, (key, g) => new AreaDataReturn
                    {
                        Id = key,
                        Name = key != 0 ? ffareasService.GetFfareasById(key).Name : "",
                        BookedDateTime = g.ToList()
                    }).ToList();
                }
            }
            catch (Exception ex)
            {

            }
            // Properties set before any exception stay set in the returned object.
            return AvailableRoom;
        }
    }
}
