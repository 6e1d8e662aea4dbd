namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// A component as the production line names it: its serial and its component name in the bill of materials.
    /// </summary>
    public class ComponentVM
    {
        public string ComponentSerial { get; set; }
        public string ComponentName { get; set; }
    }
}
