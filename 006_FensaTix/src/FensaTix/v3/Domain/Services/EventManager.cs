/*
 * Each method works on one repository. Creates build a new entity from the view model, while
 * updates and deletes first load the row by id and throw when it is missing. Every method returns
 * the entity it wrote or deleted, not a view model.
 */
using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using Service.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// Events and event types: create, update and delete. Each call gives back the row it wrote; an unknown Id is
    /// refused.
    /// </summary>
    public class EventManager
    {
        private readonly EventTypesRepository _eventTypesRepository;
        private readonly EventsRepository _eventsRepository;

        /// <summary>
        /// Each manager instance gets its own pair of repositories.
        /// </summary>
        public EventManager()
        {
            _eventTypesRepository = new EventTypesRepository();
            _eventsRepository = new EventsRepository();
        }

        public object CreateEventType(EventTypeVM eventTypeVM)
        {
            var eventType = new EventTypes { Name = eventTypeVM.Name };
            _eventTypesRepository.Create(eventType);
            return eventType;
        }

        public object UpdateEventType(long id, EventTypeVM eventTypeVM)
        {
            var eventType = _eventTypesRepository.GetOne(e => e.Id == id) ?? throw new Exception($"Event type {id} not found.");
            // Only Name is copied, and a null name in the request is written as it is.
            eventType.Name = eventTypeVM.Name;
            _eventTypesRepository.Update(eventType);
            return eventType;
        }

        public object DeleteEventType(long id)
        {
            var eventType = _eventTypesRepository.GetOne(e => e.Id == id) ?? throw new Exception($"Event type {id} not found.");
            _eventTypesRepository.Delete(eventType);
            return eventType;
        }

        public object CreateEvent(EventVM eventVM)
        {
            var @event = new Events { Name = eventVM.Name, StartDate = eventVM.StartDate, EndDate = eventVM.EndDate };
            _eventsRepository.Create(@event);
            return @event;
        }

        public object UpdateEvent(long id, EventVM eventVM)
        {
            var @event = _eventsRepository.GetOne(e => e.Id == id) ?? throw new Exception($"Event {id} not found.");
            // All three fields are overwritten from the request, so fields left unset in the view
            // model replace the stored values with their defaults.
            @event.Name = eventVM.Name;
            @event.StartDate = eventVM.StartDate;
            @event.EndDate = eventVM.EndDate;
            _eventsRepository.Update(@event);
            return @event;
        }

        public object DeleteEvent(long id)
        {
            var @event = _eventsRepository.GetOne(e => e.Id == id) ?? throw new Exception($"Event {id} not found.");
            _eventsRepository.Delete(@event);
            // The deleted entity is still returned, so the caller sees its last values.
            return @event;
        }
    }
}
