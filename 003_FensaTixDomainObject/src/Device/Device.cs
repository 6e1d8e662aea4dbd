namespace FensaTix.DomainObject.Device
{
    /// <summary>
    /// A device known by its company serial (the CompanySerial of its Ffcameras row).
    /// </summary>
    public partial class Device
    {
        public string Serial { get; set; }
    }
}
