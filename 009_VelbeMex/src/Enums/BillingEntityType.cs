/*
 * Three billing entity kinds, Company, BillingAddress and Device, valued 1 to 3.
 */
namespace VelbeMex.Enums
{
    public enum BillingEntityType
    {
        Company = 1,
        BillingAddress = 2,
        Device = 3,
    }
}
