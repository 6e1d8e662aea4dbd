/*
 * Enumerates six entity kinds numbered 1 to 6; zero matches none.
 */
namespace DataManagerAPI.ViewModels
{
    public enum TBType
    {
        Company = 1,
        Site = 2,
        Area = 3,
        Device = 4,
        Location = 5,
        FloorPlan = 6
    }
}
