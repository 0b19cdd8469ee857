// Stand-in for a JSON-RPC 2.0 service library (not served by the package registry): a service
// object registers its marked methods when it is constructed, and the processor turns a request
// text into a reply text. Written from the Ixvania plug-in's use of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonRpc
{
	/// <summary>Marks a public method of a service as callable; the name defaults to the method's.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class JsonRpcMethodAttribute : Attribute
	{
		public JsonRpcMethodAttribute(string name = null)
		{
			Name = name;
		}

		public string Name { get; }
	}

	/// <summary>Base of a service: constructing it registers its marked methods.</summary>
	public abstract class JsonRpcService
	{
		protected JsonRpcService()
		{
			foreach (var method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				var attribute = method.GetCustomAttribute<JsonRpcMethodAttribute>();
				if (attribute != null)
					JsonRpcProcessor.Register(attribute.Name ?? method.Name, this, method);
			}
		}
	}

	public static class JsonRpcProcessor
	{
		private static readonly Dictionary<string, (object Service, MethodInfo Method)> _methods =
			new Dictionary<string, (object, MethodInfo)>();

		internal static void Register(string name, object service, MethodInfo method)
		{
			lock (_methods)
				_methods[name] = (service, method);
		}

		/// <summary>Runs one request; params go by name or by position. Errors come back as error replies.</summary>
		public static string Process(string requestText)
		{
			JToken id = null;
			try
			{
				JObject request;
				try
				{
					request = JObject.Parse(requestText);
				}
				catch (JsonException e)
				{
					return Error(null, -32700, "Parse error: " + e.Message);
				}
				id = request["id"];
				var name = (string)request["method"];
				(object Service, MethodInfo Method) target;
				lock (_methods)
					if (name == null || !_methods.TryGetValue(name, out target))
						return Error(id, -32601, "Method not found: " + name);

				var parameters = target.Method.GetParameters();
				var args = new object[parameters.Length];
				var given = request["params"];
				for (var i = 0; i < parameters.Length; i++)
				{
					var value = given is JArray array ? (i < array.Count ? array[i] : null)
						: given is JObject named ? named.Properties().FirstOrDefault(p => string.Equals(p.Name, parameters[i].Name, StringComparison.OrdinalIgnoreCase))?.Value
						: null;
					if (value == null && !parameters[i].HasDefaultValue)
						return Error(id, -32602, "Missing parameter: " + parameters[i].Name);
					args[i] = value == null ? parameters[i].DefaultValue : value.ToObject(parameters[i].ParameterType);
				}

				object result;
				try
				{
					result = target.Method.Invoke(target.Service, args);
				}
				catch (TargetInvocationException e)
				{
					return Error(id, -32603, e.InnerException?.Message);
				}
				return new JObject { ["jsonrpc"] = "2.0", ["result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result), ["id"] = id }.ToString(Formatting.None);
			}
			catch (Exception e) when (e is JsonException || e is FormatException || e is ArgumentException)
			{
				return Error(id, -32602, "Invalid params: " + e.Message);
			}
		}

		private static string Error(JToken id, int code, string message) =>
			new JObject { ["jsonrpc"] = "2.0", ["error"] = new JObject { ["code"] = code, ["message"] = message }, ["id"] = id }.ToString(Formatting.None);
	}
}
