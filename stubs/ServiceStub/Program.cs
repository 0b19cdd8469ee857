// Console start of the service stand-in (see LoyaltyService.cs).
// Arguments: [data file] [port] [websocket path]; it listens on 127.0.0.1 only.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace ServiceStub
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var dataFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.json");
			var port = args.Length > 1 ? int.Parse(args[1]) : 8085;
			var socketPath = args.Length > 2 ? args[2] : "/ixvania/socket/";
			using (var service = new LoyaltyService(LoyaltyService.Load(dataFile), port, socketPath))
			{
				Console.WriteLine($"Service stand-in on http://127.0.0.1:{port}, websocket ws://127.0.0.1:{port}{socketPath}");
				Console.WriteLine("Commands: rpc <method> <params as JSON>, clients, quit");
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				{
					var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
					try
					{
						if (parts.Length == 3 && parts[0] == "rpc")
							Console.WriteLine("reply: " + (service.Call(parts[1], JToken.Parse(parts[2]), TimeSpan.FromSeconds(30))?.ToString() ?? "none"));
						else if (parts.Length == 1 && parts[0] == "clients")
							foreach (var client in service.Data.Clients)
								Console.WriteLine($"{client.ClientId} {client.Phone} card {client.Card} bonus {client.Bonus}");
						else if (parts.Length > 0)
							Console.WriteLine("Commands: rpc <method> <params as JSON>, clients, quit");
					}
					catch (Exception e)
					{
						Console.WriteLine("error: " + e.Message);
					}
				}
			}
		}
	}
}
