/*
 * Turns the report rows of one order into an IntermediateData and prints it as a guest bill. The
 * order-level fields come from the first row. VAT is summed over every row, and each row is sorted
 * by its dish type into the item or modifier list. PrintHistory builds an XML document of line,
 * left, center and pair elements. It looks up names and prices of products and discounts in the
 * front's catalog, then prints the document on the receipt printer or shows a notification when
 * there is none.
 */
using LormeDor.Plugins.Front.Ixvania.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.ViewOrderHistory.DTOs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Print;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Item = LormeDor.Plugins.Front.Ixvania.WPFs.ViewOrderHistory.DTOs.Item;
using Modifier = LormeDor.Plugins.Front.Ixvania.WPFs.ViewOrderHistory.DTOs.Modifier;
using Resources = LormeDor.Plugins.Front.Ixvania.Properties.Resources;

namespace LormeDor.Plugins.Front.Ixvania
{
	public static class HistoryHelper
	{
		/// <summary>
		/// apiResponse must hold at least one row, because an empty list throws on index 0. The
		/// rows are expected to belong to one order: only the first row's order fields are kept,
		/// and values in later rows are ignored.
		/// </summary>
		public static IntermediateData OlapResultToIntermediateData(List<OrderResult> apiResponse)
		{
			var Data = new IntermediateData
			{
				UniqOrderId = apiResponse[0].UniqOrderId,
				DeliveryCustomerPhone = apiResponse[0].DeliveryCustomerPhone,
				DeliveryCustomerName = apiResponse[0].DeliveryCustomerName,
				PrechequeTime = apiResponse[0].PrechequeTime,
				OrderNumber = apiResponse[0].OrderNum,
				DeliveryAdress = string.IsNullOrEmpty(apiResponse[0].Address) ? "Empty" : apiResponse[0].Address,
				Cashier = apiResponse[0].Cashier,
				CashRegisterName = apiResponse[0].CashRegisterName,
				DiscountSum = apiResponse[0].DiscountSum,
				DishDiscountSumInt = apiResponse[0].DishDiscountSumInt,
				IsDelivery = apiResponse[0].IsDelivery,
				OrderDiscounts = apiResponse[0].OrderDiscounts
			};
			// VAT is added for every row, including rows that ModifyOrder drops. For example, rows
			// with 1.5, 0.5 and 0 give a VATSum of 2.0.
			foreach (var product in apiResponse)
			{
				Data.VATSum+= product.VATSum;
				ModifyOrder(product, ref Data);
			}
			return Data;
		}
		/// <summary>
		/// The dish type is compared in upper case, so "dish" and "Dish" both count as dishes. A
		/// modifier is kept only when SoldWithDish is null, and other types are ignored. The lists
		/// are created on the first match, so they stay null when an order has none, which
		/// PrintHistory checks. A null DishType throws and is rethrown.
		/// </summary>
		private static void ModifyOrder(OrderResult product, ref IntermediateData order)
		{
			try
			{
				var type = product.DishType.ToUpper();
				if (type == "DISH")
				{
					if (order.Items == null)
					{
						order.Items = new List<Item>();
					}
					order.Items.Add(new Item
					{
						DishId = product.DishId,
						DishName = product.DishName,
						DishAmountInt = product.DishAmountInt,
						DishSize = product.Size
					});
				}
				else if (type == "MODIFIER" && product.SoldWithDish == null)
				{
					if (order.Modifiers == null)
					{
						order.Modifiers = new List<Modifier>();
					}
					order.Modifiers.Add(new Modifier
					{
						ModifierId = product.DishId,
						ModifierName = product.DishName,
						ModifierAmountInt = product.DishAmountInt,
						ModifierSize = product.Size
					});
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public static void PrintHistory(IntermediateData orderInfo)
		{
			try
			{
				#region PrintCheck
				// The printer may be null. That is checked only after the whole document is built.
				var printer = PluginContext.Operations.TryGetReceiptChequePrinter(false);

				var cheque = new XElement("doc");

				// The same element is added several times. LINQ to XML clones content that already
				// has a parent, so each Add puts its own separator line into the document.
				var delimiterLine = new XElement("line");

				cheque.Add(delimiterLine);

				cheque.Add(new XElement("left", $"{Resources.CashRegister}: {orderInfo.CashRegisterName}"));

				cheque.Add(new XElement("center", $"{Resources.GuestBill ?? ""}"));

				cheque.Add(new XElement("pair", new XAttribute("left", $"{Resources.Date}:"),
					new XAttribute("right", $"{orderInfo.PrechequeTime}")));

				cheque.Add(new XElement("pair", new XAttribute("left", $"{Resources.Cashier}: {orderInfo.Cashier}"),
					new XAttribute("right", $"{Resources.Order} {orderInfo.OrderNumber}")));

				cheque.Add(new XElement("left", $"{Resources.Customer}: "));

				cheque.Add(new XElement("left", $"{orderInfo.DeliveryCustomerPhone ?? ""}"));

				cheque.Add(new XElement("left", $"{orderInfo.DeliveryCustomerName ?? ""}"));

				cheque.Add(new XElement("left", $"{Resources.Address}: {orderInfo.DeliveryAdress}"));

				cheque.Add(delimiterLine);


				cheque.Add(new XElement("pair", new XAttribute("left", $"{Resources.NameProduct} "),
					new XAttribute("right", $"{Resources.QtyAmout ?? ""}")));

				cheque.Add(delimiterLine);

				if (orderInfo.Items != null)
				{
					foreach (var itemOrder in orderInfo.Items)
					{
						// Names and prices come from the current catalog, not from the report.
						// Dishes whose id is not found are left off the bill without any message.
						var findProduct = PluginContext.Operations.TryGetProductById(itemOrder.DishId);

						if (findProduct != null)
							cheque.Add(new XElement("pair", new XAttribute("left", $"{findProduct.Name ?? ""}"),
								new XAttribute("right",
									$"{Convert.ToInt32(itemOrder.DishAmountInt)}   {findProduct.Price}")));
					}
				}
				if (orderInfo.Modifiers != null)
				{
					foreach (var modifier in orderInfo.Modifiers)
					{
						var modModifier = PluginContext.Operations.TryGetProductById(modifier.ModifierId);
						if (modModifier != null)
							cheque.Add(new XElement("pair", new XAttribute("left", $"{modModifier.Name ?? ""}"),
								new XAttribute("right",
									$"{Convert.ToInt32(modifier.ModifierAmountInt)}   {modModifier.Price}")));
					}
				}

				// The sales tax line is printed only when the current culture is exactly en-US.
				if (CultureInfo.CurrentCulture.Name == "en-US")
				{
					cheque.Add(new XElement("pair", new XAttribute("left", "Sales tax:"), 
                    new XAttribute("right", $"{orderInfo.VATSum}")));
				}

				cheque.Add(delimiterLine);
				
				// The full amount adds the discount back to the discounted sum. For example, 90
				// and 10 print 100.
				cheque.Add(new XElement("pair", new XAttribute("left", $"{Resources.FullAmount}:"),
				    new XAttribute("right", $"{orderInfo.DishDiscountSumInt + orderInfo.DiscountSum}")));
				if(!string.IsNullOrEmpty(orderInfo.OrderDiscounts.ToString()))
				{
					var discountsGuids = new List<Guid>();
			
					// The report gives one discount type as a single GUID string, several as a JSON
					// array of GUIDs.
					if (orderInfo.OrderDiscounts.Type == JTokenType.String)
					{
						// Guid.Parse throws on text that is not a GUID. The exception reaches the
						// catch below, which logs it and rethrows.
						discountsGuids.Add(Guid.Parse(orderInfo.OrderDiscounts.ToString()));
					}
					else
					{
						discountsGuids.AddRange(JsonConvert.DeserializeObject<List<Guid>>(orderInfo.OrderDiscounts.ToString()));
					}
					foreach (var discountGuid in discountsGuids)
					{
						// Discount ids that the catalog does not know are skipped.
						var discountsProvider = PluginContext.Operations.TryGetDiscountTypeById(discountGuid);
						if (discountsProvider != null)
						{
							cheque.Add(new XElement("left", $"{Resources.Discount}: {discountsProvider.Name}"));
						}
					}
				}
				// The total is the discounted sum alone. Together with the full amount above, it
				// shows the price before and after the discount.
				cheque.Add(new XElement("pair", new XAttribute("left", $"{Resources.TotalSum}: "),
					new XAttribute("right", $"{orderInfo.DishDiscountSumInt}")));

				cheque.Add(delimiterLine);

				// A missing printer raises no exception. The bill is simply not printed, and the
				// user gets a notification.
				if (printer != null)
				{
					PluginContext.Operations.Print(printer, cheque);
					PluginContext.Log.Info("Cheque successfully printed!");
				}
				else
				{
					PluginContext.Operations.AddNotificationMessage("Cheque printing error, printer not found", "RalberelPayment plugin");
					PluginContext.Log.Warn("Cheque printing error, printer not found");
				}

				#endregion
			}
			catch (Exception e)
			{
				PluginContext.Log.Error("Error printing check for payment info: ", e);
				throw e;
			}
		}
	}
}
