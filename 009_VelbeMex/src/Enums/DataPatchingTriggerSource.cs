/*
 * Whether data patching ran automatically or manually. AutoPatching is 0, the default.
 */
namespace VelbeMex.Enums
{ 
    public enum DataPatchingTriggerSource
    {
        AutoPatching = 0,
        ManualPatching = 1,
    }
}
