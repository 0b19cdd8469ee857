// Stand-in for the POS host: a plain in-memory POS behind the API stand-in in Api.cs, built from a
// JSON data file (terminal, users, halls with tables, products, payment and discount types).
// Orders live in memory; edit sessions are applied on SubmitChanges; PayOrder closes an order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Xml.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.StandIn
{
	public class User : IUser, ICredentials
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Pin { get; set; }
	}

	public class Table : ITable
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public int Number { get; set; }
	}

	public class Section : IRestaurantSection
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public List<Table> Tables { get; set; } = new List<Table>();
		IReadOnlyList<ITable> IRestaurantSection.Tables => Tables;
	}

	public class Product : IProduct
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
		public string MeasuringUnitName { get; set; }
		public decimal Price { get; set; }
		public string Category { get; set; }
		public decimal FoodValueCaloricity { get; set; }
		public decimal FoodValueCarbohydrate { get; set; }
		public decimal FoodValueProtein { get; set; }
		public decimal FoodValueFat { get; set; }
		public string DescriptionForeign { get; set; }
		public string ForeignName { get; set; }
		public string Description { get; set; }
	}

	public class PaymentType : IPaymentType
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public PaymentTypeKind Kind { get; set; }
	}

	public class DiscountType : IDiscountType
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		/// <summary>A surcharge adds its sum to the order; a discount takes it off.</summary>
		public bool IsSurcharge { get; set; }
	}

	public class OrderItem : IOrderItem
	{
		public IProduct Product { get; set; }
		public decimal Amount { get; set; }
		public decimal Price { get; set; }
	}

	public class PaymentItem : IPaymentItem
	{
		public IPaymentType Type { get; set; }
		public decimal Sum { get; set; }
		public bool IsPrepay { get; set; }
	}

	public class DiscountItem : IDiscountItem
	{
		public IDiscountType DiscountType { get; set; }
		public decimal Sum { get; set; }
	}

	public class Order : IOrder
	{
		public Guid Id { get; set; } = Guid.NewGuid();
		public int Number { get; set; }
		public OrderStatus Status { get; set; }
		public DateTime OpenTime { get; set; } = DateTime.Now;
		public string Comment { get; set; }
		public IUser Waiter { get; set; }
		/// <summary>A locked order can't be edited (another terminal has it open).</summary>
		public bool Locked { get; set; }
		public List<OrderItem> Items { get; } = new List<OrderItem>();
		public List<PaymentItem> Payments { get; } = new List<PaymentItem>();
		public List<DiscountItem> Discounts { get; } = new List<DiscountItem>();
		public List<Table> Tables { get; } = new List<Table>();

		public decimal ResultSum => Items.Sum(i => i.Price * i.Amount)
			+ Discounts.Sum(d => ((DiscountType)d.DiscountType).IsSurcharge ? d.Sum : -d.Sum);

		IReadOnlyList<IOrderItem> IOrder.Items => Items;
		IReadOnlyList<IPaymentItem> IOrder.Payments => Payments;
		IReadOnlyList<IDiscountItem> IOrder.Discounts => Discounts;
		IReadOnlyList<ITable> IOrder.Tables => Tables;
	}

	public class DeliveryOrder : Order, IDeliveryOrder
	{
		public string Phone { get; set; }
	}

	public class ReceiptPrinter : IReceiptPrinter, IPrinterRef
	{
	}

	public class EditSession : IEditSession
	{
		internal readonly List<(Order Order, Action<Order> Change)> Changes = new List<(Order, Action<Order>)>();

		public IPaymentItem AddPaymentItem(decimal sum, object additionalData, IPaymentType paymentType, IOrderStub order)
		{
			var item = new PaymentItem { Type = paymentType ?? throw new ArgumentNullException(nameof(paymentType)), Sum = sum };
			Changes.Add(((Order)order, o => o.Payments.Add(item)));
			return item;
		}

		public void DeletePaymentItem(IPaymentItem item, IOrderStub order)
		{
			Changes.Add(((Order)order, o =>
			{
				if (!o.Payments.Remove((PaymentItem)item))
					throw new InvalidOperationException("Payment item is not in the order");
			}));
		}

		public void AddFlexibleSumDiscount(decimal sum, IDiscountType discountType, IOrderStub order)
		{
			var item = new DiscountItem { DiscountType = discountType ?? throw new ArgumentNullException(nameof(discountType)), Sum = sum };
			Changes.Add(((Order)order, o => o.Discounts.Add(item)));
		}

		public void DeleteDiscount(IDiscountItem item, IOrderStub order)
		{
			Changes.Add(((Order)order, o => o.Discounts.Remove((DiscountItem)item)));
		}
	}

	/// <summary>The in-memory POS; also the host's operation service.</summary>
	public class Pos : IOperationService
	{
		public TerminalSettings Terminal { get; set; }
		public List<User> Users { get; set; } = new List<User>();
		public List<Section> Sections { get; set; } = new List<Section>();
		public List<Product> Products { get; set; } = new List<Product>();
		public List<PaymentType> PaymentTypes { get; set; } = new List<PaymentType>();
		public List<DiscountType> DiscountTypes { get; set; } = new List<DiscountType>();

		[JsonIgnore] public List<Order> Orders { get; } = new List<Order>();
		[JsonIgnore] public List<(string Caption, Action<(IViewManager, IReceiptPrinter)> Handler)> Buttons { get; } = new List<(string, Action<(IViewManager, IReceiptPrinter)>)>();
		[JsonIgnore] public List<IPaymentProcessor> PaymentSystems { get; } = new List<IPaymentProcessor>();
		/// <summary>Notification, warning and error messages as "kind: text".</summary>
		[JsonIgnore] public List<string> Messages { get; } = new List<string>();
		[JsonIgnore] public List<XElement> Printed { get; } = new List<XElement>();
		[JsonIgnore] public ReceiptPrinter Printer { get; } = new ReceiptPrinter();

		public static Pos Load(string path) => JsonConvert.DeserializeObject<Pos>(File.ReadAllText(path));

		/// <summary>Adds an order; a delivery order is announced as changed, as the host does.</summary>
		public Order AddOrder(Order order)
		{
			order.Number = Orders.Count + 1;
			lock (Orders)
				Orders.Add(order);
			SetStatus(order, OrderStatus.New);
			return order;
		}

		public void SetStatus(Order order, OrderStatus status)
		{
			order.Status = status;
			if (order is DeliveryOrder delivery)
				PluginContext.Notifications.DeliveryOrderChanged.OnNext(new EntityChangedEventArgs<IDeliveryOrder>(delivery));
		}

		public TerminalSettings GetHostTerminalSettings() => Terminal;

		public IDisposable RegisterPaymentSystem(IPaymentProcessor processor, bool canProcessInBackground)
		{
			PaymentSystems.Add(processor);
			return Disposable.Create(() => PaymentSystems.Remove(processor));
		}

		public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> handler)
		{
			var button = (caption, handler);
			Buttons.Add(button);
			return Disposable.Create(() => Buttons.Remove(button));
		}

		/// <summary>
		/// Duration is ignored and nothing appears on a terminal screen: the text goes to Messages
		/// and the console, while the host shows the message to the cashier.
		/// </summary>
		private void AddMessage(string kind, string message, string source)
		{
			lock (Messages)
				Messages.Add(kind + ": " + message);
			Console.WriteLine("[" + kind + " " + source + "] " + message);
		}

		public void AddNotificationMessage(string message, string source, TimeSpan? duration = null) => AddMessage("notification", message, source);
		public void AddWarningMessage(string message, string source, TimeSpan? duration = null) => AddMessage("warning", message, source);
		public void AddErrorMessage(string message, string source, TimeSpan? duration = null) => AddMessage("error", message, source);

		/// <summary>The user with this pin, else the first user: the stand-in keeps no security.</summary>
		public ICredentials AuthenticateByPin(string pin) => Users.FirstOrDefault(u => u.Pin == pin) ?? Users.First();

		public IReadOnlyList<IUser> GetUsers() => Users;
		public IReadOnlyList<IRestaurantSection> GetRestaurantSections() => Sections;
		public IReadOnlyList<IProduct> GetProducts() => Products;
		public IProduct TryGetProductById(Guid id) => Products.FirstOrDefault(p => p.Id == id);
		public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;
		public IPaymentType TryGetPaymentTypeById(Guid id) => PaymentTypes.FirstOrDefault(p => p.Id == id);
		public IDiscountType TryGetDiscountTypeById(Guid id) => DiscountTypes.FirstOrDefault(d => d.Id == id);

		public IReadOnlyList<IOrder> GetOrders()
		{
			lock (Orders)
				return Orders.ToList();
		}

		public IOrder TryGetOrderById(Guid id) => GetOrders().FirstOrDefault(o => o.Id == id);

		public IOrder GetOrderById(Guid id) => TryGetOrderById(id) ?? throw new InvalidOperationException("Order " + id + " not found");

		/// <summary>
		/// Credentials are ignored: only Locked and a status before Closed decide, where the host
		/// also checks what the given user may do.
		/// </summary>
		public bool CheckCanEditOrder(ICredentials credentials, IOrder order) => !((Order)order).Locked && order.Status < OrderStatus.Closed;

		private void CheckEditable(IOrder order)
		{
			if (!CheckCanEditOrder(null, order))
				throw new InvalidOperationException("Order " + order.Number + " can't be edited");
		}

		public void CancelBill(ICredentials credentials, IOrder order)
		{
			if (order.Status != OrderStatus.Bill)
				throw new InvalidOperationException("Order " + order.Number + " has no bill");
			SetStatus((Order)order, OrderStatus.New);
		}

		public IEditSession CreateEditSession() => new EditSession();

		public void SubmitChanges(ICredentials credentials, IEditSession session)
		{
			var changes = ((EditSession)session).Changes;
			foreach (var change in changes)
				CheckEditable(change.Order);
			foreach (var change in changes)
				change.Change(change.Order);
		}

		/// <summary>Closes the order; its payments must cover its sum.</summary>
		public void PayOrder(ICredentials credentials, IOrder order, IPointOfSale pointOfSale)
		{
			CheckEditable(order);
			if (order.Payments.Sum(p => p.Sum) < order.ResultSum)
				throw new InvalidOperationException("Payments of order " + order.Number + " don't cover its sum " + order.ResultSum);
			SetStatus((Order)order, OrderStatus.Closed);
		}

		/// <summary>
		/// Always returns the one in-memory printer, never null, and ignores allowOtherTerminal,
		/// while the host's Try method can return null when no cheque printer is available.
		/// </summary>
		public IPrinterRef TryGetReceiptChequePrinter(bool allowOtherTerminal) => Printer;

		/// <summary>
		/// Nothing reaches a real printer: the printer argument is ignored, and the document is
		/// kept in Printed and written to the console.
		/// </summary>
		public void Print(IPrinterRef printer, XElement document)
		{
			Printed.Add(document);
			Console.WriteLine("[printer]" + Environment.NewLine + document);
		}
	}
}
