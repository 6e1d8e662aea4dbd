namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The JSON of the AirflowDetails system setting: the Airflow address (ending in "/") and its sign-in.
    /// </summary>
    public class UrlAccessVM
    {
        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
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
