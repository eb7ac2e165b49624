/*
 * Request model for a tariff import order, together with the error types that go with it.
 * SPOTariffImportOrder is the root: an agency, a data date and a list of contracts
 * (SPOContactImport). Each contract holds its properties, restriction and usage-period codes,
 * localized descriptions and a list of tariffs. Each tariff (SPOTariffImport) carries value data,
 * optional special data, profile codes and descriptions. ErrorResponse and SpoException model an
 * error body, and TariffImportApiException pairs a status code with that parsed body.
 */
using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients
{
    /// <summary>
    /// Root object of an import; AgencyId is a plain int, so an unset value is written as 0.
    /// </summary>
    public class SPOTariffImportOrder
    {
        [JsonProperty("agencyId")]
        public int AgencyId { get; set; }

        /// <summary>
        /// Dates go through DateTimeFormatForTarDmnConverter instead of Newtonsoft's default date
        /// format; the same converter is used on the contract version dates.
        /// </summary>
        [JsonProperty("tariffDataDate")]
        [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
        public DateTime TariffDataDate { get; set; }

        /// <summary>
        /// Starts as an empty list, so an order built without contracts serializes as [] and not
        /// null.
        /// </summary>
        [JsonProperty("tariffsData")]
        public List<SPOContactImport> TariffsData { get; set; } = new();
    }

    /// <summary>
    /// One contract with its tariffs. String members initialized to string.Empty are written as ""
    /// when unset; members without an initializer stay null.
    /// </summary>
    public class SPOContactImport
    {
        [JsonProperty("cityId")]
        public int? CityId { get; set; }

        /// <summary>
        /// Non-nullable ints default to 0, so they are always written, while CityId, NetworkId and
        /// ValidityTime can be null.
        /// </summary>
        [JsonProperty("extContractId")]
        public int ExtContractId { get; set; }

        [JsonProperty("networkId")]
        public int? NetworkId { get; set; }

        [JsonProperty("offerOfCompany")]
        public int OfferOfCompany { get; set; }

        [JsonProperty("transContractId")]
        public int TransContractId { get; set; }

        [JsonProperty("transferAvailability")]
        public int TransferAvailability { get; set; }

        /// <summary>
        /// No initializer, so this stays null unless it is assigned, unlike the string.Empty
        /// defaults below.
        /// </summary>
        [JsonProperty("unitOfValidity")]
        public string UnitOfValidity { get; set; }

        [JsonProperty("validityTime")]
        public int? ValidityTime { get; set; }

        [JsonProperty("versionValidFrom")]
        [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
        public DateTime VersionValidFrom { get; set; }

        /// <summary>
        /// The only nullable date in the contract, still routed through the custom converter.
        /// </summary>
        [JsonProperty("versionValidTo")]
        [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
        public DateTime? VersionValidTo { get; set; }

        [JsonProperty("contractClass")]
        public string ContractClass { get; set; } = string.Empty;

        [JsonProperty("contractType")]
        public string ContractType { get; set; } = string.Empty;

        [JsonProperty("notes")]
        public string Notes { get; set; } = string.Empty;

        [JsonProperty("paymentType")]
        public string PaymentType { get; set; } = string.Empty;

        [JsonProperty("serviceType")]
        public string ServiceType { get; set; } = string.Empty;

        /// <summary>
        /// These four lists have no initializer, so they are null until assigned and, under
        /// Newtonsoft's default settings, serialize as JSON null rather than [].
        /// </summary>
        [JsonProperty("contractProperties")]
        public List<SPOContractProperty> ContractProperties { get; set; }

        [JsonProperty("restrictions")]
        public List<SPORestrictionImport> Restrictions { get; set; }

        [JsonProperty("contractUsagePeriods")]
        public List<SPOContractUsagePeriodImport> ContractUsagePeriods { get; set; }

        [JsonProperty("contractDescriptions")]
        public List<SPOContractDescriptionImport> ContractDescriptions { get; set; }

        /// <summary>
        /// Tariffs starts empty, unlike the four lists above.
        /// </summary>
        [JsonProperty("tariffs")]
        public List<SPOTariffImport> Tariffs { get; set; } = new();
    }

    /// <summary>
    /// Free-form attribute code/value pair attached to a contract.
    /// </summary>
    public class SPOContractProperty
    {
        [JsonProperty("additionalAttrCode")]
        public string AdditionalAttrCode { get; set; } = string.Empty;

        [JsonProperty("additionalAttrValue")]
        public string AdditionalAttrValue { get; set; } = string.Empty;
    }

    public class SPORestrictionImport
    {
        [JsonProperty("code")]
        public string Code { get; set; } = string.Empty;
    }

    public class SPOContractUsagePeriodImport
    {
        [JsonProperty("code")]
        public string Code { get; set; } = string.Empty;
    }

    public class SPOContractDescriptionImport
    {
        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;

        [JsonProperty("languageCode")]
        public string LanguageCode { get; set; } = string.Empty;

        [JsonProperty("shortDescri")]
        public string ShortDescri { get; set; } = string.Empty;
    }

    /// <summary>
    /// One tariff of a contract. TariffData and SpecialTariffData start null, while the profile and
    /// description lists start empty.
    /// </summary>
    public class SPOTariffImport
    {
        [JsonProperty("extSysId")]
        public int ExtSysId { get; set; }

        /// <summary>
        /// No initializer, so null unless assigned.
        /// </summary>
        [JsonProperty("unitOfValue")]
        public string UnitOfValue { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;

        [JsonProperty("fullDescription")]
        public string FullDescription { get; set; } = string.Empty;

        /// <summary>
        /// Left null when not set; there is no default instance.
        /// </summary>
        [JsonProperty("tariffData")]
        public SPOTariffDataImport TariffData { get; set; }

        [JsonProperty("specialTariffData")]
        public SPOSpecialTariffDataImport SpecialTariffData { get; set; }

        [JsonProperty("tariffProfiles")]
        public List<SPOTariffProfileImport> TariffProfiles { get; set; } = new();

        [JsonProperty("tariffDescriptions")]
        public List<SPOTariffDescriptionImport> TariffDescriptions { get; set; } = new();
    }

    /// <summary>
    /// Numeric tariff values: EndValue and Value are required ints defaulting to 0, while
    /// StartValue and ValidityTime are nullable.
    /// </summary>
    public class SPOTariffDataImport
    {
        [JsonProperty("endValue")]
        public int EndValue { get; set; }

        [JsonProperty("measureUnitType")]
        public string MeasureUnitType { get; set; } = string.Empty;

        [JsonProperty("startValue")]
        public int? StartValue { get; set; }

        [JsonProperty("validityTime")]
        public int? ValidityTime { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }

        [JsonProperty("volume")]
        public string Volume { get; set; } = string.Empty;
    }

    /// <summary>
    /// Optional trip- or line-specific tariff data; DestinationStop has no initializer, whereas
    /// LineId and TripId default to "".
    /// </summary>
    public class SPOSpecialTariffDataImport
    {
        [JsonProperty("destinationStop")]
        public string DestinationStop { get; set; }

        [JsonProperty("lineId")]
        public string LineId { get; set; } = string.Empty;

        [JsonProperty("stopOrderFrom")]
        public int? StopOrderFrom { get; set; }

        [JsonProperty("stopOrderTo")]
        public int? StopOrderTo { get; set; }

        [JsonProperty("tripId")]
        public string TripId { get; set; } = string.Empty;

        [JsonProperty("value")]
        public int Value { get; set; }
    }

    /// <summary>
    /// Wraps a single tariff profile code so that it serializes as an object under tProfileCode.
    /// </summary>
    public class SPOTariffProfileImport
    {
        [JsonProperty("tProfileCode")]
        public string TProfileCode { get; set; } = string.Empty;
    }

    public class SPOTariffDescriptionImport
    {
        [JsonProperty("languageCode")]
        public string LanguageCode { get; set; } = string.Empty;

        /// <summary>
        /// Unlike ShortDescri in SPOContractDescriptionImport, this has no string.Empty default, so
        /// it may be null.
        /// </summary>
        [JsonProperty("shortDescri")]
        public string ShortDescri { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;
    }

    /// <summary>
    /// Error body: a status string and a list of entries, both nullable, so a body missing either
    /// key still deserializes.
    /// </summary>
    public class ErrorResponse
    {
        [JsonProperty("status")]
        public string? Status { get; set; }
        [JsonProperty("errors")]
        public List<SpoException>? Errors { get; set; }
    }

    /// <summary>
    /// Same four keys and types as EpiDmnSpoException, declared as its own class.
    /// </summary>
    public class SpoException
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

    /// <summary>
    /// Exception carrying an integer status and the parsed error body, which may be null when no
    /// body could be read.
    /// </summary>
    public class TariffImportApiException : Exception
    {
        public int StatusCode { get; }
        public ErrorResponse? ErrorResponse { get; }

        /// <summary>
        /// The exception message contains only the status code, e.g. "API returned status 422"; the
        /// error details live in ErrorResponse.
        /// </summary>
        public TariffImportApiException(int statusCode, ErrorResponse? errorResponse)
            : base($"API returned status {statusCode}")
        {
            StatusCode = statusCode;
            ErrorResponse = errorResponse;
        }
    }

}
