/*
 * JSON shape for one error entry with code, details, field and message; it is a plain data class,
 * not an Exception, and all four strings may be null.
 */
using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients
{
    public class EpiDmnSpoException
    {
        [JsonProperty("code")]
        public string? Code { get; set; }

        [JsonProperty("details")]
        public string? Details { get; set; }

        [JsonProperty("field")]
        public string? Field { get; set; }

        [JsonProperty("message")]
        public string? Message { get; set; }
    }
}
