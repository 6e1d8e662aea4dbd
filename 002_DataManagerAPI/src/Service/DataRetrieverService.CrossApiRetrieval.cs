/*
 * Gathers occupancy and heat-map data for dashboard widgets in a cross-API request.
 * getOccupancyDataCrossApi looks up each area's branch operating hours in the control-panel
 * context. It keeps the minute readings that fall inside those hours on the end date's calendar
 * day. ProcessRetrievalDataOtherCrossApi walks each widget input and dispatches each metric by its
 * query id. It collects each widget's results into its own output object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Models;
using DataManagerAPI.ViewModels;
using Microsoft.EntityFrameworkCore;
using Enum = System.Enum;
using System.Net.Sockets;
using System.Web.Http;
using System.Net.Mail;
using Microsoft.Extensions.Primitives;
namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        public bool getOccupancyDataCrossApi(List<FfareaMinuteOccupancyValues> allOccupancyData, List<Ffareas> AreaList, long StartAreaId, DateTime startdate, DateTime enddate, string GroupByIndexInput, string WidgetId)
        {
            bool success = false;
            var distinctBranches = AreaList.Select(s => s.BranchId).Distinct().ToList();
            var branchWiseTimezone = GetBranchWiseTimezone(distinctBranches);

            var branchOperatingHourList = _control_context.FfbranchOperatingHours.Where(w => distinctBranches.Contains(w.BranchId)).ToList();

            // Maps each area id to its branch's operating-hour rows. If an id appears more than
            // once in AreaList, the first entry's branch decides.
            var areaOperatingHourList = AreaList.GroupBy(g => g.Id).ToDictionary(s => s.Key, e => branchOperatingHourList.Where(w => w.BranchId == e.FirstOrDefault().BranchId).ToList());

            // Each area's readings are taken on the day the window ends.
            Dictionary<long, DateTime> areaLastHourDate = areaOperatingHourList.Keys.ToDictionary(k => k, v => enddate);

            List<FfareaMinuteOccupancyValues> occupancyData = new List<FfareaMinuteOccupancyValues>();

            AreaList.ForEach(areas =>
            {
                // The lookups cannot miss, because both dictionaries were built from this same
                // AreaList.
                areaOperatingHourList[areas.Id].ForEach(s =>
                {
                    // Keeps readings whose time is from the start time through the end time. Take
                    // hours 9:30 to 17:15: everything from 9:30 to 17:15 inclusive is kept. With
                    // an end of 17:00, the zero-minute test rejects the whole 17 hour, so 9:30 to
                    // 16:59 is kept.
                    var fffilterFloorCounts = allOccupancyData.Where(w => w.AreaId == areas.Id && w.ValueDateTime.Date == areaLastHourDate[areas.Id].Date && w.ValueDateTime.Hour >= s.StartTime.Hour && w.ValueDateTime.Hour <= s.EndTime.Hour && (w.ValueDateTime.Hour == s.StartTime.Hour ? (w.ValueDateTime.Minute >= s.StartTime.Minute) : true) && (w.ValueDateTime.Hour == s.EndTime.Hour ? (s.EndTime.Minute == 0 ? false : w.ValueDateTime.Minute <= s.EndTime.Minute) : true)).ToList();

                    // An area with several operating-hour rows adds the readings matched by each
                    // row.
                    occupancyData.AddRange(fffilterFloorCounts);
                });
            });

            return success;
        }
        public void ProcessRetrievalDataOtherCrossApi(List<DataObjectInputVM> DataInput, DataManagerAPI.ViewModels.AccessToken DecryptedAccessToken, string otherServerGuid)
        {

            if (DataInput.Count() > 0)
            {
                var responseList = new List<DataObjectOutputVM>();

                DataInput.ForEach(DataInput =>
                {
                    // A widget with no metrics gets no output object at all.
                    if (DataInput.Query.Metric.Count() > 0)
                    {
                        var thisObject = new DataObjectOutputVM();

                        thisObject.WidgetId = DataInput.WidgetId;
                        thisObject.DataList = new List<OutputData>();

                        var widgetQueryOutputList = new List<OutputData>();

                        DataInput.Query.Metric.ForEach(Metric =>
                        {
                            // Case labels from MetricType and QueryType are compared as plain ints
                            // against QueryId. A query id that matches no label adds nothing.
                            switch (Metric.QueryId)
                            {
                                case ((int)MetricType.OccupancyCount):

                                    var outputData = getOccupancyDataCrossApi(DataInput, DecryptedAccessToken, otherServerGuid);

                                    thisObject.DataList.AddRange(outputData);

                                    break;
                                case ((int)QueryType.CircleHeatMap):
                                case ((int)QueryType.HeatMap):
                                case ((int)QueryType.PathingMap):
                                case ((int)QueryType.PathingMapArrow):

                                    var heatMapResult = _DataRetrieverService.getHeatmapPerson(DataInput, DecryptedAccessToken);

                                    thisObject.DataList.AddRange(heatMapResult.DataList);

                                    // Meta is overwritten, so with several heat-map metrics only
                                    // the last one's Meta remains.
                                    thisObject.Meta = heatMapResult.Meta;

                                    break;
                            }

                        });

                        responseList.Add(thisObject);
                    }
                });
            }

        }
    }
}
