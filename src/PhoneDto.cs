/*
 * Maps the JSON property "phoneNumber" to PhoneNumber for Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania
{
	class PhoneDto
	{
		[JsonProperty("phoneNumber")]
		public string PhoneNumber { get; set; }
	}
}
