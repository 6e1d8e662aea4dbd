/*
 * Declares an async operating-hour checkpoint that returns a ResponseVM. It also declares creating
 * and deleting a workspace DAG task for a booking, each reporting its outcome as a bool, and
 * uploading a named file from a local directory.
 */
using DataManagerAPI.Controllers;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace DataManagerAPI.Service
{
    public interface IAirflowService
    {
        Task<ResponseVM> OperatingHourCheckpointFor12am();
        bool CreateWorkspaceAirflowDagTask(ReturnRoomBookingObj bookingSchedule);
        bool DeleteWorkspaceAirflowDagTask(Guid BookingId = new Guid());
        void AirflowUploadFile(string localDirectory, string fileName);
    }
}
