/*
 * Full product record exchanged with the ADS API as JSON through Newtonsoft.Json. Scalar members
 * cover identity, state, pricing, tariff codes and the sale and usage windows. Nested objects
 * carry the detail block (ProductDetailsResourceV2), the client identifier
 * (ClientIdIdForProductV2), a related product (RelatedProductResourceV2), service restrictions and
 * a list of additional parameters. Every member is nullable, so a response that lacks any key
 * still deserializes and leaves that member null.
 */
using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients
{
    public class ProductResourceV2
    {
        [JsonProperty("productId")]
        public int? ProductId { get; set; }

        [JsonProperty("parentAccountId")]
        public int? ParentAccountId { get; set; }

        [JsonProperty("clientProfileCode")]
        public string? ClientProfileCode { get; set; }

        [JsonProperty("actualState")]
        public string? ActualState { get; set; }

        /// <summary>
        /// Two separate keys, codedPGID here and pgid further down, map to two independent
        /// properties; nothing in this class links their values.
        /// </summary>
        [JsonProperty("codedPGID")]
        public string? CodedPGID { get; set; }

        [JsonProperty("lastModificationDate")]
        public DateTime? LastModificationDate { get; set; }

        [JsonProperty("creationDate")]
        public DateTime? CreationDate { get; set; }

        [JsonProperty("placeNumber")]
        public string? PlaceNumber { get; set; }

        [JsonProperty("pgid")]
        public string? Pgid { get; set; }

        [JsonProperty("priceCode")]
        public string? PriceCode { get; set; }

        [JsonProperty("productClass")]
        public string? ProductClass { get; set; }

        [JsonProperty("productDescription")]
        public string? ProductDescription { get; set; }

        [JsonProperty("productEventStartTime")]
        public DateTime? ProductEventStartTime { get; set; }

        [JsonProperty("productDefinitionId")]
        public int? ProductDefinitionId { get; set; }

        [JsonProperty("productNumber")]
        public string? ProductNumber { get; set; }

        [JsonProperty("productEventEndTime")]
        public DateTime? ProductEventEndTime { get; set; }

        [JsonProperty("productSubclass")]
        public string? ProductSubclass { get; set; }

        [JsonProperty("promotionCode")]
        public string? PromotionCode { get; set; }

        [JsonProperty("productType")]
        public string? ProductType { get; set; }

        /// <summary>
        /// Prices are whole integers, so a JSON value with a fractional part cannot fill them.
        /// </summary>
        [JsonProperty("salePrice")]
        public int? SalePrice { get; set; }

        [JsonProperty("productSeries")]
        public string? ProductSeries { get; set; }

        [JsonProperty("saleItemId")]
        public int? SaleItemId { get; set; }

        [JsonProperty("tariffCode")]
        public string? TariffCode { get; set; }

        [JsonProperty("saleableFrom")]
        public DateTime? SaleableFrom { get; set; }

        [JsonProperty("tariffPrice")]
        public int? TariffPrice { get; set; }

        [JsonProperty("saleableTo")]
        public DateTime? SaleableTo { get; set; }

        [JsonProperty("usableFrom")]
        public DateTime? UsableFrom { get; set; }

        [JsonProperty("usableTo")]
        public DateTime? UsableTo { get; set; }

        /// <summary>
        /// Nested objects stay null when their key is absent; check them before reading their
        /// members.
        /// </summary>
        [JsonProperty("productDetails")]
        public ProductDetailsResourceV2? ProductDetails { get; set; }

        /// <summary>
        /// List of code/value pairs, each an AdditionalParameterResource with ParameterCode and
        /// ParameterValue; null when the key is missing rather than empty.
        /// </summary>
        [JsonProperty("additionalParameters")]
        public List<AdditionalParameterResource>? AdditionalParameters { get; set; }

        [JsonProperty("clientIdIdForProduct")]
        public ClientIdIdForProductV2? ClientIdIdForProduct { get; set; }

        [JsonProperty("setOfServiceRestriction")]
        public SetOfServiceRestrictionResource? SetOfServiceRestriction { get; set; }

        [JsonProperty("relatedProduct")]
        public RelatedProductResourceV2? RelatedProduct { get; set; }

        [JsonProperty("pDefinitionSourceCode")]
        public string? PDefinitionSourceCode { get; set; }

        [JsonProperty("pOfferCompId")]
        public int? POfferCompId { get; set; }

        /// <summary>
        /// This key is capitalized, unlike the others, so serialization writes exactly "PQRCode";
        /// Newtonsoft matches property names case-insensitively when reading, so "pqrCode" would
        /// also fill it.
        /// </summary>
        [JsonProperty("PQRCode")]
        public string? PQRCode { get; set; }

    }
}
