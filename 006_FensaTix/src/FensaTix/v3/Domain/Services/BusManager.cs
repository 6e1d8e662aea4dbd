/*
 * Creates, updates and deletes buses, bus stations, routes, trips and the links that tie a serial
 * to a trip on a date, each through its own repository. A bus is stored as a site row of the
 * company. Deleting a bus, route or trip sets IsDeleted and keeps the row, while stations and trip
 * links are removed outright. The private getters find only rows not marked deleted and throw when
 * none is found. They guard every update and delete of those entities, and they check that a
 * trip's route or a link's trip exists before anything is written.
 */
using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Repository;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The buses (sites of the company, Ffbranches), the stations, routes and trips they run, and which bus runs a
    /// trip on a date. Routes and trips are deleted by marking them; stations and trip links are removed.
    /// </summary>
    public class BusManager
    {
        /// <summary>
        /// Each repository is created with the manager and serves one table for all of its methods.
        /// </summary>
        private readonly FfBranchRepository _branchRepository = new FfBranchRepository();
        private readonly BusStationsRepository _busStationsRepository = new BusStationsRepository();
        private readonly BusTripsRepository _busTripsRepository = new BusTripsRepository();
        private readonly BusRoutesRepository _busRoutesRepository = new BusRoutesRepository();
        private readonly BusBusTripLinkRepository _busBusTripLinkRepository = new BusBusTripLinkRepository();

        /// <summary>
        /// Adds the bus as a site of the company and gives back its id.
        /// </summary>
        public object CreateBus(BusVM busVM)
        {
            // Only company, code, name and timezone are set on the new site row.
            var bus = new Ffbranches
            {
                CompanyId = busVM.CompanyId,
                BranchCode = busVM.BusCode,
                BranchName = busVM.BusName,
                Timezone = busVM.Timezone
            };
            _branchRepository.Create(bus);
            return bus.Id;
        }

        public object DeleteBus(long busId)
        {
            Ffbranches bus = GetBus(busId);
            // Buses are marked rather than removed, so GetBus stops finding them while the row
            // stays.
            bus.IsDeleted = true;
            _branchRepository.Update(bus);
            return busId;
        }

        public object UpdateBus(BusVM busVM)
        {
            Ffbranches bus = GetBus(busVM.Id);
            bus.BranchCode = busVM.BusCode;
            bus.BranchName = busVM.BusName;
            // CompanyId is not changed here; a bus keeps the company it was created under.
            bus.Timezone = busVM.Timezone;
            _branchRepository.Update(bus);
            return bus.Id;
        }

        public void CreateBusStation(BusStationVM busStationVM)
        {
            // Station ids are new GUIDs made here, not by the store.
            _busStationsRepository.Create(new BusStations { Id = Guid.NewGuid(), CompanyId = busStationVM.CompanyId, Name = busStationVM.Name });
        }

        public void UpdateBusStation(Guid busStationId, BusStationVM busStationVM)
        {
            // Stations have no deleted mark to filter on, so any stored station is found.
            BusStations station = _busStationsRepository.GetOne(w => w.Id == busStationId) ?? throw new Exception("Bus station not found");
            station.CompanyId = busStationVM.CompanyId;
            station.Name = busStationVM.Name;
            _busStationsRepository.Update(station);
        }

        public void DeleteBusStation(Guid busStationId)
        {
            _busStationsRepository.Delete(_busStationsRepository.GetOne(w => w.Id == busStationId) ?? throw new Exception("Bus station not found"));
        }

        /// <summary>
        /// Adds a trip on a route that is not deleted and gives back its id.
        /// </summary>
        public object CreateBusTrip(BusTripVM busTripVM)
        {
            // Called only to throw when the route is missing or marked deleted.
            GetBusRoute(busTripVM.BusRouteId);
            var trip = new BusTrips { Id = Guid.NewGuid(), BusRouteId = busTripVM.BusRouteId, Date = busTripVM.Date, IsActive = busTripVM.IsActive };
            _busTripsRepository.Create(trip);
            return trip.Id;
        }

        public object DeleteBusTrip(Guid busTripId)
        {
            BusTrips trip = GetBusTrip(busTripId);
            // On trips and routes IsDeleted is an integer flag (1 deleted, 0 live), while on buses
            // it is a bool.
            trip.IsDeleted = 1;
            _busTripsRepository.Update(trip);
            return busTripId;
        }

        public object UpdateBusTrip(Guid busTripId, BusTripVM busTripVM)
        {
            BusTrips trip = GetBusTrip(busTripId);
            // The new route is checked before any field of the trip changes.
            GetBusRoute(busTripVM.BusRouteId);
            trip.BusRouteId = busTripVM.BusRouteId;
            trip.Date = busTripVM.Date;
            trip.IsActive = busTripVM.IsActive;
            _busTripsRepository.Update(trip);
            return busTripId;
        }

        public void CreateBusRoute(BusRouteVM busRouteVM)
        {
            _busRoutesRepository.Create(new BusRoutes { Id = Guid.NewGuid(), CompanyId = busRouteVM.CompanyId, IsActive = busRouteVM.IsActive });
        }

        public void UpdateBusRoute(Guid busRouteId, BusRouteVM busRouteVM)
        {
            BusRoutes route = GetBusRoute(busRouteId);
            route.CompanyId = busRouteVM.CompanyId;
            route.IsActive = busRouteVM.IsActive;
            _busRoutesRepository.Update(route);
        }

        public void DeleteBusRoute(Guid busRouteId)
        {
            BusRoutes route = GetBusRoute(busRouteId);
            route.IsDeleted = 1;
            _busRoutesRepository.Update(route);
        }

        public void CreateBusBusTripLink(BusBusTripLinkVM busBusTripLinkVM)
        {
            // A link can only be made to a trip that exists and is not marked deleted; the serial
            // and date are stored as given.
            GetBusTrip(busBusTripLinkVM.BusTripId);
            _busBusTripLinkRepository.Create(new BusBusTripLink
            {
                Id = Guid.NewGuid(),
                BusTripId = busBusTripLinkVM.BusTripId,
                Serial = busBusTripLinkVM.Serial,
                Date = busBusTripLinkVM.Date
            });
        }

        public void UpdateBusBusTripLink(Guid busTripLinkId, BusBusTripLinkVM busBusTripLinkVM)
        {
            BusBusTripLink link = _busBusTripLinkRepository.GetOne(w => w.Id == busTripLinkId) ?? throw new Exception("Bus trip link not found");
            // Both the link and the trip it will point to must exist before any field is changed.
            GetBusTrip(busBusTripLinkVM.BusTripId);
            link.BusTripId = busBusTripLinkVM.BusTripId;
            link.Serial = busBusTripLinkVM.Serial;
            link.Date = busBusTripLinkVM.Date;
            _busBusTripLinkRepository.Update(link);
        }

        public void DeleteBusBusTripLink(Guid busTripLinkId)
        {
            _busBusTripLinkRepository.Delete(_busBusTripLinkRepository.GetOne(w => w.Id == busTripLinkId) ?? throw new Exception("Bus trip link not found"));
        }

        private Ffbranches GetBus(long busId)
        {
            return _branchRepository.GetOne(w => w.Id == busId && !w.IsDeleted) ?? throw new Exception("Bus not found");
        }

        private BusRoutes GetBusRoute(Guid busRouteId)
        {
            // A route counts as live when IsDeleted is 0. IsActive is not part of the check, so a
            // route marked inactive can still take trips.
            return _busRoutesRepository.GetOne(w => w.Id == busRouteId && w.IsDeleted == 0) ?? throw new Exception("Bus route not found");
        }

        private BusTrips GetBusTrip(Guid busTripId)
        {
            return _busTripsRepository.GetOne(w => w.Id == busTripId && w.IsDeleted == 0) ?? throw new Exception("Bus trip not found");
        }
    }
}
