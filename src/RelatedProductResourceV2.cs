/*
 * JSON shape for a product linked to this one: the relation type, an event date, and the linked
 * product's coded PGID, number and series, all nullable.
 */
using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients
{
    public class RelatedProductResourceV2
    {
        [JsonProperty("codedPGID")]
        public string? CodedPGID { get; set; }

        [JsonProperty("relationType")]
        public string? RelationType { get; set; }

        [JsonProperty("eventDate")]
        public DateTime? EventDate { get; set; }

        [JsonProperty("reProductNumber")]
        public string? ReProductNumber { get; set; }

        [JsonProperty("reProductSeries")]
        public string? ReProductSeries { get; set; }
    }
}
