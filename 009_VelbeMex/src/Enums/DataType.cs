namespace VelbeMex.Enums
{
    /// <summary>
    /// Values start at 2; 1 is not a member of this type.
    /// </summary>
    public enum DataType
    {
        SalesData = 2,
        CompanyData = 3,
    }
}
