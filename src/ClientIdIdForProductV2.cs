/*
 * JSON shape for a client identifier attached to a product; each property maps to the camelCase
 * key in its attribute, and every member is nullable, so a missing key leaves that property null.
 */
using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients
{
    public class ClientIdIdForProductV2
    {
        [JsonProperty("cardNumber")]
        public string? CardNumber { get; set; }

        [JsonProperty("cardType")]
        public string? CardType { get; set; }

        [JsonProperty("clientIdType")]
        public string? ClientIdType { get; set; }

        [JsonProperty("clientIdToken")]
        public string? ClientIdToken { get; set; }

        [JsonProperty("clientIdIdentifier")]
        public string? ClientIdIdentifier { get; set; }

        /// <summary>
        /// Nullable ints: an absent or null key leaves the value null rather than 0.
        /// </summary>
        [JsonProperty("clientIdId")]
        public int? ClientIdId { get; set; }

        [JsonProperty("clientAccountId")]
        public int? ClientAccountId { get; set; }
    }
}
