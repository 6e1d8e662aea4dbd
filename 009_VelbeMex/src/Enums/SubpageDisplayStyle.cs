/*
 * How subpages are shown: Default is 0, Grid 1 and Dropdown 2.
 */
namespace VelbeMex.Enums
{ 
    public enum SubpageDisplayStyle
    {
        Default = 0,
        Grid = 1,
        Dropdown = 2,
    }
}
