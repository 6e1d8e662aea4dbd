/*
 * Log record of a configuration request, tagged with its enum request type.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class ConfigurationRequestVM : LogBaseVM
    {
        public ConfigurationRequestType RequestType { get; set; }
    }
}
