/*
 * A queue prediction for an area of a branch at PredictionDateTime: its inputs (arrival and
 * service rates, cashier count, sales conversion, shopping duration), the method named as text,
 * and the predicted queue time, queue length and queue-plus-serve time.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class QueuePredictions {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public long AreaId { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime PredictionDateTime { get; set; }
        public double ArrivalRate { get; set; }
        public double ServiceRate { get; set; }
        public int NumberOfCashiers { get; set; }
        public double SalesConversion { get; set; }
        public double ShoppingDuration { get; set; }
        public string PredictionMethod { get; set; }
        public double PredictionQueueTime { get; set; }
        public double PredictionQueueLength { get; set; }
        public double PredictionQueueAndServeTime { get; set; }
    }
}
