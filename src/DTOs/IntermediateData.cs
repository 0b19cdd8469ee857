/*
 * A bag of settable properties with no checks. Header values are strings, sums are decimals, the
 * order's discounts are a raw JToken, and the items and modifiers are lists of the
 * ViewOrderHistory DTO types.
 */
using System.Collections.Generic;
using LormeDor.Plugins.Front.Ixvania.WPFs.ViewOrderHistory.DTOs;
using Newtonsoft.Json.Linq;

namespace LormeDor.Plugins.Front.Ixvania.DTOs
{
	/// <summary>
	/// One order collapsed from its report rows, ready for printing.
	/// </summary>
	public class IntermediateData
	{
		public string UniqOrderId { get; set; }
		public string DeliveryCustomerPhone { get; set; }
		public string DeliveryCustomerName { get; set; }
		public string PrechequeTime { get; set; }
		public int OrderNumber { get; set; }
		public string DeliveryAdress { get; set; }
		public string Cashier { get; set; }
		public string CashRegisterName { get; set; }
		public decimal DiscountSum { get; set; }
		public decimal DishDiscountSumInt { get; set; }
		public decimal VATSum { get; set; }
		public string IsDelivery { get; set; }
		/// <summary>
		/// Kept as an unparsed JToken, so whoever reads it must check its shape; it stays null
		/// until assigned.
		/// </summary>
		public JToken OrderDiscounts { get; set; }
		/// <summary>
		/// Items and Modifiers have no initializer, so they are null, not empty, until set.
		/// </summary>
		public List<Item> Items { get; set; }
		public List<Modifier> Modifiers { get; set; }
	}
}
