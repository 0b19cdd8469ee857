/*
 * Maps the JSON property "key" to Key for Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania
{
	class KeyDTO
	{
		[JsonProperty("key")]
		public string Key { get; set; }
	}
}
