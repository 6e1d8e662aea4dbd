/*
 * One bulk-imported sales row: a date, a branch code, an integer transaction count and a double
 * sales amount.
 */
using VelbeMex.Enums;
using System;

namespace VelbeMex.ImportRuleViewModel
{
    public class BulkImportSalesDataVM
    {
        public DateTime Date { get; set; }
        public string BranchCode { get; set; }
        public int TransactionCount { get; set; }
        public double SalesAmount { get; set; }
    }
}
