namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The JSON of the AirflowDetails system setting; no caller reads its members yet.
    /// </summary>
    public class UrlAccessVM
    {
    }

    /// <summary>
    /// The JSON of the PulsarServerAddress system setting.
    /// </summary>
    public class PulsarServerAddress
    {
        public BackendServerChannel BackendServerChannel { get; set; }
    }

    public class BackendServerChannel
    {
        public PulsarInterface PulsarInterface { get; set; }
    }

    public class PulsarInterface
    {
        public bool NeedSecure { get; set; }
        public string HostAddress { get; set; }
        public int Port { get; set; }
    }
}
