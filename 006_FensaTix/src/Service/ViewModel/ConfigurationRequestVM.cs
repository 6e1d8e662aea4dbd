#region USING
using FensaTix.TORTELIOEnum;
#endregion

namespace Service.ViewModel
{
    /// <summary>
    /// A generic ViewModel for all configuration requests.
    /// </summary>
    public class ConfigurationRequestVM : LogBaseVM
    {
        /// <summary>
        /// The various  types of configuration requests.
        /// </summary>
        public ConfigurationRequestType RequestType { get; set; }
    }
}
