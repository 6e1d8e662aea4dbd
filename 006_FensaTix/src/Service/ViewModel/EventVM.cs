/*
 * A named event with start and end timestamps.
 */
using System;

namespace Service.ViewModel
{
    public class EventVM
    {
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
