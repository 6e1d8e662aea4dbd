namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A row of the invoicing workspace cube: what is still to be invoiced and the sales order, if any.
    /// </summary>
    public class Statement
    {
        public string SalesOrderName { get; set; }
        public double ToInvoiceUntaxedAmount { get; set; }
    }

    /// <summary>
    /// A statement with the invoicing status worked out from it.
    /// </summary>
    public class StatementExtended : Statement
    {
        public string Status { get; set; }
    }
}
