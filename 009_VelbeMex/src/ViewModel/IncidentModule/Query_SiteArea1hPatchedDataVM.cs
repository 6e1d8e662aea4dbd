/*
 * One row of a query result, keyed by area, branch, company, serial and the __time timestamp, with
 * operating-day flags and many metric columns. Every field is nullable, so a column that is absent
 * or null in a row stays null here instead of becoming 0.
 */
using System;

namespace VelbeMex.ViewModel.IncidentModule
{
    public class Query_SiteArea1hPatchedDataVM
    {
        public long? AreaId { get; set; }
        public long? BranchId { get; set; }
        public long? CompanyId { get; set; }
        public string Serial { get; set; }
        public DateTime? __time { get; set; }
        /// <summary>
        /// These flags are nullable ints rather than bools, so a null stays distinct from 0.
        /// </summary>
        public int? IsOperating { get; set; }
        public int? IsSpecialOp { get; set; }
        public int? IsWeekDay { get; set; }
        public DateTime? OperateDate { get; set; }
        /// <summary>
        /// Metric columns are nullable longs; null means no value, which is not the same as a count
        /// of 0.
        /// </summary>
        public long? FC01 { get; set; }
        public long? FC01_1 { get; set; }
        public long? FC01_100001 { get; set; }
        public long? FC01_11 { get; set; }
        public long? FC01_12 { get; set; }
        public long? FC01_200001 { get; set; }
        public long? FC01_21 { get; set; }
        public long? FC02 { get; set; }
        public long? FC02_1 { get; set; }
        public long? FC02_100001 { get; set; }
        public long? FC02_11 { get; set; }
        public long? FC02_12 { get; set; }
        public long? FC02_200001 { get; set; }
        public long? FC02_21 { get; set; }
        public long? FC05 { get; set; }
        public long? FC05_11 { get; set; }
        public long? PFC21 { get; set; }
        public long? PFC22 { get; set; }
        public long? SO01 { get; set; }
        public long? SO01_1 { get; set; }
        public long? SO01_11 { get; set; }
        public long? SO01_12 { get; set; }
        public long? SO01_21 { get; set; }
        public long? SO05_1 { get; set; }
        public long? SO05_11 { get; set; }
        public long? SO05_12 { get; set; }
        public long? SO05_21 { get; set; }
    }
}
