/*
 * Sends JSON requests to the base URL from the settings and returns the raw HttpResponseMessage,
 * or null when anything throws. Unless the caller marks a call as an auth request, the access
 * token from authData.json is sent as a Bearer header. Before each call, TryRefreshToken checks
 * the age of that file. When the file is older than 60 minutes, it exchanges the stored refresh
 * token through SendRequest itself and writes the new tokens back. Each call writes its URL,
 * status and, outside /auth paths, its body and response to the log.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using LormeDor.Plugins.Front.Ixvania.Properties;
using LormeDor.Plugins.Front.Ixvania.WPFs.InputLogPas.DTOs;
using Newtonsoft.Json;
using Resto.Front.Api;
using static System.Net.Http.HttpRequestMessage;

namespace LormeDor.Plugins.Front.Ixvania
{
	public static class HttpClientIxvania
	{
		/// <summary>
		/// Computed once, on the first use of the class.
		/// </summary>
		private static readonly string _authPath =
			Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "authData.json");

		/// <summary>
		/// The two auth paths are excluded from the refresh. Otherwise the refresh call, which goes
		/// back through SendRequest, would call this method again and loop while the file is still
		/// old.
		/// </summary>
		private static void TryRefreshToken(string uri)
		{
			var fileInfo = new FileInfo(_authPath);
			if((DateTime.Now - fileInfo.LastWriteTime).TotalMinutes > 60 
			   && uri != "/auth/login/stuff"
			   && uri != "/auth/refresh")
			{
				string fileData;
				using (var fstream = File.OpenRead(_authPath))
				{
					var bytes = new byte[fstream.Length];
					fstream.Read(bytes, 0, bytes.Length);
					fileData = Encoding.Default.GetString(bytes);
				}
				var request = new { RefreshToken = JsonConvert.DeserializeObject<Data>(fileData).RefreshToken };

				// Sent with PostRequest, so the old access token is attached as well. Any
				// exception here is caught by the outer SendRequest, which then returns null.
				var tokens = JsonConvert.DeserializeObject<TokenDTO>(SendRequest("POST", "/auth/refresh", request, IxvaniaConstans.PostRequest).Content.ReadAsStringAsync().Result).Data;
				// An error reply has no data: the stored tokens are kept, and the next call tries again.
				if (tokens == null)
				{
					return;
				}
				var data = JsonConvert.SerializeObject(tokens);

				using (var file = new StreamWriter(_authPath, false))
				{
					file.WriteLine(data);
				}

				// Setting the time explicitly starts the next 60-minute window now.
				fileInfo.LastWriteTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Only method decides the HTTP verb: "get" in any letter case sends a GET, and every other
		/// value sends a POST with data as JSON. typeOfRequest is only written to the log.
		/// IxvaniaConstans.AuthRequest leaves out the token header.
		/// </summary>
		public static HttpResponseMessage SendRequest(string typeOfRequest, string uri, object data, string method)
		{
			try
			{
				TryRefreshToken(uri);
				// A new HttpClient is created for each call.
				var client = new HttpClient();

				var response = new HttpResponseMessage();

				var isAuthRequest = uri != null && uri.StartsWith("/auth");

				if (method != IxvaniaConstans.AuthRequest)
				{
					using (var fstream = File.OpenRead(_authPath))
					{
						var bytes = new byte[fstream.Length];
						fstream.Read(bytes, 0, bytes.Length);
						var textFromFile = Encoding.Default.GetString(bytes);
						var accessToken = JsonConvert.DeserializeObject<Data>(textFromFile).AccessToken;

						client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
					}
				}

				PluginContext.Log.Info("==========================================");

				PluginContext.Log.Info("method = " + typeOfRequest);

				PluginContext.Log.Info("RequestUri = " + AppSettings.Default.UrlForRequest + uri);

				// Bodies of /auth calls are not logged, so login data and tokens stay out of the
				// log.
				if (method.ToLower() != "get" && !isAuthRequest)
				{
					PluginContext.Log.Info("body = " + JsonConvert.SerializeObject(data));
				}

				// This sets the process-wide TLS version before every call.
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

				if (method.ToLower() != "get")
				{
					var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

					// Result blocks the calling thread until the reply arrives.
					response = client.PostAsync(AppSettings.Default.UrlForRequest + uri, content).Result;
				}
				else
				{
					response = client.GetAsync(AppSettings.Default.UrlForRequest + uri).Result;
				}

				PluginContext.Log.Info($"Status = {response.StatusCode}");

				if (!isAuthRequest)
				{
					PluginContext.Log.Info("Responce = " + response.Content.ReadAsStringAsync().Result);
				}

				PluginContext.Log.Info("==========================================");

				return response;
			}
			catch (Exception ex)
			{
				// Every failure is logged and turned into null, including a missing token file, so
				// callers must check for null before reading the response.
				PluginContext.Log.Error("Ошибка в работе Http клиента", ex);
				return null;
			}
		}
	}
}
