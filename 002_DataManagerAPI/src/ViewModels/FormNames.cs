namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// Entity sets of the rccp_odi route that the Odata gateway names by this enum.
    /// </summary>
    public enum FormNames
    {
        AreaAppPermissions,
        AreaGroupingConfigurations,
        EslAreaSpaceLinks,
        Locations,
        PublicHolidayConfigurations,
        PublicHolidayLinks,
    }

    /// <summary>
    /// The AccessToken role that sees every company's rows.
    /// </summary>
    public enum Roles
    {
        superadmin,
    }

    /// <summary>
    /// Request headers that carry the caller's token.
    /// </summary>
    public enum ParameterNames
    {
        AccessToken,
        AToken,
    }
}
