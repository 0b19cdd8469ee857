/*
 * Holds the key, order id and phone that Newtonsoft.Json writes under the lowercase names in the
 * JsonProperty attributes, so renaming a C# property leaves the JSON names unchanged.
 */
using System;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.DTOs
{
	/// <summary>
	/// Report of a closed delivery order.
	/// </summary>
	public class DeliveryPayRequest
	{
		public DeliveryPayRequest(string key, Guid orderId, string phone)
		{
			Key = key;
			OrderId = orderId;
			Phone = phone;
		}

		[JsonProperty("key")]
		public string Key { get; set; }

		[JsonProperty("order_id")]
		public Guid OrderId { get; set; }

		[JsonProperty("phone")]
		public string Phone { get; set; }
	}
}
