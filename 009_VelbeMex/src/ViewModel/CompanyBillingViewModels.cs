/*
 * Billing request and record shapes. BillingAccounting is one company's billing account with
 * balance, currency, tax and cycle data; the Generate types are requests keyed by a string billing
 * account id, with GenerateTransactionVM extending the payment request; QuotationCreationVM comes
 * with preset defaults.
 */
using System;
using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
	public class BillingAccounting
	{
		public string Id { get; set; }
		public string ServerGuid { get; set; }
		public Int64 CompanyId { get; set; }
		public string CompanyName { get; set; }
		/// <summary>
		/// Balance and rates are double, unlike the decimal Amount in PaymentPayload.
		/// </summary>
		public double AccountBalance { get; set; }
		/// <summary>
		/// Active state is held as text, not as a bool.
		/// </summary>
		public string IsActive { get; set; }
		public DateTime ActivationDate { get; set; }
		public string BillingCycle { get; set; }
		public string PaymentMode { get; set; }
		public string FinancialYearID { get; set; }
		public DateTime NextBillingDate { get; set; }
		public string Currency { get; set; }
		public string TaxCode { get; set; }
		public long FinancialEntityId { get; set; }
		public string FinancialEntityName { get; set; }
		public double TaxRate { get; set; }
		public double CurrencyRate { get; set; }
		public string SageReferenceId { get; set; }

		public long OdooPartnerId { get; set; }

		public bool IsParent { get; set; }
		public long ResellerId { get; set; }
		public DateTime LastStatementDate { get; set; }  
	}

	public class OdooPricingSettingVM
	{
		public string PartnerName { get; set; }
		public string SageAccountRef { get; set; }
		public long OdooPartnerId { get; set; }
		public long ProductTemplateId { get; set; }
		public string ProductTemplateName { get; set; }
		public long ProductId { get; set; }
		public string ProductName { get; set; }
		/// <summary>
		/// Each pricing row carries both the normal and the reseller price.
		/// </summary>
		public double NormalPrice { get; set; }
		public double ResellerPrice { get; set; }
		public string CurrencyName { get; set; }
		public string PrefixNumber { get; set; }
	}

	public class BillingUpdateVM
	{
		public string BillingCycle { get; set; }
		public string PaymentMode { get; set; }
	}

	public class GenerateBillingSummaryVM
	{
		public string billingAccountId { get; set; }
		public DateTime startDate { get; set; }
		public DateTime endDate { get; set; }

		/// <summary>
		/// An int rather than a bool, so any integer passes through.
		/// </summary>
		public int isActual { get; set; }
	}

	public class GeneratePaymentVM
	{
		public string billingAccountId { get; set; }
		public double PaymentAmount { get; set; }
		public string Reference { get; set; }

	}

	/// <summary>
	/// Adds a transaction type and description to the inherited billingAccountId, PaymentAmount and
	/// Reference.
	/// </summary>
	public class GenerateTransactionVM : GeneratePaymentVM
    {
		public TransactionType transactionType { get; set; }
		public string Description { get; set; }
	}

	public class GenerateStatementVM
	{
		public string billingAccountId { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
	}

	/// <summary>
	/// Purchase record linking a reference, a company serial and a purchase date to a partner id.
	/// </summary>
	public class OdooSagePurchasedVM 
	{
		public string SageReferenceId { get; set; } //01157
		public string CompanySerial { get; set; } //123456
		public DateTime PurchaseDate { get; set; } //20210801
		public long OdooPartnerId { get; set; } = 0; // 0

	}

	/// <summary>
	/// A new instance already holds zero ids and amount, an empty statement id and the action text
	/// below.
	/// </summary>
	public class QuotationCreationVM
    {
		//odoo userid (32= admin)
		public long user_id { get; set; } = 0;

		//odoo partner id
		public long partner_id { get; set; } = 0;

		//payment amount
		public double payment_amount { get; set; } = 0;

		//statement id
		public string statement_id { get; set; } = "";

		/// <summary>
		/// Sent as is unless the caller assigns another action.
		/// </summary>
		public string x_action { get; set; } = "Billing Account Top Up";
	}
}
