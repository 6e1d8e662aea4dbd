/*
 * Request to add Quantity credits of one type to a billing entity, named by entity type and string
 * id.
 */
using VelbeMex.Enums;
using System;

namespace VelbeMex.ViewModel
{
	public class AddCreditVM
	{
		public CreditType Type { get; set; }

		public int Quantity { get; set; }

		public BillingEntityType EntityType { get; set; }
		
		public string EntityTypeId { get; set; }

	}
}
