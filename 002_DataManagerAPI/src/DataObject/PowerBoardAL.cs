/*
 * Fetches power-board activity-log rows through dbiDruid within the payload's dates, newest first,
 * and can limit them to given component serials. Embedded JSON object strings are parsed into
 * objects before the rows fill Data for the base class's GetData mapping.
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
    public class PowerBoardAL : ComponentAL
    {
        public override MetricGroup? MetricGrouping => null;

        public override void pullData(ObjectPayload payload, AccessToken token)
        {
            // The selected columns are every stored column plus a name looked up from UpdatedBy
            // after casting it to text.
            var dataQuery = "SELECT LOOKUP(cast(UpdatedBy as VARCHAR),'odoo_user_name') as OdooName,* ";
            var dataLocation = "FROM \"component-activity-log\" ";
            // Only the date part of Start and End is used; End runs to the last second of that
            // day.
            var dataTime = $"WHERE __time >= '{payload.Time.Start:yyyy-MM-dd}' and __time <= '{payload.Time.End:yyyy-MM-dd} 23:59:59' AND ComponentType = 'PowerBoard' ";
            var groupBy = "order by __time desc";
            var dimension = "";

            // Serials are wrapped in single quotes with any inner quote doubled. So O'1 and P
            // yield "AND ComponentSerial in ('O''1','P')". With no serials, the query covers all
            // boards.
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
                var rows = JToken.Parse((string)data.ResultData);
                UnwrapNestedJson(rows);
                Data = rows.ToObject<System.Collections.Generic.List<ComponentActivityLog>>();
            }
            else
            {
                // A non-empty error message from the database is thrown, otherwise a generic query
                // error is thrown.
                if (data.ErrorMessage != "")
                    throw new Exception(data.ErrorMessage);
                throw new Exception("Invalid SQL Query");
            }
        }
    }
}
