/*
 * Log record of a payment, mirroring PaymentPayload's fields but with SageType as a long and added
 * transaction status and action.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    public class PaymentActivityVM : LogBaseVM
    {
        public string Serverguid { get; set; }
        public long CompanyId { get; set; }
        public long FinancialEntityId { get; set; }
        public decimal Amount { get; set; }
        public string TransactionNumber { get; set; }
        public string TransactionStatus { get; set; }
        public long SageType { get; set; }
        public string Message { get; set; }
        public long PaymentAction { get; set; }
    }
}
