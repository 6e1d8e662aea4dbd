using System;

namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// A bus: a site of the company (its code and name), as the bus counting data reads it.
    /// </summary>
    public class BusVM
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string BusCode { get; set; }
        public string BusName { get; set; }
        public string Timezone { get; set; }
    }

    /// <summary>
    /// A station of the company's bus routes.
    /// </summary>
    public class BusStationVM
    {
        public long CompanyId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A trip run on a route on a date.
    /// </summary>
    public class BusTripVM
    {
        public Guid BusRouteId { get; set; }
        public DateTime Date { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A bus route of a company.
    /// </summary>
    public class BusRouteVM
    {
        public long CompanyId { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// The bus (device serial) that runs a trip on a date.
    /// </summary>
    public class BusBusTripLinkVM
    {
        public Guid BusTripId { get; set; }
        public string Serial { get; set; }
        public DateTime Date { get; set; }
    }
}
