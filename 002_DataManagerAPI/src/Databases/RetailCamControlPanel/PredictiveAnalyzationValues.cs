/*
 * One prediction of a metric at PredictionDateTime for a company, branch, area and camera serial,
 * at a time granularity given as text: the predicted value with its lower and upper bounds, the
 * confidence level and when the prediction was created.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class PredictiveAnalyzationValues {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public long AreaId { get; set; }
        public string CameraSerial { get; set; }
        public string MetricCode { get; set; }
        public string TimeGranularity { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime PredictionDateTime { get; set; }
        public double Prediction { get; set; }
        public double PredictionLower { get; set; }
        public double PredictionUpper { get; set; }
        public int ConfidenceLevel { get; set; }
    }
}
