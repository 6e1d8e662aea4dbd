/*
 * Drives the production-line services directly on a device that each test sets up. Device writes
 * the ERP order, two product variants and a four-line bill of materials into the odoo database,
 * plus the commission and product rows through RetailCamControlPanelContext. The tests then call
 * the start and end methods of DeviceHardwareTestService, DeviceFinalQCService and
 * PreDeliveryService. They read back the stage, the stored details, the DeviceStock row and the
 * production logs. A second group checks the stage rules: skipped stages, stages outside the line,
 * going back, missing ready stock, unknown product types and unknown orders. Every row is keyed by
 * the per-instance tag, and Dispose deletes it after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DevExtreme.AspNet.Mvc;
using FensaTix.Database.CentralServerControl;
using FensaTix.TORTELIOException;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Service;
using Xunit;
using Action = LoggingManagers.Helper.Action;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The production line (DeviceHardwareTestService, DeviceFinalQCService, PreDeliveryService over ProductionDevice),
    /// which nothing in the program starts: each test calls a service's own entry on a device it made, with the ERP's
    /// manufacturing order, variants and bill of materials in the Odoo stand-in, the Cube.js and log stand-ins on :8901
    /// (started by the Program fixture). Every row carries a unique tag and is removed again.
    /// </summary>
    [Collection("Program")]
    public class ProductionLineTests : IDisposable
    {
        /// <summary>
        /// Direct connections to the ERP and cube tables, for rows that the services read but that
        /// the tests must write or inspect themselves.
        /// </summary>
        private const string OdooConnection = "Server=127.0.0.1;Database=odoo;Uid=dbuser;Pwd=DataManager-Sample-1";
        private const string CubeConnection = "Server=127.0.0.1;Database=cubejs;Uid=dbuser;Pwd=DataManager-Sample-1";
        /// <summary>
        /// A new tag per test instance; Serial, Order and ProductCode are built from it, so rows of
        /// other tests never match the queries here.
        /// </summary>
        private readonly string tag = "PL" + Guid.NewGuid().ToString("N").Substring(0, 10);

        private string Serial => tag + "S";
        private string Order => tag + "MO";
        /// <summary>
        /// ProductCode carries "-868"; the final QC test expects RadioFrequency "868" for this
        /// device.
        /// </summary>
        private string ProductCode => tag + "-868 PA";

        /// <summary>
        /// Takes the shared fixture so the program, the ERP-side hosts and the log endpoint on port
        /// 8901 are running; nothing of it is kept.
        /// </summary>
        public ProductionLineTests(ProgramFixture program)
        {
        }

        /// <summary>
        /// Runs after each test, passed or failed, and removes every row keyed by the tag from the
        /// ERP, cube and control databases. Deletes that match nothing do no harm, so tests that
        /// wrote only some of these rows are covered too.
        /// </summary>
        public void Dispose()
        {
            // Attributes go first because they are found through their BomLines row; deleting the
            // lines first would leave the attributes unreachable by this query.
            Sql(OdooConnection, "DELETE a FROM BomLineAttributes a JOIN BomLines l ON l.Id = a.BomLineId WHERE l.ManufacturingOrderName = @order", ("@order", Order));
            Sql(OdooConnection, "DELETE FROM BomLines WHERE ManufacturingOrderName = @order", ("@order", Order));
            Sql(OdooConnection, "DELETE FROM ManufacturingOrders WHERE Name = @order", ("@order", Order));
            Sql(OdooConnection, "DELETE FROM ProductVariants WHERE ProductName = @product", ("@product", tag + "P"));
            Sql(OdooConnection, "DELETE FROM DeviceStock WHERE Serial = @serial", ("@serial", Serial));
            Sql(CubeConnection, "DELETE FROM pre_delivery WHERE CompanySerial = @serial", ("@serial", Serial));
            Sql(CubeConnection, "DELETE FROM product_device_entity WHERE CompanySerial = @serial", ("@serial", Serial));
            using (var db = new RetailCamControlPanelContext())
            {
                // Entity Framework issues these removals only at SaveChanges, once per context.
                db.Ffcommissions.RemoveRange(db.Ffcommissions.Where(w => w.CompanySerial == Serial));
                db.ProductDetails.RemoveRange(db.ProductDetails.Where(w => w.ManufacturingProductCode == ProductCode));
                db.SaveChanges();
            }
            using (var csc = new CentralServerControlContext())
            {
                csc.PreDeliveryDetails.RemoveRange(csc.PreDeliveryDetails.Where(w => w.CompanySerial == Serial));
                csc.DeviceFinalQcdetail.RemoveRange(csc.DeviceFinalQcdetail.Where(w => w.DeviceSerial == Serial));
                csc.DeviceHardwareTestDetail.RemoveRange(csc.DeviceHardwareTestDetail.Where(w => w.DeviceSerial == Serial));
                csc.SaveChanges();
            }
        }

        private static void Sql(string connectionString, string sql, params (string, object)[] parameters)
        {
            TestDatabase.Run(connectionString, sql, parameters);
        }

        /// <summary>
        /// A commissioned device at the given stage, its product, and in the ERP its order (variant of productType,
        /// none when null) with a bill of materials: white case, 120 degree lens, IR1 sensor board, V8A IO board.
        /// </summary>
        private void Device(Action stage, int? productType = null, bool readyStock = false)
        {
            // The order ties ProductCode to the product name, and the variants below are keyed by
            // that product name.
            Sql(OdooConnection, "INSERT INTO ManufacturingOrders (Name, ManufacturingProductCode, ProductName) VALUES (@order, @code, @product)",
                ("@order", Order), ("@code", ProductCode), ("@product", tag + "P"));
            // Both variants get the same product type; a null productType is passed as
            // DBNull.Value, so the column is written as SQL NULL.
            Sql(OdooConnection, "INSERT INTO ProductVariants (ProductName, Variant, Prefix, CharacterCount, AfterPrefixCount, ProductVariantName, ProductType)" +
                " VALUES (@product, 'B', 'F', 8, 7, 'Pro', @type), (@product, 'A', 'F', 8, 7, 'Standard', @type)",
                ("@product", tag + "P"), ("@type", productType.HasValue ? (object)productType.Value : DBNull.Value));
            // Four bill-of-materials lines, of which only the lens line is marked as a product
            // attribute; the final QC and cube-read tests read White, 120 and V8A back from them.
            BomLine(5, "Color", "White", false);
            BomLine(1, "Degree Lens", "120 Degree Lens", true);
            BomLine(7, "Board Version", "IR1 Board", false);
            BomLine(4, "Board Version", "V8A", false);
            // Only pre-delivery needs a DeviceStock row marked ready; without one,
            // StartPreDelivery refuses the device.
            if (readyStock)
            {
                Sql(OdooConnection, "INSERT INTO DeviceStock (Serial, Warehouse, Event, ReadyStock) VALUES (@serial, 'KL', 'Final QC End', 1)", ("@serial", Serial));
            }
            using var db = new RetailCamControlPanelContext();
            // The commission row holds the device's current ProductionStage, which the services
            // check and advance, and the Remark that pre-delivery overwrites.
            db.Ffcommissions.Add(new Ffcommissions
            {
                CompanySerial = Serial, Serial = tag + "CHIP", MacAddress = "EC:71:DB:32:63:1E", ProductCode = ProductCode,
                ManufacturingOrderName = Order, ProductionStage = (long)stage, Remark = "commissioned", UpdatedDateTime = DateTime.UtcNow
            });
            // The display name is what GetPreFinalQCDetails returns as Model.
            db.ProductDetails.Add(new ProductDetails { ManufacturingProductCode = ProductCode, ProductDisplayName = "3D Counter " + tag });
            db.SaveChanges();
        }

        private void BomLine(int componentType, string title, string name, bool productAttribute)
        {
            using var connection = new MySqlConnection(OdooConnection);
            connection.Open();
            // The insert and LAST_INSERT_ID run in one command on one connection, so the id
            // returned is this line's, and the attribute row must reference it.
            using var line = new MySqlCommand("INSERT INTO BomLines (ManufacturingOrderName, ComponentType, ComponentName) VALUES (@order, @type, 'part'); SELECT LAST_INSERT_ID();", connection);
            line.Parameters.AddWithValue("@order", Order);
            line.Parameters.AddWithValue("@type", componentType);
            long lineId = Convert.ToInt64(line.ExecuteScalar());
            using var attribute = new MySqlCommand("INSERT INTO BomLineAttributes (BomLineId, IsProductAttribute, AttributeTitle, Name) VALUES (@line, @product, @title, @name)", connection);
            attribute.Parameters.AddWithValue("@line", lineId);
            attribute.Parameters.AddWithValue("@product", productAttribute);
            attribute.Parameters.AddWithValue("@title", title);
            attribute.Parameters.AddWithValue("@name", name);
            attribute.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads the commission in a new context, so the stage and remark written by a service are
        /// seen rather than an entity tracked earlier.
        /// </summary>
        private Ffcommissions Commission()
        {
            using var db = new RetailCamControlPanelContext();
            return db.Ffcommissions.Single(w => w.CompanySerial == Serial);
        }

        /// <summary>
        /// The production logs of the device that the log stand-in was sent (the logging module's DeviceProductionLog topic).
        /// </summary>
        private List<JObject> ProductionLogs()
        {
            // The log endpoint returns the logs of every test, so they are narrowed to this
            // device's serial.
            return ProgramFixture.StandInLogs("DeviceProductionLog").OfType<JObject>().Where(l => (string)l["CompanySerial"] == Serial).ToList();
        }

        private JObject Stock()
        {
            using var connection = new MySqlConnection(OdooConnection);
            connection.Open();
            using var command = new MySqlCommand("SELECT Event, ReadyStock FROM DeviceStock WHERE Serial = @serial", connection);
            command.Parameters.AddWithValue("@serial", Serial);
            using var reader = command.ExecuteReader();
            // Returns null when the serial has no stock row; the unknown-type test relies on that
            // to show nothing was written.
            return reader.Read() ? new JObject { ["Event"] = reader.GetString(0), ["ReadyStock"] = reader.GetBoolean(1) } : null;
        }

        // ---- jobs ----

        [Fact]
        public void HardwareTestMovesTheDeviceThroughItsStagesAndKeepsTheResult()
        {
            // The device starts at UnitCommissioned, the stage the hardware test starts from.
            Device(Action.UnitCommissioned);
            var service = new DeviceHardwareTestService();

            // Status 200 and the stage moving to BlackBoxTestStart show the start is recorded
            // before the end is called.
            Assert.Equal(200, service.StartHardwareTest(Serial, 91000009).StatusCode);
            Assert.Equal((long)Action.BlackBoxTestStart, Commission().ProductionStage);

            // The result JSON uses the key Remarks, which is stored in the detail's Remark column;
            // the user id passed in is then kept on the commission.
            Assert.Equal(200, service.EndHardwareTest(Serial, 91000009, "{\"Grade\":\"PQG\",\"Remarks\":\"all ports ok\"}").StatusCode);
            Ffcommissions commission = Commission();
            Assert.Equal((long)Action.BlackBoxTestEnd, commission.ProductionStage);
            Assert.Equal(91000009, commission.OdooUserId);
            using (var csc = new CentralServerControlContext())
            {
                DeviceHardwareTestDetail detail = csc.DeviceHardwareTestDetail.Single(w => w.DeviceSerial == Serial);
                Assert.Equal("PQG", detail.Grade);
                Assert.Equal("all ports ok", detail.Remark);
            }
            List<JObject> logs = ProductionLogs();
            // Exactly two logs in call order, the end log carrying the grade.
            Assert.Equal(new[] { (int)Action.BlackBoxTestStart, (int)Action.BlackBoxTestEnd }, logs.Select(l => (int)l["Action"]));
            Assert.Equal("PQG", (string)logs[1]["Grade"]);
        }

        [Fact]
        public void FinalQcShowsTheOrdersAttributesAndPutsTheGradedDeviceInReadyStock()
        {
            // BlackBoxTestEnd is the stage final QC starts from.
            Device(Action.BlackBoxTestEnd);
            var service = new DeviceFinalQCService();

            // Serial and MacAddress match the commission row, colour, lens and board match the BOM
            // attributes Device wrote, and Model matches the ProductDetails display name.
            var details = service.GetPreFinalQCDetails(Serial);
            Assert.Equal(tag + "CHIP", details.Serial);
            Assert.Equal("EC:71:DB:32:63:1E", details.MacAddress);
            Assert.Equal("White", details.CaseColour);
            Assert.Equal("120", details.CameraLens);
            Assert.Equal("868", details.RadioFrequency);
            Assert.Equal("V8A", details.IOBoard);
            Assert.True(details.v8fault);
            // The same variant string is expected as VariantName in the cube-read test.
            Assert.Equal("2,3,6,14", details.Variant);
            Assert.Equal("3D Counter " + tag, details.Model);
            Assert.Equal(1, details.ProductType);

            service.StartFinalQC(Serial, 91000009);
            Assert.Equal((long)Action.FinalQCStart, Commission().ProductionStage);
            service.EndFinalQC(Serial, 91000009, "{\"Grade\":\"PQG\",\"Remarks\":\"clean\"}");

            Assert.Equal((long)Action.FinalQCEnd, Commission().ProductionStage);
            using (var csc = new CentralServerControlContext())
            {
                Assert.Equal("clean", csc.DeviceFinalQcdetail.Single(w => w.DeviceSerial == Serial).Remark);
            }
            // Device wrote no stock row for this test, so the row read here was written during
            // final QC: marked ready, with the grade in its event text.
            JObject stock = Stock();
            Assert.True((bool)stock["ReadyStock"]);
            Assert.Equal("Final QC End (Grade PQG)", (string)stock["Event"]);
        }

        [Fact]
        public void PreDeliveryOfAReadyDeviceKeepsItsResultAndRemark()
        {
            // Pre-delivery starts from a device at FinalQCEnd that is in ready stock; productType
            // 3 is the type given to its variants.
            Device(Action.FinalQCEnd, productType: 3, readyStock: true);
            var service = new PreDeliveryService();

            service.StartPreDelivery(Serial, 91000009);
            // This JSON uses Remark, not Remarks, and adds CreatedUtcDateTime, OdooUserId and
            // Details; the Details string is expected back unchanged in PreDeliveryDetails.
            service.EndPreDelivery(Serial, "{\"Grade\":\"A\",\"Remark\":\"delivered working\",\"CreatedUtcDateTime\":\"2020-03-31T01:12:37.514Z\",\"OdooUserId\":91000009,\"Details\":\"serial,signalStrengthState\"}", 91000009);

            using (var csc = new CentralServerControlContext())
            {
                PreDeliveryDetails detail = csc.PreDeliveryDetails.Single(w => w.CompanySerial == Serial);
                Assert.Equal("A", detail.Grade);
                Assert.Equal("serial,signalStrengthState", detail.Details);
            }
            // The pre-delivery remark also lands on the commission row.
            Assert.Equal("delivered working", Commission().Remark);
            List<JObject> logs = ProductionLogs();
            // Pre-delivery logs under the DeviceCommissionStart and DeviceCommissionEnd actions,
            // and the end log carries the grade.
            Assert.Equal(new[] { (int)Action.DeviceCommissionStart, (int)Action.DeviceCommissionEnd }, logs.Select(l => (int)l["Action"]));
            Assert.Equal("A", (string)logs[1]["Grade"]);
        }

        [Fact]
        public void UpdateDeviceRemarkWritesBothRecordsAndLogsEach()
        {
            Device(Action.FinalQCEnd);
            var service = new PreDeliveryService();
            // Creates the PreDeliveryDetails row first, so the remark update has a second record
            // to change.
            service.SavePreDeliveryDetails(Serial, "{\"Grade\":\"A\",\"Remark\":\"first\",\"CreatedUtcDateTime\":\"2024-05-01T10:00:00Z\",\"OdooUserId\":1}");

            service.UpdateDeviceRemark(Serial, "scratch on case", 91000009);

            Assert.Equal("scratch on case", Commission().Remark);
            using (var csc = new CentralServerControlContext())
            {
                Assert.Equal("scratch on case", csc.PreDeliveryDetails.Single(w => w.CompanySerial == Serial).Remark);
            }
            // One CommissionRemarkUpdated log per record changed: the commission and the
            // pre-delivery detail.
            Assert.Equal(2, ProductionLogs().Count(l => (int)l["Action"] == (int)Action.CommissionRemarkUpdated));
        }

        [Fact]
        public void CubeReadsGiveTheDevicesRowsExtendedWithItsAttributesAndNothingWithoutAToken()
        {
            Device(Action.FinalQCEnd);
            // The cube tables are filled directly, and the reads below are expected to return
            // these rows.
            Sql(CubeConnection, "INSERT INTO pre_delivery (CompanySerial, Grade, Remark, CreatedDateTime, OdooUserId) VALUES (@serial, 'A', 'ok', '2024-05-01 10:00:00', 91000009)", ("@serial", Serial));
            Sql(CubeConnection, "INSERT INTO product_device_entity (CompanySerial, Serial, ProductCode, ManufacturingOrderName, Grade) VALUES (@serial, 'CHIP', @code, @order, 'A')",
                ("@serial", Serial), ("@code", ProductCode), ("@order", Order));
            var service = new PreDeliveryService();
            // A DevExtreme filter in its [field, operator, value] array form, selecting only this
            // serial.
            var filter = new DataSourceLoadOptions { Filter = new List<object> { "CompanySerial", "=", Serial } };

            PreDeliveryDetail delivered = service.GetPreDeliveryDetail(filter, out int total, "token").Single();
            Assert.Equal(1, total);
            Assert.Equal(91000009, delivered.OdooUserId);
            // The stored '2024-05-01 10:00:00' is expected back as that same DateTime.
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), delivered.CreatedDateTime);

            // The inserted entity row has no user id, so 42 can only come from the argument;
            // variant, colour and board match the ERP rows Device wrote.
            ProductDeviceEntityExtend device = service.GetOneProductionDeviceEntity(Serial, 42, out total, "token").Single();
            Assert.Equal(Order, device.ManufacturingOrderName);
            Assert.Equal(42, device.OdooUserId);
            Assert.Equal("2,3,6,14", device.VariantName);
            Assert.Equal("White", device.CaseColour);
            Assert.Equal("V8A", device.BoardVersion);

            // Without a token the read returns no rows and a total of 0.
            Assert.Empty(service.GetProductionDeviceEntity(filter, out total, null));
            Assert.Equal(0, total);
        }

        // ---- stage rules ----

        [Fact]
        public void AStageJumpedOverIsRefusedAndNothingIsRecorded()
        {
            // From UnitCommissioned, starting final QC would jump over the hardware test.
            Device(Action.UnitCommissioned);

            Assert.Throws<SkipProductionStageException>(() => new DeviceFinalQCService().StartFinalQC(Serial, 91000009));

            // The check comes before any write: the stage is unchanged and no log was sent.
            Assert.Equal((long)Action.UnitCommissioned, Commission().ProductionStage);
            Assert.Empty(ProductionLogs());
        }

        [Fact]
        public void ADeviceAtAStageOutsideItsLineIsRefused()
        {
            // DeviceCommissionEnd lies outside the hardware-test line and is refused with a
            // different exception than a skipped stage.
            Device(Action.DeviceCommissionEnd);

            Assert.Throws<InvalidProductionStageException>(() => new DeviceHardwareTestService().StartHardwareTest(Serial, 91000009));
            Assert.Equal((long)Action.DeviceCommissionEnd, Commission().ProductionStage);
        }

        [Fact]
        public void ADeviceMayGoBackToAnEarlierStage()
        {
            // From FinalQCStart, going back to the hardware test is allowed and the stage moves
            // back.
            Device(Action.FinalQCStart);

            new DeviceHardwareTestService().StartHardwareTest(Serial, 91000009);

            Assert.Equal((long)Action.BlackBoxTestStart, Commission().ProductionStage);
        }

        [Fact]
        public void PreDeliveryOfADeviceNotInReadyStockIsRefusedBeforeItStarts()
        {
            Device(Action.FinalQCEnd);

            // Assert.Throws matches the exact type, so this refusal must be a plain Exception, not
            // a subclass.
            Exception refused = Assert.Throws<Exception>(() => new PreDeliveryService().StartPreDelivery(Serial, 91000009));

            Assert.Contains("is not ready stock", refused.Message);
            // No logs shows the refusal comes before the start is recorded.
            Assert.Empty(ProductionLogs());
        }

        [Fact]
        public void ADeviceOfAProductTypeTheFactoryDoesNotKnowIsRefused()
        {
            // Type 99 is given to the order's variants, and the refusal comes at EndFinalQC.
            Device(Action.FinalQCStart, productType: 99);

            Assert.Throws<InvalidTypeException>(() => new DeviceFinalQCService().EndFinalQC(Serial, 91000009, "{\"Grade\":\"PQG\"}"));
            Assert.Equal((long)Action.FinalQCStart, Commission().ProductionStage);
            // Neither has the stage moved nor has a stock row been written.
            Assert.Null(Stock());
        }

        [Fact]
        public void ARepeatedDetailSaveKeepsOneRowWithTheLastResult()
        {
            // No device is set up; SaveDetail writes the detail row by serial alone.
            var service = new DeviceFinalQCService();

            service.SaveDetail(Serial, "{\"Grade\":\"B\",\"Remarks\":\"first look\"}");
            // The second save replaces the first rather than adding a row, which Single checks
            // because it throws on two.
            service.SaveDetail(Serial, "{\"Grade\":\"PQG\",\"Remarks\":\"second look\"}");

            using var csc = new CentralServerControlContext();
            DeviceFinalQcdetail detail = csc.DeviceFinalQcdetail.Single(w => w.DeviceSerial == Serial);
            Assert.Equal("PQG", detail.Grade);
            Assert.Equal("second look", detail.Remark);
        }

        [Fact]
        public void ADeviceWhoseOrderTheErpDoesNotKnowIsNotBuilt()
        {
            // A commission row with no ERP order, variants or bill of materials behind it.
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffcommissions.Add(new Ffcommissions { CompanySerial = Serial, ProductCode = ProductCode, ManufacturingOrderName = Order, UpdatedDateTime = DateTime.UtcNow });
                db.SaveChanges();
            }

            // The service fails with NotFoundException; Dispose still removes the commission row.
            Assert.Throws<NotFoundException>(() => new DeviceHardwareTestService().StartHardwareTest(Serial, 91000009));
        }
    }
}
