using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using VelbeMex.ViewModel;

namespace FensaTix.Service
{
    /// <summary>
    /// Area checks asked of this server before an area is deleted.
    /// </summary>
    public class FfareaService
    {
        public FfareaService()
        {
        }

        /// <summary>
        /// Confirms whether the area (of the given type) may be deleted: 404 when no such area stands, 409 with the
        /// linked devices, parent groups and child areas when anything still hangs on it, else 200.
        /// </summary>
        public ApiResponse DeleteAreaConfirmation(long areaId, int areaType)
        {
            ApiResponse response = new ApiResponse();
            using var db = new RetailCamControlPanelContext();
            Ffareas area = db.Ffareas.FirstOrDefault(f => f.Id == areaId && f.AreaType == areaType && !f.IsDeleted);
            if (area == null)
            {
                response.Status = 404;
                response.Message = "Area not found";
                return response;
            }
            var devices = db.AreaCameraLinks.Where(w => w.AreaId == areaId).Select(s => s.CameraId).ToList();
            var parentAreas = db.AreaGroupingConfigurations.Where(w => w.ChildAreaId == areaId).Select(s => s.ParentAreaId).ToList();
            var childAreas = db.AreaGroupingConfigurations.Where(w => w.ParentAreaId == areaId).Select(s => s.ChildAreaId).ToList();
            if (devices.Count > 0 || parentAreas.Count > 0 || childAreas.Count > 0)
            {
                response.Status = 409;
                response.Message = "Area is still in use";
                response.Data = new { area.Id, area.Name, Devices = devices, ParentAreas = parentAreas, ChildAreas = childAreas };
                return response;
            }
            response.Message = "Area can be deleted";
            response.Data = new { area.Id, area.Name };
            return response;
        }

        /// <summary>
        /// Stores the staff hours of each area and day (a day already held is replaced): 404 with the unknown area
        /// ids, storing nothing, when an area does not stand; else 200 with the number of rows stored.
        /// </summary>
        public ApiResponse ImportAreaStaffHours(List<AreaStaffHours> areaStaffHourList, string aTokenString)
        {
            ApiResponse response = new ApiResponse();
            using var db = new RetailCamControlPanelContext();
            var areaIds = areaStaffHourList.Select(s => s.AreaId).Distinct().ToList();
            var knownAreaIds = db.Ffareas.Where(w => areaIds.Contains(w.Id) && !w.IsDeleted).Select(s => s.Id).ToList();
            var unknownAreaIds = areaIds.Except(knownAreaIds).ToList();
            if (unknownAreaIds.Count > 0)
            {
                response.Status = 404;
                response.Message = "Area not found";
                response.Data = unknownAreaIds;
                return response;
            }
            foreach (var item in areaStaffHourList)
            {
                var date = item.Date.Date;
                var row = db.AreaStaffHours.FirstOrDefault(f => f.AreaId == item.AreaId && f.Date == date);
                if (row == null)
                {
                    db.AreaStaffHours.Add(new AreaStaffHours { AreaId = item.AreaId, Date = date, StaffHours = item.StaffHours });
                }
                else
                {
                    row.StaffHours = item.StaffHours;
                }
            }
            db.SaveChanges();
            response.Message = "Staff hours imported";
            response.Data = areaStaffHourList.Count;
            return response;
        }
    }
}
