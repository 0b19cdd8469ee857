using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LormeDor.Plugins.Front.Ixvania.DTOs
{
	/// <summary>
	/// OLAP report response: one entry per group of row fields.
	/// </summary>
	public class OLAPResponse
	{
		[JsonProperty("data")]
		public List<OrderResult> Data { get; set; }
	}

	/// <summary>
	/// One row of the sales report; the JSON names are the report's field names.
	/// </summary>
	public class OrderResult
	{
		[JsonProperty("UniqOrderId.Id")]
		public string UniqOrderId { get; set; }

		[JsonProperty("Delivery.CustomerPhone")]
		public string DeliveryCustomerPhone { get; set; }

		[JsonProperty("Delivery.CustomerName")]
		public string DeliveryCustomerName { get; set; }

		[JsonProperty("Delivery.Address")]
		public string Address { get; set; }

		[JsonProperty("Delivery.IsDelivery")]
		public string IsDelivery { get; set; }

		[JsonProperty("PrechequeTime")]
		public string PrechequeTime { get; set; }

		[JsonProperty("OrderNum")]
		public int OrderNum { get; set; }

		[JsonProperty("Cashier")]
		public string Cashier { get; set; }

		[JsonProperty("CashRegisterName")]
		public string CashRegisterName { get; set; }

		[JsonProperty("DishId")]
		public Guid DishId { get; set; }

		[JsonProperty("DishName")]
		public string DishName { get; set; }

		[JsonProperty("DishType")]
		public string DishType { get; set; }

		[JsonProperty("DishSize")]
		public string Size { get; set; }

		[JsonProperty("DishAmountInt")]
		public decimal DishAmountInt { get; set; }

		[JsonProperty("SoldWithDish")]
		public string SoldWithDish { get; set; }

		[JsonProperty("DishDiscountSumInt")]
		public decimal DishDiscountSumInt { get; set; }

		[JsonProperty("DiscountSum")]
		public decimal DiscountSum { get; set; }

		[JsonProperty("VAT.Sum")]
		public decimal VATSum { get; set; }

		/// <summary>
		/// Kept as the report sends it: null, one discount type id, or a list of them.
		/// </summary>
		[JsonProperty("OrderDiscount.Type.IDs")]
		public JToken OrderDiscounts { get; set; }
	}
}
