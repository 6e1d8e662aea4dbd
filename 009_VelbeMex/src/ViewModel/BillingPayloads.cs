using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
	/// <summary>
	/// Base payload that identifies a company on a server.
	/// </summary>
	public class SubcriptionPlanPayload
	{
		/// <summary>
		/// where this subscription comes from
		/// </summary>
		public string ServerGuid { get; set; }

		/// <summary>
		/// Company Id to which subscriptions belongs
		/// </summary>
		public long CompanyId { get; set; }
	}

	/// <summary>
	/// Creates a subscription plan from a site plan on the server named by ServerGuid.
	/// </summary>
	public class AddSubcriptionPlanPayload: SubcriptionPlanPayload
	{
		public string SubscriptionPlanName { get; set; }

		/// <summary>
		/// Id of the siteplan from the server id specified above in ServerGuid property
		/// </summary>
		public long BasePlanId { get; set; }
	}

	/// <summary>
	/// Subscribes the company to the plan with this id.
	/// </summary>
	public class SubscribeSubcriptionPlanPayload: SubcriptionPlanPayload
	{
		public long SubscriptionPlanId { get; set; }
	}

	/// <summary>
	/// Unsubscribes the company from the plan with this id.
	/// </summary>
	public class UnsubscribeSubcriptionPlanPayload : SubcriptionPlanPayload
	{
		public long SubscriptionPlanId { get; set; }
	}

	/// <summary>
	/// Payment sent by a server for a company.
	/// </summary>
	public class PaymentPayload
	{
		/// <summary>
		/// to say who post this for what server
		/// </summary>
		public string ServerGuid { get; set; }

		/// <summary>
		/// Company the payment belongs to.
		/// </summary>
		public long CompanyId { get; set; }

		/// <summary>
		/// to which department/branch
		/// </summary>
		public long FinancialEntityId { get; set; }

		/// <summary>
		/// Payment amount
		/// </summary>
		public decimal Amount { get; set; }

		/// <summary>
		/// from eg paypal reference
		/// </summary>
		public string TransactionNumber { get; set; }

		/// <summary>
		/// eg sent to sage or not, or sage type eg new, change, renewal
		/// </summary>
		public SageType SageType { get; set; }
	}

	/// <summary>
	/// Adds nothing; it names the add-payment request.
	/// </summary>
	public class AddPaymentPayload : PaymentPayload
	{
	}
}
