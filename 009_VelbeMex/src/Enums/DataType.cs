namespace VelbeMex.Enums
{
    /// <summary>
    /// The kinds of data a file brings in.
    /// </summary>
    public enum DataType
    {
        SiteInOutData = 1,
        SalesData = 2,
        CompanyData = 3,
    }
}
