/*
 * Builds sales reports from a remote server. Each GetReport call reads the server URL and
 * credentials from TRNData.json in the plugin's data directory into _trnData. GetKey then logs in
 * with the SHA-1 hex of the password and gets a key. The report request is POSTed with that key in
 * the query string, the key is logged out, and the reply text is deserialized into the caller's
 * type. GetKey reads _trnData, so it only works after GetReport has loaded the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using LormeDor.Plugins.Front.Ixvania.DTOs;
using LormeDor.Plugins.Front.Ixvania.WPFs.RefreshTRNData.DTOs;
using Newtonsoft.Json;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania
{
	public static class ApiServer
	{
		/// <summary>
		/// Row grouping fields sent for FullData requests. They include the dish-level fields that
		/// HistoryHelper sorts into items and modifiers.
		/// </summary>
		private static readonly List<string> _fullDataGroupBy = new List<string>
		{
			"DishName",
			"DishAmountInt",
			"Delivery.CustomerPhone",
			"Delivery.CustomerName",
			"DishType",
			"UniqOrderId.Id",
			"DishId",
			"SoldWithDish",
			"PrechequeTime",
			"OrderType",
			"Delivery.Address",
			"OrderNum",
			"PayTypes.GUID",
			"CashRegisterName",
			"Cashier",
			"OrderDiscount.Type.IDs",
			
		};

		/// <summary>
		/// Fields sent as AggregateFields for FullData requests.
		/// </summary>
		private static readonly List<string> _fullDataAggregateBy = new List<string>
		{
			"DishDiscountSumInt",
			"VAT.Sum",
			"DiscountSum"
		};
		/// <summary>
		/// Preview groups by order-level fields only. It has no dish fields, unlike the FullData
		/// list.
		/// </summary>
		private static readonly List<string> _previewGroupBy = new List<string>
		{
			"PrechequeTime",
			"Delivery.IsDelivery",
			"OrderNum",
			"UniqOrderId.Id",
			"Delivery.CustomerPhone"
		};

		private static readonly List<string> _previewAggregateBy = new List<string>
		{
			"DishDiscountSumInt"
		};

		/// <summary>
		/// Replaced on every GetReport call, so edits to TRNData.json take effect on the next
		/// report without a restart.
		/// </summary>
		private static OLAPDataDTO _trnData { get; set; }
		/// <summary>
		/// T must match the JSON shape of the server's reply. A TypeRequest other than Preview or
		/// FullData leaves both field lists empty.
		/// </summary>
		public static T GetReport<T>(string dateFrom, string dateTo, TypeRequest type)
		{
			#region Проверка Файла TRNData
			// This read is outside the try. If the file is missing, the exception goes straight to
			// the caller, and no key exists yet that would need a logout.
			using (var fstream = File.OpenRead(Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "TRNData.json")))
			{
				var bytes = new byte[fstream.Length];
				fstream.Read(bytes, 0, bytes.Length);
				_trnData = JsonConvert.DeserializeObject<OLAPDataDTO>(Encoding.Default.GetString(bytes));
			}
			#endregion
			var key = GetKey();
			try
			{
				var groupBy = new List<string>();
				var aggregateBy = new List<string>();
				// The static lists are shared, not copied, so code changing groupBy or aggregateBy
				// would change them for later calls.
				if(type == TypeRequest.Preview)
				{
					groupBy = _previewGroupBy;
					aggregateBy = _previewAggregateBy;
				}
				else if (type == TypeRequest.FullData)
				{
					groupBy = _fullDataGroupBy;
					aggregateBy = _fullDataAggregateBy;
				}
				var olapRequest = new OLAPRequest
				{
					ReportType = "SALES",
					GroupByRowFields = groupBy,
					GroupByColFields = new List<object>(),
					AggregateFields = aggregateBy,
					Filters = new Filters
					{
						OpenDateTyped = new OpendateTyped
						{
							FilterType = "DateRange",
							PeriodType = "CUSTOM",
							From = dateFrom,
							To = dateTo,
							IncludeLow = true,
							IncludeHigh = true
						}
					}
				};

				var request = (HttpWebRequest)WebRequest.Create(_trnData.URL + $"/resto/api/v2/reports/olap?key={key}");
				request.Method = "POST";
				request.ContentType = "application/json";
				// The report request may wait up to 60 seconds, longer than the 10 seconds allowed
				// for login.
				request.Timeout = 60000;
				var jsonBody = JsonConvert.SerializeObject(olapRequest);

				var data = Encoding.ASCII.GetBytes(jsonBody);
				PluginContext.Log.Info(jsonBody);
				using (var stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}
				PluginContext.Log.Info("request.GetResponse();");
				string userResponse;
				// GetResponse throws WebException for error statuses as well as network failures,
				// so an HTTP error reply ends up in the catch below.
				using (var response = request.GetResponse())
				{
					userResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
				}
				// Logs out so the key is released. A logout that fails or passes the short 1 second
				// timeout is only logged: the report is already received.
				var logoutRequest = (HttpWebRequest)WebRequest.Create(_trnData.URL + $"/resto/api/logout?key={key}");
				logoutRequest.Timeout = 1000;
				try
				{
					logoutRequest.GetResponse().Close();
				}
				catch (WebException logoutError)
				{
					PluginContext.Log.Error("Logout WebException", logoutError);
				}
				PluginContext.Log.Info("DeserializeObject (Olap)");
				return JsonConvert.DeserializeObject<T>(userResponse);
			}
			catch (WebException ex)
			{
				// The error response is closed, the key is logged out with the default timeout,
				// and the exception is rethrown to the caller.
				PluginContext.Log.Error("WebException", ex);
				ex.Response?.Close();
				((HttpWebRequest)WebRequest.Create(_trnData.URL + $"/resto/api/logout?key={key}")).GetResponse().Close();
				throw ex;
			}

		}
		
		/// <summary>
		/// Sends a GET with the login and password hash in the query string and returns the whole
		/// reply body as the key. On a WebException it logs the error, closes the error response
		/// and returns null.
		/// </summary>
		private static string GetKey()
		{
			try
			{
				var request = (HttpWebRequest)WebRequest.Create(_trnData.URL + $"/resto/api/auth?login={_trnData.login}&pass={Sha1(_trnData.password)}");
				request.Method = "GET";
				request.Timeout = 10000;
				string responseString;
				using (var response = request.GetResponse())
				{
					responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				}
				PluginContext.Log.Info("Token received");
				return responseString;
			}
			catch (WebException er)
			{
				PluginContext.Log.Error(string.Format("Error in GetKey logic {0}", er));
				er.Response?.Close();
				return null;
			}
		}

		/// <summary>
		/// Returns the lowercase hex SHA-1 of the UTF-8 bytes, 40 characters long. For example, the
		/// digest bytes 0x0A, 0xFF give "0A-FF" from BitConverter, which becomes "0aff" after the
		/// dashes are removed.
		/// </summary>
		private static string Sha1(string password)
		{
			try
			{
				using (SHA1 sha1 = SHA1.Create())
				{
					byte[] sha1Data = sha1.ComputeHash(Encoding.UTF8.GetBytes(password));

					return BitConverter.ToString(sha1Data).Replace("-", string.Empty).ToLower();
				}
			}
			catch (Exception er)
			{
				PluginContext.Log.Error(string.Format("Error in Sha1 Encoding logic {0}", er));
				return null;
			}
		}

		/// <summary>
		/// Only compared in GetReport to choose the field lists; the numbers themselves are not
		/// sent.
		/// </summary>
		public enum TypeRequest
		{
			Preview = 1,
			FullData = 2
		}
	}
}
