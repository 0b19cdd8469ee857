// Stand-in for the POS host's plug-in API (Resto.Front.Api), written from the Ixvania plug-in's
// calls: only the types and members that the plug-in uses. Not the host's code and no licence
// logic. The in-memory POS behind it is in Pos.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Xml.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
	public interface IFrontPlugin : IDisposable
	{
	}

	public static class PluginContext
	{
		/// <summary>
		/// Public setters let the example host fill these; in the host they are already filled when
		/// the plug-in is loaded.
		/// </summary>
		public static IOperationService Operations { get; set; }
		public static Notifications Notifications { get; set; }
		public static Log Log { get; set; }
		public static Integration Integration { get; set; }
	}

	public class Integration
	{
		public string DataStorageDirectoryPath { get; set; }

		public string GetDataStorageDirectoryPath() => DataStorageDirectoryPath;
	}

	/// <summary>The host's log, written to the console.</summary>
	public class Log
	{
		private static void Write(string level, string text) => Console.WriteLine("[log " + level + "] " + text);

		public void Info(string text) => Write("INFO", text);
		public void Warn(string text) => Write("WARN", text);
		public void Error(string text) => Write("ERROR", text);
		public void Error(string text, Exception e) => Write("ERROR", text + " " + e);
	}

	/// <summary>Handlers that answer the host with a value (barcode, cheque printing).</summary>
	public class Handlers<TArg, TResult>
	{
		private readonly List<Func<TArg, TResult>> _handlers = new List<Func<TArg, TResult>>();

		public IDisposable Subscribe(Func<TArg, TResult> handler)
		{
			lock (_handlers)
				_handlers.Add(handler);
			return Disposable.Create(() => { lock (_handlers) _handlers.Remove(handler); });
		}

		public List<TResult> Invoke(TArg arg)
		{
			List<Func<TArg, TResult>> handlers;
			lock (_handlers)
				handlers = _handlers.ToList();
			return handlers.Select(h => h(arg)).ToList();
		}
	}

	/// <summary>The host's events; the example host and the tests fire them.</summary>
	public class Notifications
	{
		public Subject<(IReceiptPrinter, IViewManager)> CafeSessionOpening { get; } = new Subject<(IReceiptPrinter, IViewManager)>();
		public Subject<(IReceiptPrinter, IViewManager)> CafeSessionClosing { get; } = new Subject<(IReceiptPrinter, IViewManager)>();
		public Subject<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; } = new Subject<EntityChangedEventArgs<IDeliveryOrder>>();
		public Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)> NavigatingToPaymentScreen { get; } =
			new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
		public Subject<(IOrder, IOperationService, IViewManager)> BeforeDoCheque { get; } = new Subject<(IOrder, IOperationService, IViewManager)>();
		public Handlers<(string, IOrder, IOperationService, IViewManager), bool> OrderEditBarcodeScanned { get; } = new Handlers<(string, IOrder, IOperationService, IViewManager), bool>();
		public Handlers<Guid, BillCheque> BillChequePrinting { get; } = new Handlers<Guid, BillCheque>();
		public Handlers<Guid, CashCheque> CashChequePrinting { get; } = new Handlers<Guid, CashCheque>();
	}

	public class TerminalSettings
	{
		public string CultureName { get; set; }
		public bool IsMainTerminal { get; set; }
		public CultureInfo Culture => new CultureInfo(CultureName);
	}

	public interface IOperationService
	{
		TerminalSettings GetHostTerminalSettings();
		IDisposable RegisterPaymentSystem(IPaymentProcessor processor, bool canProcessInBackground);
		IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> handler);
		void AddNotificationMessage(string message, string source, TimeSpan? duration = null);
		void AddWarningMessage(string message, string source, TimeSpan? duration = null);
		void AddErrorMessage(string message, string source, TimeSpan? duration = null);
		ICredentials AuthenticateByPin(string pin);
		IReadOnlyList<IUser> GetUsers();
		IReadOnlyList<IRestaurantSection> GetRestaurantSections();
		IReadOnlyList<IProduct> GetProducts();
		IProduct TryGetProductById(Guid id);
		IReadOnlyList<IPaymentType> GetPaymentTypes();
		IPaymentType TryGetPaymentTypeById(Guid id);
		IDiscountType TryGetDiscountTypeById(Guid id);
		IReadOnlyList<IOrder> GetOrders();
		IOrder TryGetOrderById(Guid id);
		IOrder GetOrderById(Guid id);
		bool CheckCanEditOrder(ICredentials credentials, IOrder order);
		void CancelBill(ICredentials credentials, IOrder order);
		IEditSession CreateEditSession();
		void SubmitChanges(ICredentials credentials, IEditSession session);
		void PayOrder(ICredentials credentials, IOrder order, IPointOfSale pointOfSale);
		IPrinterRef TryGetReceiptChequePrinter(bool allowOtherTerminal);
		void Print(IPrinterRef printer, XElement document);
	}

	/// <summary>A payment system that the host calls when a payment of its kind is made.</summary>
	public interface IPaymentProcessor
	{
		string PaymentSystemKey { get; }
		string PaymentSystemName { get; }
		void Pay(decimal sum, IOrder order, IPaymentType paymentType, IViewManager viewManager);
	}

	/// <summary>Thrown by a payment system to fail the payment with a message for the cashier.</summary>
	public class PaymentActionFailedException : Exception
	{
		public PaymentActionFailedException(string message) : base(message)
		{
		}
	}

	/// <summary>Thrown by a payment system when the cashier cancels the payment.</summary>
	public class PaymentActionCancelledException : Exception
	{
	}
}

namespace Resto.Front.Api.Attributes
{
	[AttributeUsage(AttributeTargets.Class)]
	public class PluginLicenseModuleIdAttribute : Attribute
	{
		public PluginLicenseModuleIdAttribute(int moduleId)
		{
			ModuleId = moduleId;
		}

		public int ModuleId { get; }
	}
}

namespace Resto.Front.Api.UI
{
	public interface IReceiptPrinter
	{
	}

	public interface IViewManager
	{
		void ShowOkPopup(string title, string message);
		bool ShowOkCancelPopup(string title, string message);
		/// <summary>Null when the dialog is cancelled.</summary>
		Extensions.InputDialogResult ShowExtendedInputDialog(string title, string hint, Extensions.ExtendedInputDialogSettings settings);
		/// <summary>The index of the chosen item, -1 when cancelled.</summary>
		int ShowChooserPopup(string title, IReadOnlyList<string> items);
	}
}

namespace Resto.Front.Api.Extensions
{
	public class ExtendedInputDialogSettings
	{
		public bool EnablePhone { get; set; }
		public string TabTitlePhone { get; set; }
		public bool EnableNumericString { get; set; }
		public string TabTitleNumericString { get; set; }
	}

	public class InputDialogResult
	{
		public string PhoneNumber { get; set; }
		public string NumericString { get; set; }
	}
}

namespace Resto.Front.Api.Data.Common
{
	public class EntityChangedEventArgs<T>
	{
		public EntityChangedEventArgs(T entity)
		{
			Entity = entity;
		}

		public T Entity { get; }
	}
}

namespace Resto.Front.Api.Data.Security
{
	public interface ICredentials
	{
	}

	public interface IUser
	{
		Guid Id { get; }
		string Name { get; }
	}
}

namespace Resto.Front.Api.Data.Organization
{
	public interface IPointOfSale
	{
	}

	public interface ITable
	{
		Guid Id { get; }
		string Name { get; }
		int Number { get; }
	}

	public interface IRestaurantSection
	{
		Guid Id { get; }
		string Name { get; }
		IReadOnlyList<ITable> Tables { get; }
	}
}

namespace Resto.Front.Api.Data.Assortment
{
	public interface IProduct
	{
		Guid Id { get; }
		string Name { get; }
		string Type { get; }
		string MeasuringUnitName { get; }
		decimal Price { get; }
		string Category { get; }
		decimal FoodValueCaloricity { get; }
		decimal FoodValueCarbohydrate { get; }
		decimal FoodValueProtein { get; }
		decimal FoodValueFat { get; }
		string DescriptionForeign { get; }
		string ForeignName { get; }
		string Description { get; }
	}

	public interface IDiscountType
	{
		Guid Id { get; }
		string Name { get; }
	}
}

namespace Resto.Front.Api.Data.Payments
{
	public enum PaymentTypeKind
	{
		Cash,
		Card,
		External
	}

	public interface IPaymentType
	{
		Guid Id { get; }
		string Name { get; }
		PaymentTypeKind Kind { get; }
	}

	public interface IPaymentItem
	{
		IPaymentType Type { get; }
		decimal Sum { get; }
		bool IsPrepay { get; }
	}
}

namespace Resto.Front.Api.Data.Orders
{
	/// <summary>Ordered: a status from Closed on is a finished order.</summary>
	public enum OrderStatus
	{
		New,
		Bill,
		Closed,
		Deleted
	}

	public interface IOrderItem
	{
		Data.Assortment.IProduct Product { get; }
		decimal Amount { get; }
		decimal Price { get; }
	}

	public interface IDiscountItem
	{
		Data.Assortment.IDiscountType DiscountType { get; }
		decimal Sum { get; }
	}

	public interface IOrder : Editors.Stubs.IOrderStub
	{
		int Number { get; }
		OrderStatus Status { get; }
		DateTime OpenTime { get; }
		string Comment { get; }
		IUser Waiter { get; }
		decimal ResultSum { get; }
		IReadOnlyList<IOrderItem> Items { get; }
		IReadOnlyList<IPaymentItem> Payments { get; }
		IReadOnlyList<IDiscountItem> Discounts { get; }
		IReadOnlyList<ITable> Tables { get; }
	}

	public interface IDeliveryOrder : IOrder
	{
		string Phone { get; }
	}
}

namespace Resto.Front.Api.Data.Cheques
{
	public class BillCheque
	{
		public XElement AfterFooter { get; set; }
	}

	public class CashCheque
	{
		public XElement AfterCheque { get; set; }
	}
}

namespace Resto.Front.Api.Data.Print
{
	public interface IPrinterRef
	{
	}
}

namespace Resto.Front.Api.OperationContexts
{
	public interface INavigatingToPaymentScreenOperationContext
	{
	}
}

namespace Resto.Front.Api.Editors.Stubs
{
	public interface IOrderStub
	{
		Guid Id { get; }
	}
}

namespace Resto.Front.Api.Editors
{
	/// <summary>Changes to orders, applied together by SubmitChanges.</summary>
	public interface IEditSession
	{
		IPaymentItem AddPaymentItem(decimal sum, object additionalData, IPaymentType paymentType, Stubs.IOrderStub order);
		void DeletePaymentItem(IPaymentItem item, Stubs.IOrderStub order);
		void AddFlexibleSumDiscount(decimal sum, Data.Assortment.IDiscountType discountType, Stubs.IOrderStub order);
		void DeleteDiscount(IDiscountItem item, Stubs.IOrderStub order);
	}
}

namespace Resto.Framework.Common.Print.Tags.Xml
{
	public class Center : XElement
	{
		public Center(object content) : base("center", content) { }
	}

	public class F0 : XElement
	{
		public F0(object content) : base("f0", content) { }
	}

	public class F1 : XElement
	{
		public F1(object content) : base("f1", content) { }
	}

	public class F2 : XElement
	{
		public F2(object content) : base("f2", content) { }
	}

	public class QRCode : XElement
	{
		public QRCode(string data) : base("qrcode", data) { }
	}
}
