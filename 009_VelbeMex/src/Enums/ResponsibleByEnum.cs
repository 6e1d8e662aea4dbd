/*
 * Who is responsible: end customer, service provider or vendor, valued 1 to 3, each with a display
 * text.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum ResponsibleByEnum
    {
        [Description("End Customer")]
        EndCustomer = 1,

        [Description("Service Provider")]
        ServiceProvider = 2,

        [Description("Vendor")]
        Vendor = 3,
    }
}
