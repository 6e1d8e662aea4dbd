/*
 * Exposes create, update and delete endpoints for buses, bus stations, bus trips, bus routes and
 * bus-to-trip links, all anonymous and all delegating to a single BusManager. POST creates from a
 * JSON body, PUT updates the record named by the route id, and DELETE removes by route id alone.
 * Buses are keyed by a long id, while the other four kinds use Guid ids. Every action catches any
 * exception and returns a 400 with the message text. Bus and bus-trip actions return the manager's
 * result; station, route and link actions return an empty 200.
 */
using System;
using FensaTix.v3.Domain.Services;
using FensaTix.DomainObject.ViewModel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.v3.Controllers
{
    /// <summary>
    /// Each ActionName is substituted for [action] before the template is parsed, so braces such as
    /// {BusId} become real route parameters. For example, DELETE api/v3/Bus/42 binds BusId = 42.
    /// </summary>
    [Route("api/v3/[action]")]
    [ApiController]
    public class BusController : ControllerBase
    {
        /// <summary>
        /// Set once in the constructor and shared by every action of this controller instance.
        /// </summary>
        readonly BusManager _v3BusManager;

        public BusController()
        {            
            _v3BusManager = new BusManager();
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("Bus")]
        public IActionResult CreateBus([FromBody]BusVM busVM)
        {
            try
            {
                return Ok(_v3BusManager.CreateBus(busVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }


        /// <summary>
        /// The {BusId} segment has no type constraint, so a request to Bus/abc still reaches this
        /// action. The long fails to bind, and [ApiController] answers with a 400 before DeleteBus
        /// runs.
        /// </summary>
        [AllowAnonymous]
        [HttpDelete]
        [ActionName("Bus/{BusId}")]
        public IActionResult DeleteBus([FromRoute]long BusId)
        {
            try
            {
                return Ok(_v3BusManager.DeleteBus(BusId));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPut]
        [ActionName("Bus/{BusId}")]
        public IActionResult UpdateBus([FromRoute]long BusId, [FromBody]BusVM busVM)
        {
            try
            {
                // The route id overwrites any Id in the body. For example, PUT Bus/7 with a body
                // Id of 9 updates bus 7.
                busVM.Id = BusId;
                return Ok(_v3BusManager.UpdateBus(busVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("BusStation")]
        public IActionResult CreateBusStation([FromBody]BusStationVM busStationVM)
        {
            try
            {
                // Stations, routes and links are created without returning anything, so these
                // POSTs give the caller no new id.
                _v3BusManager.CreateBusStation(busStationVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpDelete]
        [ActionName("BusStation/{BusStationId}")]
        public IActionResult DeleteBusStation([FromRoute]Guid BusStationId)
        {
            try
            {
                _v3BusManager.DeleteBusStation(BusStationId);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPut]
        [ActionName("BusStation/{BusStationId}")]
        public IActionResult UpdateBusStation([FromRoute]Guid BusStationId, [FromBody]BusStationVM busStationVM)
        {
            try
            {
                // The route Guid and the body are handed to the manager as separate arguments;
                // unlike UpdateBus, the body is not altered here.
                _v3BusManager.UpdateBusStation(BusStationId, busStationVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("BusTrip")]
        public IActionResult CreateBusTrip([FromBody]BusTripVM busTripVM)
        {
            try
            {
                // Whatever the manager returns for the new trip is sent back as the 200 body.
                return Ok(_v3BusManager.CreateBusTrip(busTripVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpDelete]
        [ActionName("BusTrip/{BusTripId}")]
        public IActionResult DeleteBusTrip([FromRoute]Guid BusTripId)
        {
            try
            {
                // A Guid route segment that does not parse fails binding and gets an automatic 400
                // before this line.
                return Ok(_v3BusManager.DeleteBusTrip(BusTripId));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPut]
        [ActionName("BusTrip/{BusTripId}")]
        public IActionResult UpdateBusTrip([FromRoute]Guid BusTripId, [FromBody]BusTripVM busTripVM)
        {
            try
            {
                // As with stations, the trip id travels beside the body rather than inside it.
                return Ok(_v3BusManager.UpdateBusTrip(BusTripId, busTripVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("BusRoute")]
        public IActionResult CreateBusRoute([FromBody]BusRouteVM busRouteVM)
        {
            try
            {
                _v3BusManager.CreateBusRoute(busRouteVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpDelete]
        [ActionName("BusRoute/{BusRouteId}")]
        public IActionResult DeleteBusRoute([FromRoute]Guid BusRouteId)
        {
            try
            {
                // Returns an empty 200 once the manager call completes without throwing.
                _v3BusManager.DeleteBusRoute(BusRouteId);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPut]
        [ActionName("BusRoute/{BusRouteId}")]
        public IActionResult UpdateBusRoute([FromRoute]Guid BusRouteId, [FromBody]BusRouteVM busRouteVM)
        {
            try
            {
                _v3BusManager.UpdateBusRoute(BusRouteId, busRouteVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// The URL segment is BusTripLink, so clients call api/v3/BusTripLink even though the
        /// method and view model speak of bus-to-trip links.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [ActionName("BusTripLink")]
        public IActionResult CreateBusBusTripLink([FromBody]BusBusTripLinkVM busBusTripLinkVM)
        {
            try
            {
                _v3BusManager.CreateBusBusTripLink(busBusTripLinkVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpDelete]
        [ActionName("BusTripLink/{BusTripLinkId}")]
        public IActionResult DeleteBusBusTripLink([FromRoute]Guid BusTripLinkId)
        {
            try
            {
                _v3BusManager.DeleteBusBusTripLink(BusTripLinkId);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPut]
        [ActionName("BusTripLink/{BusTripLinkId}")]
        public IActionResult UpdateBusBusTripLink([FromRoute]Guid BusTripLinkId, [FromBody]BusBusTripLinkVM busBusTripLinkVM)
        {
            try
            {
                // The link id from the route and the body go to the manager together; the body is
                // not changed here.
                _v3BusManager.UpdateBusBusTripLink(BusTripLinkId,busBusTripLinkVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
