/*
 * Extends LogBaseVM with one added value, a device serial string.
 */
#region USING
using FensaTix.TORTELIOEnum;
#endregion
namespace Service.ViewModel
{
    public class DeviceActionVM : LogBaseVM
    {
        public string DeviceSerial { get; set; }
    }
}
