using System;
using DataManagerAPI.EnumItem;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A log record as GeneralLogService sends it to the raw log topic; the source is this program unless given.
    /// </summary>
    public class RawLogPayload
    {
        public RawLogPayload() : this(UserSourceEnum.DataManagerAPI)
        {
        }

        public RawLogPayload(UserSourceEnum source)
        {
            Source = source;
        }

        public UserSourceEnum Source { get; set; }
        public DateTime OccuredDatetime { get; set; }
        public long OccuredTimestamp { get; set; }
        public LogType LogType { get; set; }
        public string Action { get; set; }
        public string ActionDetails { get; set; }
        public string Message { get; set; }
        public string RawLogData { get; set; }
    }
}
