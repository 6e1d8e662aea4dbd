/*
 * Base contract for metric data objects: callers run pullData with a payload and token, then read
 * the mapped result from GetData.
 */
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.DataObject
{
    public abstract class DataObjectInterface
    {
        public abstract void pullData(ObjectPayload payload, AccessToken token);
        public abstract object GetData();

        public abstract MetricGroup? MetricGrouping { get; }

        
        public FlatDataInterface TranslateDataIntoFlatData()
        {
            return null;
        }
    }
}
