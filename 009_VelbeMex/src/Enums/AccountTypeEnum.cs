namespace VelbeMex.Enums
{
    /// <summary>
    /// What a billing account bills: the sites of a financial entity (Branch) or the companies of a reseller (Company).
    /// </summary>
    public enum AccountTypeEnum
    {
        Branch = 1,
        Company = 2,
    }
}
