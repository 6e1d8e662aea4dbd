namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The PulsarServerAddress setting as the central server gives it.
    /// </summary>
    public class PulsarServerIPVM : PulsarServerAddress
    {
    }
}
