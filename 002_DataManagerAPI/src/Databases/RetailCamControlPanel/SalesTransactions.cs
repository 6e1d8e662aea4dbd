/*
 * Record of one branch's sales at one Date: a transaction count and a sales amount.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class SalesTransactions {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public System.DateTime Date { get; set; }
        public int TransactionCount { get; set; }
        public double SalesAmount { get; set; }
    }
}
