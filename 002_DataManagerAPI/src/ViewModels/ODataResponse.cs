using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The body of an OData collection answer: its rows and, when $count was asked, @odata.count.
    /// </summary>
    public class ODataResponse<T>
    {
        public List<T> value { get; set; }
        public long count { get; set; }
    }
}
