using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// The rows each metric is pulled as, turned into data objects (the level, id, time and the metric's value).
    /// </summary>
    public static class DataObjectExtension
    {
        /// <summary>
        /// Utility.ConvertToTimestamp called on the time.
        /// </summary>
        public static long ConvertToTimestamp(this System.DateTime value)
        {
            return Utility.ConvertToTimestamp(value);
        }

        public static List<DataObjectVM> ConvertToDataObjectVM(this List<FC01VM> list)
        {
            return list.Select(s => new DataObjectVM { Type = (DataRetrievalLevel)s.Type, TypeId = s.TypeId, ValueDateTime = s.ValueDateTime, Timestamp = s.ValueDateTime.ConvertToTimestamp(), Value = s.ValueIn }).ToList();
        }

        public static List<DataObjectVM> ConvertToDataObjectVM(this List<FC02VM> list)
        {
            return list.Select(s => new DataObjectVM { Type = (DataRetrievalLevel)s.Type, TypeId = s.TypeId, ValueDateTime = s.ValueDateTime, Timestamp = s.ValueDateTime.ConvertToTimestamp(), Value = s.ValueOut }).ToList();
        }

        public static List<DataObjectVM> ConvertToDataObjectVM(this List<GPS01VM> list)
        {
            return list.Select(s => new DataObjectVM { Type = (DataRetrievalLevel)s.Type, TypeId = s.TypeId, GroupName = s.ControllerSerial, ValueDateTime = s.ValueDateTime, Timestamp = s.ValueDateTime.ConvertToTimestamp(), Value = s.Lat }).ToList();
        }

        public static List<DataObjectVM> ConvertToDataObjectVM(this List<GPS02VM> list)
        {
            return list.Select(s => new DataObjectVM { Type = (DataRetrievalLevel)s.Type, TypeId = s.TypeId, GroupName = s.ControllerSerial, ValueDateTime = s.ValueDateTime, Timestamp = s.ValueDateTime.ConvertToTimestamp(), Value = s.Long }).ToList();
        }

        /// <summary>
        /// A VR total has no level, id or time: only its value.
        /// </summary>
        public static List<DataObjectVM> ConvertToDataObjectVM(this List<VRVM> list)
        {
            return list.Select(s => new DataObjectVM { Value = s.Value }).ToList();
        }
    }
}
