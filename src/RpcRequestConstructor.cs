using System;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania
{
	/// <summary>
	/// A JSON-RPC 2.0 request with a new id, as text in ResultRequest.
	/// </summary>
	public class RpcRequestConstructor<T>
	{
		public RpcRequestConstructor(string method, T parameters)
		{
			ResultRequest = JsonConvert.SerializeObject(new { jsonrpc = "2.0", method, @params = parameters, id = Guid.NewGuid() });
		}

		public string ResultRequest { get; }
	}
}
