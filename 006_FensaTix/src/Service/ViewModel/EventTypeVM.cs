/*
 * Names an event type with a single string.
 */
namespace Service.ViewModel
{
    public class EventTypeVM
    {
        public string Name { get; set; }
    }
}
