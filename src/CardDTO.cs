/*
 * Maps the JSON property "numericString" to NumericString for Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania
{
	class CardDTO
	{
		[JsonProperty("numericString")]
		public string NumericString { get; set; }
	}
}
