namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// The staff hours of an area on a day, as a file brings them in (DataImportService.ImportAreaStaffHours).
    /// </summary>
    public partial class AreaStaffHours {
        public long Id { get; set; }
        public long AreaId { get; set; }
        public DateTime Date { get; set; }
        public double StaffHours { get; set; }
    }
}
