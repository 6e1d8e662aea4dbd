using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using FensaTix.DomainObject.ViewModel;
using Newtonsoft.Json;

namespace FensaTix.Service
{
    /// <summary>
    /// Site jobs of this server: linking a device to its site's entrance area and bringing in parsed in/out data.
    /// </summary>
    public class SiteService
    {
        /// <summary>
        /// The Kafka topic the imported in/out buckets are produced to.
        /// </summary>
        public const string SiteInOutDataTopic = "site-in-out-data";

        public SiteService()
        {
        }

        /// <summary>
        /// Links the branch's device of the company serial to the branch's site entrance area (once); throws when the
        /// branch has no such device or no site entrance area.
        /// </summary>
        public void AddDeviceToSiteEntranceArea(long branchId, string companySerial)
        {
            using var db = new RetailCamControlPanelContext();
            Ffcameras camera = db.Ffcameras.FirstOrDefault(f => f.BranchId == branchId && f.CompanySerial == companySerial);
            if (camera == null)
            {
                throw new TORTELIOException.TORTELIOException("Device " + companySerial + " not found in branch " + branchId, 404);
            }
            Ffareas area = db.Ffareas.FirstOrDefault(f => f.BranchId == branchId && f.AreaType == (int)AreaType.SiteEntrance && !f.IsDeleted);
            if (area == null)
            {
                throw new TORTELIOException.TORTELIOException("Branch " + branchId + " has no site entrance area", 404);
            }
            if (!db.AreaCameraLinks.Any(a => a.AreaId == area.Id && a.CameraId == camera.Id))
            {
                db.AreaCameraLinks.Add(new AreaCameraLinks { AreaId = area.Id, CameraId = camera.Id });
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Produces every row of the requests, one JSON message each with its granularity, to the site in/out topic.
        /// </summary>
        public void BulkImportInOutData(List<ImportSiteInOutDataRequest> requests)
        {
            var messages = requests
                .SelectMany(r => r.Data.Select(d => JsonConvert.SerializeObject(new
                {
                    d.BranchId,
                    d.AreaId,
                    ValueDateTime = d.ValueDateTime.ToString("yyyy-MM-ddTHH:mm:ss.000Z"),
                    d.FC01,
                    d.FC02,
                    r.Granularity
                })))
                .ToList();
            DataManagerAPI.Helpers.Utility.KafkaProduce(SiteInOutDataTopic, messages);
        }
    }
}
