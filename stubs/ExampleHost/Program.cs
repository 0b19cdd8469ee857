// Example host: a console stand-in for the POS host that loads the Ixvania plug-in, on the host
// API stand-in (stubs/Resto.Front.Api). It builds the POS from its data file (pos.json), sets the
// plug-in's data folder and settings from ExampleHost.exe.config, constructs IxvaniaPlugin, then
// fires the host's events from typed commands ("help" lists them). "quit" disposes the plug-in.
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LormeDor.Plugins.Front.Ixvania;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.StandIn;

namespace ExampleHost
{
	public static class Program
	{
		private const string Help = @"Commands:
  menu                              products with their numbers
  buttons                           the plug-ins menu buttons
  press <n>                         press menu button n
  session open|close                open or close the cafe session
  order <table> <product>[x<amount>] ...     new hall order on a table number
  delivery <phone> <product>[x<amount>] ...  new delivery order
  payscreen <order>                 go to the payment screen of an order
  bill <order>                      print the bill
  close <order>                     pay the rest in cash, print the cheque and close
  scan <order> <text>               a barcode scanned in the order
  lock <order> | unlock <order>     another terminal holds the order, or lets it go
  orders                            list the orders
  quit                              stop the plug-in and leave";

		public static void Main(string[] args)
		{
			var pos = Pos.Load(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pos.json"));
			var dataFolder = Path.GetFullPath(ConfigurationManager.AppSettings["DataFolder"] ?? "ixvania-data");
			Directory.CreateDirectory(dataFolder);
			// The host fills PluginContext itself before loading a plug-in. Here all four must be
			// assigned before new IxvaniaPlugin() below, since code such as HistoryObserver's
			// constructor reads Operations and Log as soon as it runs.
			PluginContext.Log = new Log();
			PluginContext.Integration = new Integration { DataStorageDirectoryPath = dataFolder };
			PluginContext.Notifications = new Notifications();
			PluginContext.Operations = pos;
			foreach (string key in ConfigurationManager.AppSettings)
			{
				if (AppSettings.Default.Properties[key] is SettingsProperty property)
					AppSettings.Default[key] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(ConfigurationManager.AppSettings[key]);
			}
			Console.WriteLine("Plug-in data folder: " + dataFolder);

			var viewManager = new ConsoleViewManager();
			var plugin = new IxvaniaPlugin();
			Console.WriteLine(Help);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				if (words[0] == "quit")
					break;
				try
				{
					Run(pos, viewManager, words);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e);
				}
			}
			plugin.Dispose();
		}

		private static Order OrderOf(Pos pos, string number) => pos.Orders.First(o => o.Number == int.Parse(number));

		private static void AddItems(Pos pos, Order order, string[] words)
		{
			foreach (var word in words)
			{
				var parts = word.Split('x');
				var product = pos.Products[int.Parse(parts[0]) - 1];
				order.Items.Add(new OrderItem { Product = product, Price = product.Price, Amount = parts.Length > 1 ? decimal.Parse(parts[1]) : 1 });
			}
		}

		private static void Run(Pos pos, ConsoleViewManager viewManager, string[] words)
		{
			var notifications = PluginContext.Notifications;
			switch (words[0])
			{
				case "menu":
					for (var i = 0; i < pos.Products.Count; i++)
						Console.WriteLine($"  {i + 1}) {pos.Products[i].Name} {pos.Products[i].Price}");
					break;
				case "buttons":
					for (var i = 0; i < pos.Buttons.Count; i++)
						Console.WriteLine($"  {i + 1}) {pos.Buttons[i].Caption}");
					break;
				case "press":
					pos.Buttons[int.Parse(words[1]) - 1].Handler((viewManager, pos.Printer));
					break;
				case "session":
					(words[1] == "open" ? notifications.CafeSessionOpening : notifications.CafeSessionClosing).OnNext((pos.Printer, viewManager));
					break;
				case "order":
				{
					var order = new Order { Waiter = pos.Users.First() };
					order.Tables.Add(pos.Sections.SelectMany(s => s.Tables).First(t => t.Number == int.Parse(words[1])));
					AddItems(pos, order, words.Skip(2).ToArray());
					Console.WriteLine("order " + pos.AddOrder(order).Number);
					break;
				}
				case "delivery":
				{
					var order = new DeliveryOrder { Waiter = pos.Users.First(), Phone = words[1].TrimStart('+') };
					AddItems(pos, order, words.Skip(2).ToArray());
					Console.WriteLine("order " + pos.AddOrder(order).Number);
					break;
				}
				case "payscreen":
					// The point of sale and the operation context are null here, where the host
					// passes its own objects.
					notifications.NavigatingToPaymentScreen.OnNext((OrderOf(pos, words[1]), null, pos, viewManager, null));
					break;
				case "bill":
				{
					var order = OrderOf(pos, words[1]);
					pos.SetStatus(order, OrderStatus.Bill);
					var bill = Document(order, "BILL");
					foreach (var cheque in notifications.BillChequePrinting.Invoke(order.Id))
						bill.Add(cheque?.AfterFooter);
					pos.Print(pos.Printer, bill);
					break;
				}
				case "close":
				{
					var order = OrderOf(pos, words[1]);
					var rest = order.ResultSum - order.Payments.Sum(p => p.Sum);
					if (rest > 0)
						order.Payments.Add(new PaymentItem { Type = pos.PaymentTypes.First(p => p.Kind == PaymentTypeKind.Cash), Sum = rest });
					notifications.BeforeDoCheque.OnNext((order, pos, viewManager));
					var document = Document(order, "CASH CHEQUE");
					foreach (var cheque in notifications.CashChequePrinting.Invoke(order.Id))
						document.Add(cheque?.AfterCheque);
					pos.Print(pos.Printer, document);
					pos.PayOrder(null, order, null);
					break;
				}
				case "scan":
					Console.WriteLine("handled: " + string.Join(", ", notifications.OrderEditBarcodeScanned.Invoke((string.Join(" ", words.Skip(2)), OrderOf(pos, words[1]), pos, viewManager))));
					break;
				case "lock":
				case "unlock":
					OrderOf(pos, words[1]).Locked = words[0] == "lock";
					break;
				case "orders":
					foreach (var order in pos.Orders)
					{
						Console.WriteLine($"  {order.Number} {order.Status} {(order is DeliveryOrder d ? "delivery +" + d.Phone : "table " + order.Tables.FirstOrDefault()?.Number)} sum {order.ResultSum} id {order.Id}"
							+ (order.Locked ? " locked" : ""));
						foreach (var item in order.Items)
							Console.WriteLine($"      {item.Product.Name} x{item.Amount} {item.Price}");
						foreach (var discount in order.Discounts)
							Console.WriteLine($"      {discount.DiscountType.Name} {discount.Sum}");
						foreach (var payment in order.Payments)
							Console.WriteLine($"      paid {payment.Type.Name} ({payment.Type.Id}) {payment.Sum}");
					}
					break;
				default:
					Console.WriteLine(Help);
					break;
			}
		}

		/// <summary>The host's own part of a bill or cheque.</summary>
		private static XElement Document(Order order, string title) =>
			new XElement("doc",
				new XElement("center", title + " " + order.Number),
				order.Items.Select(i => new XElement("pair", new XAttribute("left", i.Product.Name + " x" + i.Amount), new XAttribute("right", i.Price * i.Amount))),
				order.Discounts.Select(d => new XElement("pair", new XAttribute("left", d.DiscountType.Name), new XAttribute("right", d.Sum))),
				new XElement("pair", new XAttribute("left", "TOTAL"), new XAttribute("right", order.ResultSum)),
				order.Payments.Select(p => new XElement("pair", new XAttribute("left", p.Type.Name), new XAttribute("right", p.Sum))));
	}
}
