/*
 * Nested detail block of a product read from JSON. It holds activation and validity time windows,
 * counts of check-ins and check-outs, start and destination codes, and the lines, rides and tariff
 * areas the product is valid on.
 */
using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients
{
    public class ProductDetailsResourceV2
    {
        /// <summary>
        /// Dates use Newtonsoft's default date parsing; a null or absent key leaves the property
        /// null.
        /// </summary>
        [JsonProperty("activationFrom")]
        public DateTime? ActivationFrom { get; set; }

        [JsonProperty("activeTo")]
        public DateTime? ActiveTo { get; set; }

        [JsonProperty("destinationCode")]
        public string? DestinationCode { get; set; }

        [JsonProperty("destinationType")]
        public string? DestinationType { get; set; }

        [JsonProperty("firstValidationTime")]
        public DateTime? FirstValidationTime { get; set; }

        [JsonProperty("numberOfCheckin")]
        public int? NumberOfCheckin { get; set; }

        [JsonProperty("numberOfCheckout")]
        public int? NumberOfCheckout { get; set; }

        [JsonProperty("startCode")]
        public string? StartCode { get; set; }

        [JsonProperty("validFrom")]
        public DateTime? ValidFrom { get; set; }

        /// <summary>
        /// These scope fields are kept as single raw strings; nothing here splits them into lists.
        /// </summary>
        [JsonProperty("validOnLines")]
        public string? ValidOnLines { get; set; }

        [JsonProperty("validOnRides")]
        public string? ValidOnRides { get; set; }

        [JsonProperty("validOnTariffAreas")]
        public string? ValidOnTariffAreas { get; set; }

        [JsonProperty("validTo")]
        public DateTime? ValidTo { get; set; }

        [JsonProperty("vehicleIdentifier")]
        public string? VehicleIdentifier { get; set; }
    }
}
