using System;

namespace DataManagerAPI.Databases.DataManager
{
    /// <summary>
    /// A command sent to a site's devices: the request posted, its answer and the counting data it gave back.
    /// </summary>
    public partial class SiteDeviceCommandTransaction
    {
        public string ReqUrl { get; set; }
        public string ReqBody { get; set; }
        public string ResBody { get; set; }
        public string CountingData { get; set; }
        public int TryCount { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public DateTime InsDate { get; set; }
        public string InsUser { get; set; }
    }
}
