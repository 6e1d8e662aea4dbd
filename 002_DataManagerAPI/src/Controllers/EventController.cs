/*
 * Exposes create, update and delete endpoints for event types and events, each a thin wrapper that
 * hands the route Id and JSON body to one EventManager and returns its result as 200 OK. The
 * manager is the only state and is built in the constructor, not injected. Every action turns any
 * exception into a 400 whose body is just the exception message, so these handlers never answer
 * with a 500 of their own.
 */
using VelbeMex.ViewModel;
using Service.ViewModel;
using DataManagerAPI.Service;
using FensaTix.v3.Domain.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;

namespace DataManagerAPI.Controllers
{
    /// <summary>
    /// The [action] token is replaced by each ActionName, so for example UpdateEventType answers
    /// PUT api/v3/Event/EventType/{Id} and CreateEvent answers POST api/v3/Event.
    /// </summary>
    [AllowAnonymous]
    [ApiController]
    [Route("api/v3/[action]")]
    
    public class EventController : ControllerBase
    {
        private FensaTix.v3.Domain.Services.EventManager _eventManager;
        public EventController()
        {
            // ASP.NET Core builds a new controller per request by default, so each request gets
            // its own EventManager instance.
            _eventManager = new EventManager();
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("Event/EventType")]
        public IActionResult CreateEventType( [FromBody] EventTypeVM eventTypeVM)
        {
            try
            {
                return Ok(_eventManager.CreateEventType(eventTypeVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPut]
        [ActionName("Event/EventType/{Id}")]
        public IActionResult UpdateEventType([FromRoute] long Id, [FromBody] EventTypeVM eventTypeVM)
        {
            try
            {
                // Id comes only from the route and is passed next to the body; the manager's
                // return value becomes the 200 body.
                return Ok(_eventManager.UpdateEventType(Id, eventTypeVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpDelete]
        [ActionName("Event/EventType/{Id}")]
        public IActionResult DeleteEventType([FromRoute] long Id)
        {
            try
            {
                return Ok(_eventManager.DeleteEventType(Id));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPost]
        [ActionName("Event")]
        public IActionResult CreateEvent([FromBody] EventVM eventVM)
        {
            try
            {
                return Ok(_eventManager.CreateEvent(eventVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpPut]
        [ActionName("Event/{Id}")]
        public IActionResult UpdateEvent([FromRoute] long Id, [FromBody] EventVM eventVM)
        {
            try
            {
                return Ok(_eventManager.UpdateEvent(Id, eventVM));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous]
        [HttpDelete]
        [ActionName("Event/{Id}")]
        public IActionResult DeleteEvent([FromRoute] long Id)
        {
            try
            {
                return Ok(_eventManager.DeleteEvent(Id));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
