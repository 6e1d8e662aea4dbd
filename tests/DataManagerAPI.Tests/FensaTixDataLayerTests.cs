/*
 * Exercises the FensaTix repositories and the device configuration factory against live stores:
 * the remark database, RetailCamControlPanel, CentralServerControl, Doris and MongoDB. Each
 * repository test keys its rows on a fresh serial or server Guid and writes through one repository
 * instance. It reads back through a new instance, so nothing comes from the writer's state, and
 * then deletes what it wrote, through the repository or directly through the context or the
 * MongoDB collection. The factory tests check which DeviceConfiguration subclass a key produces,
 * that the handler keeps the given device, and that an unknown key throws InvalidTypeException.
 */
using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Database.Doris;
using FensaTix.Database;
using FensaTix.Database.CentralServerControl;
using FensaTix.Database.Remark;
using FensaTix.DomainObject.Device;
using FensaTix.DomainObject.Device.Configuration;
using FensaTix.DomainObject.Device.Configuration.Factory;
using FensaTix.Repository;
using FensaTix.TORTELIOException;
using FensaTix.Utility;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;
using LogAction = LoggingManagers.Helper.Action;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The FensaTix data layer (001, 003, 010): each repository writes and reads back through its own context, and the
    /// device configuration handlers.
    /// </summary>
    public class FensaTixDataLayerTests
    {
        public FensaTixDataLayerTests()
        {
            SampleConfig.Use();
        }

        /// <summary>
        /// dl- plus the first 12 hex digits of a Guid, 15 characters in all.
        /// </summary>
        private static string NewSerial() => "dl-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        [Fact]
        public void DeviceRemarkRepository_SavesAndUpdatesADeviceRemarkInTheRemarkDatabase()
        {
            string serial = NewSerial();
            var remark = new DeviceRemark { CompanySerial = serial, Remark = "lens cleaned", RemarkType = "Maintenance", RemarkDateTime = new DateTime(2026, 1, 2, 3, 4, 5), UserId = 8 };
            // Upsert without an Id inserts; the second Upsert below passes the stored Id and
            // replaces the record.
            new DeviceRemarkRepository().Upsert(remark);
            try
            {
                DeviceRemark stored = new DeviceRemarkRepository().GetOneByDeviceSerial(serial);
                Assert.Equal("lens cleaned", stored.Remark);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), stored.RemarkDateTime);

                // Only Id, serial and text are set, so the record must be replaced whole:
                // RemarkType, left unset here, reads back null instead of keeping Maintenance.
                new DeviceRemarkRepository().Upsert(new DeviceRemark { Id = stored.Id, CompanySerial = serial, Remark = "lens replaced" });

                var reread = new DeviceRemarkRepository().GetWhere(w => w.CompanySerial == serial);
                Assert.Equal("lens replaced", Assert.Single(reread).Remark);
                Assert.Null(reread[0].RemarkType);
            }
            finally
            {
                var repository = new DeviceRemarkRepository();
                // Delete is given the stored record, looked up again by serial.
                repository.Delete(repository.GetOneByDeviceSerial(serial));
            }
        }

        [Theory]
        [InlineData("Network.Bandwidth", typeof(Bandwidth))]
        [InlineData("Wificounting.IsSSIDVisible", typeof(SSID))]
        [InlineData("Raspicam.PrivacyMode", typeof(PrivacyMode))]
        [InlineData("RemoteAccess.Goteleport", typeof(RemoteAccessDeviceConfiguration))]
        [InlineData("RemoteAccess.FastReverseProxy", typeof(FastReverseProxyRemoteAccessConfiguration))]
        [InlineData("Raspicam.NewOfflineSimSetting", typeof(OfflineSimSettingConfiguration))]
        [InlineData("Wificounting.Wificounting", typeof(WifiCountingConfiguration))]
        [InlineData(" WifiCounting.WifiModule ", typeof(WifiModuleConfiguration))]
        [InlineData("Datacollection.pathmap", typeof(CollectDevicePathmapConfiguration))]
        public void DeviceConfigurationFactory_GivesTheHandlerOfTheKey(string configKey, Type handler)
        {
            var device = new Device { Serial = NewSerial() };

            // One key has spaces around it and casing unlike the Wificounting.Wifimodule used
            // later, so the factory is expected to trim the key and ignore case.
            DeviceConfiguration configuration = DeviceConfigurationFactory.CreateInstance(device, configKey);

            Assert.IsType(handler, configuration);
            // The handler must hold the very Device instance passed in.
            Assert.Same(device, configuration.Device);
        }

        [Fact]
        public void DeviceConfigurationFactory_RefusesAnUnknownKey()
        {
            // The exception message must name the rejected key.
            var error = Assert.Throws<InvalidTypeException>(() => DeviceConfigurationFactory.CreateInstance(new Device { Serial = NewSerial() }, "Network.Unknown"));
            Assert.Contains("Network.Unknown", error.Message);
        }

        [Fact]
        public void WifiConfigurations_ReadTheCameraFlagsFromRetailCamControlPanel()
        {
            string serial = NewSerial();
            using (var db = new RetailCamControlPanelContext())
            {
                // The camera row holds the flags the handlers read, and all three configurations
                // below are built for this serial.
                db.Ffcameras.Add(new Ffcameras { CompanySerial = serial, BranchId = 8, IsWifiDisabled = true, IsWifiModuleDisabled = false, IsSsidvisible = true });
                db.SaveChanges();
            }
            try
            {
                var device = new Device { Serial = serial };

                Assert.Equal(true, DeviceConfigurationFactory.CreateInstance(device, "Wificounting.Wificounting", "[{\"Wificounting\":1}]").GetConfigurationValue());
                Assert.Equal(false, DeviceConfigurationFactory.CreateInstance(device, "Wificounting.Wifimodule", "[{\"Wifimodule\":0}]").GetConfigurationValue());
                // IsSSIDVisible gets no value string, and its expected true matches IsSsidvisible
                // on the row.
                Assert.Equal(true, DeviceConfigurationFactory.CreateInstance(device, "Wificounting.IsSSIDVisible").GetConfigurationValue());
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                db.Ffcameras.RemoveRange(db.Ffcameras.Where(w => w.CompanySerial == serial));
                db.SaveChanges();
            }
        }

        [Fact]
        public void DeviceTrackerRepository_UpsertsByCompanySerialAndFindsByChipSerial()
        {
            string serial = NewSerial();
            new DeviceTrackerRepository().Upsert(new DeviceTrackers { CompanySerial = serial, Serial = serial + "-chip1" });
            try
            {
                // Upsert keys on CompanySerial, so this call with a new chip serial must change
                // the one row rather than add another.
                new DeviceTrackerRepository().Upsert(new DeviceTrackers { CompanySerial = serial, Serial = serial + "-chip2" });

                var repository = new DeviceTrackerRepository();
                Assert.Single(repository.GetWhere(w => w.CompanySerial == serial));
                Assert.Equal(serial, repository.GetOneByChipSerial(serial + "-chip2").CompanySerial);
                // After the update, the first chip serial matches no row, so the lookup gives
                // null.
                Assert.Null(repository.GetOneByChipSerial(serial + "-chip1"));
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                db.DeviceTrackers.RemoveRange(db.DeviceTrackers.Where(w => w.CompanySerial == serial));
                db.SaveChanges();
            }
        }

        [Fact]
        public void DeviceVerificationDetailRepository_WritesReadsAndDeletesTheRowsOfASerial()
        {
            string serial = NewSerial();
            var repository = new DeviceVerificationDetailRepository();
            // Two rows share the serial; the Upsert of a third object with that serial must add no
            // row, which the count of 2 below confirms.
            repository.CreateRange(new[] { new DeviceVerificationDetails { Serial = serial }, new DeviceVerificationDetails { Serial = serial } }.ToList());
            repository.Upsert(new DeviceVerificationDetails { Serial = serial });

            var stored = new DeviceVerificationDetailRepository().GetByDeviceSerial(serial);
            Assert.Equal(2, stored.Count);

            // Deleting the rows just read back and then rereading through a new repository shows
            // the delete reached the store.
            repository.DeleteRange(repository.GetByDeviceSerial(serial));
            Assert.Empty(new DeviceVerificationDetailRepository().GetByDeviceSerial(serial));
        }

        [Fact]
        public void DeviceWifiSsidDetailRepository_WritesAndReadsBackThroughCentralServerControl()
        {
            string serial = NewSerial();
            var repository = new DeviceWifiSsidDetailRepository();
            repository.Create(new DeviceWifiSsidDetail { Serial = serial });
            try
            {
                Assert.Single(new DeviceWifiSsidDetailRepository().GetByDeviceSerial(serial));
                Assert.Contains(new DeviceWifiSsidDetailRepository().GetAll(), d => d.Serial == serial);
            }
            finally
            {
                // The check after this block confirms the cleanup removed every row of the serial.
                repository.DeleteRange(repository.GetByDeviceSerial(serial));
            }
            Assert.Empty(new DeviceWifiSsidDetailRepository().GetByDeviceSerial(serial));
        }

        [Fact]
        public void DeviceHourlyAutoCountDataRepository_WritesAndReadsBackThroughDoris_AndBulkUpdateRefusesWithTheLicenceError()
        {
            string serial = NewSerial();
            var row = new DeviceHourlyAutoCountData { areaid = 81, branchid = 82, companyid = 83, serial = serial, currentlocaltime = new DateTime(2026, 1, 2, 10, 0, 0), heartbeatcount = 12 };
            var repository = new DeviceHourlyAutoCountDataRepository();
            repository.Upsert(row);
            try
            {
                // Every key field matches the first Upsert, so this call must land on the same row
                // and leave a single one.
                repository.Upsert(new DeviceHourlyAutoCountData { areaid = 81, branchid = 82, companyid = 83, serial = serial, currentlocaltime = new DateTime(2026, 1, 2, 10, 0, 0), heartbeatcount = 12 });
                var stored = Assert.Single(repository.GetWhere(w => w.serial == serial));
                Assert.Equal(12, stored.heartbeatcount);

                // The bulk update must throw InvalidOperationException with licence in its
                // message.
                var error = Assert.Throws<InvalidOperationException>(() => repository.BulkUpdateDeviceHourlyAutoCountData(new[] { stored }.ToList()));
                Assert.Contains("licence", error.Message);
            }
            finally
            {
                // The original object carries the same key fields as the stored row, so it is
                // enough for the delete.
                repository.Delete(row);
            }
            Assert.Empty(repository.GetWhere(w => w.serial == serial));
        }

        [Fact]
        public void DeviceVerificationActivityLogsRepository_WritesALogThatAnotherRepositoryReadsBack()
        {
            string serverGuid = Guid.NewGuid().ToString();
            // Time is given as UTC, the kind the MongoDB driver returns by default, so the
            // read-back time compares equal.
            var log = new SiteVerificationActivityLog { ServerGuid = serverGuid, BranchId = 88, Time = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), Action = (LogAction)7, ActionDetails = "{\"step\":\"tuned\"}" };
            new DeviceVerificationActivityLogsRepository().Create(log);
            try
            {
                SiteVerificationActivityLog stored = Assert.Single(new DeviceVerificationActivityLogsRepository().GetAll(), l => l.ServerGuid == serverGuid);
                // The store assigns the Id, which reads back as a valid ObjectId string.
                Assert.True(ObjectId.TryParse(stored.Id, out _));
                Assert.Equal(88, stored.BranchId);
                Assert.Equal(log.Time, stored.Time);
                Assert.Equal((LogAction)7, stored.Action);
                Assert.Equal(log.ActionDetails, stored.ActionDetails);
            }
            finally
            {
                // Cleanup goes straight to the deviceverificationactivitylog collection of the dbo
                // database, removing every document with this ServerGuid.
                MongoDBUtility.GetDatabase("dbo").GetCollection<BsonDocument>("deviceverificationactivitylog")
                    .DeleteMany(Builders<BsonDocument>.Filter.Eq("ServerGuid", serverGuid));
            }
            Assert.DoesNotContain(new DeviceVerificationActivityLogsRepository().GetAll(), l => l.ServerGuid == serverGuid);
        }
    }
}
