namespace VelbeMex.ViewModel
{
    /// <summary>
    /// The metric of a washroom area whose current value is set back to zero.
    /// </summary>
    public class ResetMetricCurrentValueVM
    {
        public string MetricCode { get; set; }
    }
}
