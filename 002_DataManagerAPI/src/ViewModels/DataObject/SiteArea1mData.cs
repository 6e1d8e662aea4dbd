/*
 * Per-area row of FC01 and FC02 SUM, AVG, MIN and MAX figures with company, branch group, branch
 * and area labels. Unlike FCVM it has no null-skipping attributes, and it uses Int32? for the two
 * group ids and DateTime? for the time.
 */
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class SiteArea1mData
    {
        public Int32? AreaGroupId { get; set; }
        public Int32? BranchGroupId { get; set; }
        public String CompanyId { get; set; }
        public String CompanyName { get; set; }
        public String BranchGroupName { get; set; }
        public String BranchId { get; set; }
        public String BranchName { get; set; }
        public String AreaId { get; set; }
        public String AreaName { get; set; }
        public DateTime? DateTime { get; set; }
        public Int32? FC01_1_SUM { get; set; }
        public Int32? FC01_1_AVG { get; set; }
        public Int32? FC01_1_MIN { get; set; }
        public Int32? FC01_1_MAX { get; set; }
        public Int32? FC02_1_SUM { get; set; }
        public Int32? FC02_1_AVG { get; set; }
        public Int32? FC02_1_MIN { get; set; }
        public Int32? FC02_1_MAX { get; set; }
    }
}
