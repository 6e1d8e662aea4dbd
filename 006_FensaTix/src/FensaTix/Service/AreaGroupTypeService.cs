using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using VelbeMex.ViewModel;

namespace FensaTix.Service
{
    /// <summary>
    /// Area group type checks asked of this server before a group type is deleted.
    /// </summary>
    public class AreaGroupTypeService
    {
        public AreaGroupTypeService()
        {
        }

        /// <summary>
        /// Confirms whether the area group type may be deleted: 404 when no such type stands, 409 with the areas
        /// (not deleted) still of that type, else 200.
        /// </summary>
        public ApiResponse DeleteAreaGroupTypeConfirmation(Guid areaGroupTypeId)
        {
            ApiResponse response = new ApiResponse();
            using var db = new RetailCamControlPanelContext();
            if (!db.AreaGroupTypes.Any(a => a.Id == areaGroupTypeId))
            {
                response.Status = 404;
                response.Message = "Area group type not found";
                return response;
            }
            var areas = db.Ffareas.Where(w => w.AreaGroupTypeId == areaGroupTypeId && !w.IsDeleted)
                .Select(s => new { s.Id, s.Name }).ToList();
            if (areas.Count > 0)
            {
                response.Status = 409;
                response.Message = "Area group type is still in use";
                response.Data = areas;
                return response;
            }
            response.Message = "Area group type can be deleted";
            return response;
        }
    }
}
