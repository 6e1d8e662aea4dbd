// Stand-in for DevExtreme.AspNet.Data / DevExtreme.AspNet.Mvc (not served here): the load options of a data grid
// request, with the member the code uses (Filter, the grid's filter expression as nested lists).
using System.Collections;

namespace DevExtreme.AspNet.Data
{
}

namespace DevExtreme.AspNet.Mvc
{
    public class DataSourceLoadOptions
    {
        public IList Filter { get; set; }
    }
}
