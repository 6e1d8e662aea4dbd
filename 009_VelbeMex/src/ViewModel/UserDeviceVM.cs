namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A mobile device of a user, which push notifications reach.
    /// </summary>
    public class UserDeviceVM
    {
        public string EmailAddress { get; set; }
        public string DeviceId { get; set; }
        public string MobileAppId { get; set; }
    }
}
