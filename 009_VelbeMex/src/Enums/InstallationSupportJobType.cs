/*
 * Installation support job kinds: three engineer call types and a full installation.
 */
namespace VelbeMex.Enums
{
    public enum InstallationSupportJobType
    {
        EngineerCallOutSwapDevices = 1,
        EngineerCallIssueDiagnosis = 2,
        EngineerCallOutOthers = 3,
        FullInstallation = 4
    }
}
