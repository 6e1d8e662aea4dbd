/*
 * Base payload naming a company on a server; the three derived payloads add nothing and differ
 * only by type.
 */
namespace VelbeMex.ViewModel
{
    /// <summary>
    /// for payload
    /// </summary>
    public class CompanyBillingAccount
    {
		public string ServerGuid { get; set; }

		public long CompanyId { get; set; }

	}

	public class CompanyAccountPayload : CompanyBillingAccount 
	{
	}

	public class CompanySupportContractSubscriptionPayload : CompanyBillingAccount
	{
	}

	public class CompanySupportServicePlanPayload : CompanyBillingAccount
	{
	}
}
