using System;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// An OData answer: its rows under "value".
    /// </summary>
    public class odataResponse
    {
        public object value { get; set; }
    }

    /// <summary>
    /// One counting row of a branch as the program's OData views give it.
    /// </summary>
    public class BranchDatabaseView : IDatabaseView
    {
        public DateTime ValueDateTime { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public int FC01 { get; set; }
        public int FC02 { get; set; }
        public double FC03 { get; set; }
        public int FC04 { get; set; }
    }

    /// <summary>
    /// One counting row of an area.
    /// </summary>
    public class AreaDatabaseView : BranchDatabaseView
    {
        public string AreaId { get; set; }
        public string AreaName { get; set; }
    }
}
