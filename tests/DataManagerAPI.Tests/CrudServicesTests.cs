/*
 * Calls the CRUD services directly on the RetailCamControlPanel database, after SampleConfig.Use
 * has set the sample configuration. Each test writes rows under random or Guid-based keys, reads
 * them back through the service under test and removes them at the end. The second test writes
 * with one context and reads with another. The sync test also deletes the folder its export
 * writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Services;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The CRUD services of DataManagerAPI.Services on the RetailCamControlPanel database. Each test writes rows
    /// with values of its own and removes them again.
    /// </summary>
    public class CrudServicesTests
    {
        public CrudServicesTests()
        {
            // xUnit builds a new instance for every test, so the sample configuration is applied
            // again before each one.
            SampleConfig.Use();
        }

        private static long UniqueNumber()
        {
            // Gives 900000000 to 999999999, used as an area or company id that other rows are
            // unlikely to share.
            return 900000000L + Random.Shared.Next(100000000);
        }

        [Fact]
        public void AreaSpaceAmenitysService_CreatesFindsUpdatesAndDeletesARow()
        {
            var id = Guid.NewGuid();
            long areaId = UniqueNumber();
            // Every step builds a fresh service with a null argument, so no step relies on state
            // kept by an earlier service instance.
            new AreaSpaceAmenitysService(null).CreateAreaSpaceAmenities(new AreaSpaceAmenities { Id = id, AreaId = areaId, CompanyId = 7, Amenity = "Whiteboard" });

            var stored = new AreaSpaceAmenitysService(null).GetAreaSpaceAmenity(s => s.AreaId == areaId);
            Assert.Equal(id, stored.Id);
            Assert.Equal("Whiteboard", stored.Amenity);

            // The update finds the row by Id; both CompanyId and Amenity change, and the next read
            // checks each.
            new AreaSpaceAmenitysService(null).UpdateAreaSpaceAmenities(new AreaSpaceAmenities { Id = id, AreaId = areaId, CompanyId = 8, Amenity = "Projector" });
            var updated = new AreaSpaceAmenitysService(null).GetAreaSpaceAmenities(s => s.Id == id).Single();
            Assert.Equal(8, updated.CompanyId);
            Assert.Equal("Projector", updated.Amenity);

            var service = new AreaSpaceAmenitysService(null);
            service.DeleteAreaSpaceAmenities(service.GetAreaSpaceAmenity(s => s.Id == id));
            // GetAreaSpaceAmenity answers null when no row matches, and that null is how the
            // delete is confirmed.
            Assert.Null(new AreaSpaceAmenitysService(null).GetAreaSpaceAmenity(s => s.Id == id));
        }

        [Fact]
        public void LocationsFfareasAndLocationAreaLinksServices_AnswerReadsOfTheRowsWritten()
        {
            long companyId = UniqueNumber();
            string name = "Meeting floor " + Guid.NewGuid().ToString("N");
            // This context does all writes and the cleanup; the reads use a separate context, so
            // they see what was saved rather than entities this one already tracks.
            using var db = new RetailCamControlPanelContext();
            var locationsService = new LocationsService(db);
            var ffareasService = new FfareasService(db);
            var locationAreaLinksService = new LocationAreaLinksService(db);

            var location = new Locations { CompanyId = companyId, Name = name };
            // CreateLocations returns the new id as a string, which is compared below with the
            // stored Id.ToString().
            string locationId = locationsService.CreateLocations(location);
            var area = new Ffareas { BranchId = companyId, Name = "Room " + name, AreaCode = name, AreaType = 1 };
            db.Ffareas.Add(area);
            db.SaveChanges();
            // The link is built only after SaveChanges, once area.Id is set.
            var link = new LocationAreaLinks { LocationId = location.Id, AreaId = area.Id };
            db.LocationAreaLinks.Add(link);
            db.SaveChanges();
            try
            {
                using var reader = new RetailCamControlPanelContext();
                Assert.Equal(locationId, new LocationsService(reader).GetLocations(s => s.CompanyId == companyId && s.Name == name).Single().Id.ToString());
                Assert.Equal("Room " + name, new FfareasService(reader).GetFfareasById(area.Id).Name);
                // No area has id -1, so the service is expected to return null rather than throw.
                Assert.Null(new FfareasService(reader).GetFfareasById(-1));
                Assert.Contains(new LocationAreaLinksService(reader).GetAllLocationAreaLinks(), l => l.LocationId == location.Id && l.AreaId == area.Id);
            }
            finally
            {
                // The link goes first because it refers to both the area and the location.
                locationAreaLinksService.DeleteLocationAreaLinks(link);
                ffareasService.DeleteFfareas(area);
                locationsService.DeleteLocations(location);
            }
        }

        [Fact]
        public void DataSyncService_ExportsTheUnsentRowsOfAServerAndFlagsThemSynced()
        {
            string serverGuid = Guid.NewGuid().ToString();
            // Both rows share this entry time and server Guid and differ only by DataType and
            // ReferenceKey, which lets the flag step single out one of them.
            var entered = new DateTime(2026, 3, 4, 5, 6, 7);
            var rows = new List<DataSyncs>
            {
                new DataSyncs { DataType = "CreateSite", Value = "{\"Id\":1}", ServerGuid = serverGuid, ReferenceKey = "site-1", EntryDateTime = entered },
                new DataSyncs { DataType = "UpdateSite", Value = "{\"Id\":2}", ServerGuid = serverGuid, ReferenceKey = "site-2", EntryDateTime = entered }
            };
            using (var db = new RetailCamControlPanelContext())
            {
                db.DataSyncs.AddRange(rows);
                db.SaveChanges();
            }
            string localFolder = Path.Combine(Utility.DataSyncFilePath, serverGuid);
            try
            {
                var service = new DataSyncService(null);
                // The stored type is CreateSite while the query names CreateSite_Room, and the
                // answer is still expected to be true.
                Assert.True(service.IsDataSyncs(serverGuid, "site-1", "CreateSite_Room"));

                var file = service.GenerateCentralServerDataSyncFile(serverGuid);
                Assert.True(file.IsSuccessful, file.ErrorMessage);
                Assert.StartsWith("http://localhost:8900/DataSync/" + serverGuid + "/CentralServerDataSync=", file.FilePath);
                // The returned path is a URL beginning with Utility.CentralServerControlUrl;
                // swapping that prefix for Utility.Root() gives the local file that was written.
                string written = File.ReadAllText(file.FilePath.Replace(Utility.CentralServerControlUrl, Utility.Root()));
                Assert.Contains("site-1", written);
                Assert.Contains("site-2", written);

                // The key joins DataType, the entry time as yyyyMMddHHmmss and the server Guid
                // with underscores; built from the CreateSite row, it flags site-1 only, so site-2
                // still counts as unsent.
                Assert.True(service.UpdateDataSyncToSyncFlag(new List<string> { "CreateSite_20260304050607_" + serverGuid }));
                Assert.False(new DataSyncService(null).IsDataSyncs(serverGuid, "site-1", "CreateSite"));
                Assert.True(new DataSyncService(null).IsDataSyncs(serverGuid, "site-2", "UpdateSite"));
            }
            finally
            {
                using (var db = new RetailCamControlPanelContext())
                {
                    db.DataSyncs.RemoveRange(db.DataSyncs.Where(d => d.ServerGuid == serverGuid));
                    db.SaveChanges();
                }
                // The export may have failed before creating the folder, so the folder is deleted
                // only when present.
                if (Directory.Exists(localFolder))
                {
                    Directory.Delete(localFolder, true);
                }
            }
        }
    }
}
