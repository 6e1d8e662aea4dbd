using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// The public holidays of a year (the PublicHolidayConfigurations rows), one per date; Data is the JSON text of
        /// a PublicHolidayVM list.
        /// </summary>
        public static ApiResponse GetPublicHoliday(int year)
        {
            var response = new ApiResponse();
            using var db = new RetailCamControlPanelContext();
            DateTime start = new DateTime(year, 1, 1);
            var holidays = db.PublicHolidayConfigurations
                .Where(w => w.PublicHolidayDateTime >= start && w.PublicHolidayDateTime < start.AddYears(1))
                .Select(s => s.PublicHolidayDateTime).ToList()
                .Select(s => s.Date).Distinct().OrderBy(o => o)
                .Select(s => new PublicHolidayVM { Date = s }).ToList();
            response.Data = JsonConvert.SerializeObject(holidays);
            return response;
        }
    }
}
