/*
 * Request to consume credit CreditId for one billing entity.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
	public class ConsumeCreditVM 
	{
        public long CreditId { get; set; }

        public BillingEntityType EntityType { get; set; }

        public string EntityTypeId { get; set; }
    }
}
