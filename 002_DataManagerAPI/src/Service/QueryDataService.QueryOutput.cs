/*
 * Stores one metric query result as a QueryOutputs row, with the value and timestamp from the
 * output and the code, query id and data source from the metric.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Service
{
    public partial class QueryDataService
    {
        /// <summary>
        /// Stores one result of a metric query (QueryOutputs).
        /// </summary>
        public void InsertQueryOutput(QueryOutput queryOutput, MetricVM metric)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // DataSource is saved as the enum's integer, so renumbering that enum changes what
                // saved rows mean.
                db.QueryOutputs.Add(new QueryOutputs
                {
                    MetricCode = metric.MetricCode,
                    QueryId = metric.QueryId,
                    DataSource = (int)metric.DataSource,
                    ValueDateTime = queryOutput.ValueDateTime,
                    Total = queryOutput.Total
                });
                db.SaveChanges();
            }
        }
    }
}
