/*
 * Loads camera-board activity-log rows for the payload's date range through dbiDruid, newest
 * first, optionally narrowed to given component serials. The rows are parsed, their nested JSON
 * strings are unwrapped, and the result is stored in the inherited Data list for GetData to map.
 */
using DataManagerAPI.Databases;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;
using DataManagerAPI.ViewModels.DataObject;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace DataManagerAPI.DataObject
{
    public class CameraBoardAL : ComponentAL
    {
        public override MetricGroup? MetricGrouping => null;

        public override void pullData(ObjectPayload payload, AccessToken token)
        {
            // LOOKUP turns UpdatedBy, cast to text, into a user name column placed ahead of all
            // stored columns.
            var dataQuery = "SELECT LOOKUP(cast(UpdatedBy as VARCHAR),'odoo_user_name') as OdooName,* ";
            var dataLocation = "FROM \"component-activity-log\" ";
            // End is truncated to its date and runs to the last second of that day.
            var dataTime = $"WHERE __time >= '{payload.Time.Start:yyyy-MM-dd}' and __time <= '{payload.Time.End:yyyy-MM-dd} 23:59:59' AND ComponentType = 'CameraBoard' ";
            var groupBy = "order by __time desc";
            var dimension = "";

            // Each serial is quoted, with inner single quotes doubled, so serials A'1 and B give
            // "AND ComponentSerial in ('A''1','B')". A null or empty list adds no serial filter.
            if (payload.Dimension.ComponentSerial != null && payload.Dimension.ComponentSerial.Count() > 0)
            {
                string regionList =
                    string.Join(',', (from d in payload.Dimension.ComponentSerial select $"'{d?.Replace("'", "''")}'"));
                dimension = $"AND ComponentSerial in ({regionList}) ";
            }

            var db = new dbiDruid();
            QueryResultVM data = db.QueryData(dataQuery + dataLocation + dataTime + dimension + groupBy);
            if (data.IsSuccessful)
            {
                // String values holding nested JSON objects are parsed so they deserialize as objects.
                var parsed = JToken.Parse((string)data.ResultData);
                UnwrapNestedJson(parsed);
                Data = parsed.ToObject<System.Collections.Generic.List<ComponentActivityLog>>();
            }
            else
            {
                // A non-empty database error message is rethrown as is, and otherwise a generic
                // message is used.
                if (data.ErrorMessage != "")
                    throw new Exception(data.ErrorMessage);
                throw new Exception("Invalid SQL Query");
            }
        }
    }
}
