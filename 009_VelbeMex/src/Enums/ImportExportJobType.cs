/*
 * Whether a job imports or exports. ImportJob is 0, so it is the default.
 */
namespace VelbeMex.Enums
{
    public enum ImportExportJobType
    {
        ImportJob = 0,
        ExportJob = 1,
    }
}
