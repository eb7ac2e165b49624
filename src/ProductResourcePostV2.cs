using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// DTO resource pro požadavek POST /v2/products (vytvoření produktu) ze specifikace EPI DMN API.
/// </summary>
public class ProductResourcePostV2
{
    /// <summary>
    /// Čas začátku události produktu.
    /// </summary>
    [JsonProperty("productEventStartTime")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? ProductEventStartTime { get; set; }

    /// <summary>
    /// Použitelné od.
    /// </summary>
    [JsonProperty("usableFrom")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? UsableFrom { get; set; }

    /// <summary>
    /// Skutečný stav produktu.
    /// </summary>
    [JsonProperty("actualState")]
    public string? ActualState { get; set; }

    /// <summary>
    /// Cena tarifu produktu.
    /// </summary>
    [JsonProperty("tariffPrice")]
    public int? TariffPrice { get; set; }

    /// <summary>
    /// Kód klientského profilu.
    /// </summary>
    [JsonProperty("clientProfileCode")]
    public string? ClientProfileCode { get; set; }

    /// <summary>
    /// Prodejní cena produktu.
    /// </summary>
    [JsonProperty("salePrice")]
    public int? SalePrice { get; set; }

    /// <summary>
    /// Identifikátor prodejní položky.
    /// </summary>
    [JsonProperty("saleItemId")]
    public int? SaleItemId { get; set; }

    /// <summary>
    /// Prodejný čas do.
    /// </summary>
    [JsonProperty("saleableTo")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? SaleableTo { get; set; }

    /// <summary>
    /// Prodejný čas od.
    /// </summary>
    [JsonProperty("saleableFrom")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? SaleableFrom { get; set; }

    /// <summary>
    /// Kód akce.
    /// </summary>
    [JsonProperty("promotionCode")]
    public string? PromotionCode { get; set; }

    /// <summary>
    /// Kód tarifu.
    /// </summary>
    [JsonProperty("tariffCode")]
    public string TariffCode { get; set; } = string.Empty;

    /// <summary>
    /// Kódovaný PGID.
    /// </summary>
    [JsonProperty("codedPGID")]
    public string CodedPGID { get; set; } = string.Empty;

    /// <summary>
    /// Kód produktu.
    /// </summary>
    [JsonProperty("pgid")]
    public string Pgid { get; set; } = string.Empty;

    /// <summary>
    /// Definice produktu - ID.
    /// </summary>
    [JsonProperty("productDefinitionId")]
    public int ProductDefinitionId { get; set; }

    /// <summary>
    /// Podtřída produktu.
    /// </summary>
    [JsonProperty("productSubclass")]
    public string? ProductSubclass { get; set; }

    /// <summary>
    /// Třída produktu.
    /// </summary>
    [JsonProperty("productClass")]
    public string ProductClass { get; set; } = string.Empty;

    /// <summary>
    /// Typ produktu.
    /// </summary>
    [JsonProperty("productType")]
    public string ProductType { get; set; } = string.Empty;

    /// <summary>
    /// Popis produktu.
    /// </summary>
    [JsonProperty("productDescription")]
    public string ProductDescription { get; set; } = string.Empty;

    /// <summary>
    /// Čas konce události produktu.
    /// </summary>
    [JsonProperty("productEventEndTime")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? ProductEventEndTime { get; set; }

    /// <summary>
    /// Akce na produktu.
    /// </summary>
    [JsonProperty("actionOnProduct")]
    public PostActionOnProduct ActionOnProduct { get; set; } = new();

    /// <summary>
    /// Jízdenka.
    /// </summary>
    [JsonProperty("transportTicketResource")]
    public TransportTicketResourcePost? TransportTicketResource { get; set; }

    /// <summary>
    /// Globální identifikátor operace.
    /// </summary>
    [JsonProperty("operationResourceGID")]
    public OperationResourceGID OperationResourceGID { get; set; } = new();

    /// <summary>
    /// Dodatečné atributy.
    /// </summary>
    [JsonProperty("additionalParameters")]
    public List<AdditionalParameterResource>? AdditionalParameters { get; set; }

    /// <summary>
    /// Set popisovatelů služeb produktu.
    /// </summary>
    [JsonProperty("setOfServiceRestriction")]
    public SetOfServiceRestrictionResource SetOfServiceRestriction { get; set; } = new();

    /// <summary>
    /// Informace o klientské kartě a o klientovi.
    /// </summary>
    [JsonProperty("clientIdIdForProductResource")]
    public ClientIdIdForProductPost ClientIdIdForProductResource { get; set; } = new();

    /// <summary>
    /// Související produkt.
    /// </summary>
    [JsonProperty("relatedProduct")]
    public RelatedProductResourcePost? RelatedProduct { get; set; }

    /// <summary>
    /// Identifikátor pOfferComp.
    /// </summary>
    [JsonProperty("pOfferCompId")]
    public int? POfferCompId { get; set; }

    /// <summary>
    /// Kód zdroje definice produktu.
    /// </summary>
    [JsonProperty("pDefinitionSourceCode")]
    public string PDefinitionSourceCode { get; set; } = string.Empty;

    /// <summary>
    /// PQR kód.
    /// </summary>
    [JsonProperty("PQRCode")]
    public string? PQRCode { get; set; }
}

/// <summary>
/// Akce na produktu (POST v2) – typ akce, zdroj, distributorCode, sourceActionId.
/// </summary>
public class PostActionOnProduct
{
    /// <summary>
    /// Efektivní čas akce.
    /// </summary>
    [JsonProperty("effectiveActionTime")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? EffectiveActionTime { get; set; }

    /// <summary>
    /// Typ akce.
    /// </summary>
    [JsonProperty("actionType")]
    public string ActionType { get; set; } = string.Empty;

    /// <summary>
    /// Řada zařízení.
    /// </summary>
    [JsonProperty("deviceSeries")]
    public string DeviceSeries { get; set; } = string.Empty;

    /// <summary>
    /// Typ zařízení.
    /// </summary>
    [JsonProperty("deviceType")]
    public string DeviceType { get; set; } = string.Empty;

    /// <summary>
    /// Kód distributora.
    /// </summary>
    [JsonProperty("distributorCode")]
    public string DistributorCode { get; set; } = string.Empty;

    /// <summary>
    /// Identifikátor zdrojové akce.
    /// </summary>
    [JsonProperty("sourceActionId")]
    public string SourceActionId { get; set; } = string.Empty;

    /// <summary>
    /// Zdroj akce.
    /// </summary>
    [JsonProperty("sourceCode")]
    public string SourceCode { get; set; } = string.Empty;
}

/// <summary>
/// Jízdenka pro POST v2 – počet check-in/out, platnost, validace.
/// </summary>
public class TransportTicketResourcePost
{
    /// <summary>
    /// Počet check-out.
    /// </summary>
    [JsonProperty("numberOfCheckOut")]
    public int? NumberOfCheckOut { get; set; }

    /// <summary>
    /// Identifikátor vozidla.
    /// </summary>
    [JsonProperty("vehicleIdentifier")]
    public string? VehicleIdentifier { get; set; }

    /// <summary>
    /// Aktivace ticketu od.
    /// </summary>
    [JsonProperty("activationFrom")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? ActivationFrom { get; set; }

    /// <summary>
    /// Ticket platí do.
    /// </summary>
    [JsonProperty("validTo")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? ValidTo { get; set; }

    /// <summary>
    /// Startovní destinace.
    /// </summary>
    [JsonProperty("startCode")]
    public string? StartCode { get; set; }

    /// <summary>
    /// Cíl destinace.
    /// </summary>
    [JsonProperty("destinationCode")]
    public string? DestinationCode { get; set; }

    /// <summary>
    /// Typ cíle destinace.
    /// </summary>
    [JsonProperty("destinationType")]
    public string? DestinationType { get; set; }

    /// <summary>
    /// První čas validace.
    /// </summary>
    [JsonProperty("firstValidationTime")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? FirstValidationTime { get; set; }

    /// <summary>
    /// Počet check-in.
    /// </summary>
    [JsonProperty("numberOfCheckIn")]
    public int? NumberOfCheckIn { get; set; }

    /// <summary>
    /// Ticket platí od.
    /// </summary>
    [JsonProperty("validFrom")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime? ValidFrom { get; set; }

    /// <summary>
    /// Zóny, ve kterých lze ticket používat.
    /// </summary>
    [JsonProperty("validOnTariffAreas")]
    public string? ValidOnTariffAreas { get; set; }

    /// <summary>
    /// Jízdy, na kterých lze ticket používat.
    /// </summary>
    [JsonProperty("validOnRides")]
    public string? ValidOnRides { get; set; }

    /// <summary>
    /// Linky, ve kterých lze ticket používat.
    /// </summary>
    [JsonProperty("validOnLines")]
    public string? ValidOnLines { get; set; }
}
