using System;
using System.Threading;
using JsonRpc;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Newtonsoft.Json.Linq;
using Resto.Front.Api;
using WebSocketSharp;

namespace LormeDor.Plugins.Front.Ixvania
{
	/// <summary>
	/// The one websocket to the service at AppSettings.Url. Requests that arrive go to the JSON-RPC
	/// processor and the reply is sent back. While the socket is not open it connects again every
	/// TimeWebSoketSecond seconds, until Disconnect.
	/// </summary>
	public class WebSocketClient
	{
		private static readonly object _instanceLock = new object();

		private static WebSocketClient _instance;

		private readonly object _socketLock = new object();

		private readonly Timer _reconnectTimer;

		private WebSocket _socket;

		private bool _disconnected;

		private WebSocketClient()
		{
			Connect();
			var period = TimeSpan.FromSeconds(AppSettings.Default.TimeWebSoketSecond);
			_reconnectTimer = new Timer(_ => Connect(), null, period, period);
		}

		/// <summary>
		/// The first call connects; after Disconnect the next call makes a new client.
		/// </summary>
		public static WebSocketClient GetInstance()
		{
			lock (_instanceLock)
			{
				return _instance ?? (_instance = new WebSocketClient());
			}
		}

		private void Connect()
		{
			lock (_socketLock)
			{
				if (_disconnected || _socket?.ReadyState == WebSocketState.Open)
				{
					return;
				}
				try
				{
					_socket = new WebSocket(AppSettings.Default.Url);
					// Its own console log is replaced by the plugin's log below.
					_socket.Log.Output = (data, file) => { };
					_socket.OnMessage += OnMessage;
					_socket.Connect();
					if (_socket.ReadyState == WebSocketState.Open)
					{
						PluginContext.Log.Info("Вебсокет подключен: " + AppSettings.Default.Url);
					}
					else
					{
						PluginContext.Log.Warn("Не удалось подключиться к вебсокету: " + AppSettings.Default.Url);
					}
				}
				catch (Exception e)
				{
					PluginContext.Log.Error("Не удалось подключиться к вебсокету", e);
				}
			}
		}

		/// <summary>
		/// A request is answered through the JSON-RPC processor; a reply to our own request is only
		/// logged.
		/// </summary>
		private void OnMessage(object sender, MessageEventArgs e)
		{
			PluginContext.Log.Info("Получено по вебсокету: " + e.Data);
			try
			{
				if (JObject.Parse(e.Data)["method"] == null)
				{
					return;
				}
				SendAndLog("reply", JsonRpcProcessor.Process(e.Data));
			}
			catch (Exception ex)
			{
				PluginContext.Log.Error("Ошибка обработки сообщения вебсокета", ex);
			}
		}

		public void SendAndLog(string method, string text)
		{
			PluginContext.Log.Info($"Отправка по вебсокету {method}: {text}");
			try
			{
				_socket.Send(text);
			}
			catch (Exception e)
			{
				PluginContext.Log.Error($"Не удалось отправить {method} по вебсокету", e);
			}
		}

		/// <summary>
		/// Closes the socket and stops the retries; the next GetInstance connects anew.
		/// </summary>
		public WebSocketClient Disconnect()
		{
			lock (_instanceLock)
			{
				if (_instance == this)
				{
					_instance = null;
				}
			}
			_reconnectTimer.Dispose();
			lock (_socketLock)
			{
				_disconnected = true;
				_socket?.Close();
			}
			PluginContext.Log.Info("Вебсокет отключен");
			return this;
		}
	}
}
