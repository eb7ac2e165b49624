using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// Dodatečný atribut produktu (v2 – parameterCode, parameterValue).
/// </summary>
public class AdditionalParameterResource
{
    /// <summary>
    /// Kód parametru.
    /// </summary>
    [JsonProperty("parameterCode")]
    public string ParameterCode { get; set; } = string.Empty;

    /// <summary>
    /// Hodnota parametru.
    /// </summary>
    [JsonProperty("parameterValue")]
    public string ParameterValue { get; set; } = string.Empty;
}

/// <summary>
/// Globální identifikátor operace (operationSpoGid, prevOperationSpoGid).
/// </summary>
public class OperationResourceGID
{
    /// <summary>
    /// Globální identifikátor operace.
    /// </summary>
    [JsonProperty("operationSpoGid")]
    public string OperationSpoGid { get; set; } = string.Empty;

    /// <summary>
    /// Identifikátor předchozí operace.
    /// </summary>
    [JsonProperty("prevOperationSpoGid")]
    public string PrevOperationSpoGid { get; set; } = string.Empty;
}

/// <summary>
/// Omezení služeb produktu (setOfServiceRestriction).
/// </summary>
public class SetOfServiceRestrictionResource
{
    /// <summary>
    /// Seznam popisovatelů služeb produktu.
    /// </summary>
    [JsonProperty("serviceRestrictions")]
    public List<ServiceRestrictionResource>? ServiceRestrictions { get; set; }
}

/// <summary>
/// Jeden popisovatel služby (service, serviceOrder, serviceType).
/// </summary>
public class ServiceRestrictionResource
{
    /// <summary>
    /// Služba.
    /// </summary>
    [JsonProperty("service")]
    public string Service { get; set; } = string.Empty;

    /// <summary>
    /// Pořadí služby.
    /// </summary>
    [JsonProperty("serviceOrder")]
    public int ServiceOrder { get; set; }

    /// <summary>
    /// Typ služby.
    /// </summary>
    [JsonProperty("serviceType")]
    public string ServiceType { get; set; } = string.Empty;
}

/// <summary>
/// Informace o klientské kartě a klientovi pro POST v2 (clientIdIdForProductResource).
/// </summary>
public class ClientIdIdForProductPost
{
    /// <summary>
    /// Číslo karty.
    /// </summary>
    [JsonProperty("cardNumber")]
    public string? CardNumber { get; set; }

    /// <summary>
    /// Typ karty.
    /// </summary>
    [JsonProperty("cardType")]
    public string? CardType { get; set; }

    /// <summary>
    /// Token identifikátoru klienta.
    /// </summary>
    [JsonProperty("clientIdToken")]
    public string? ClientIdToken { get; set; }

    /// <summary>
    /// Identifikátor klienta.
    /// </summary>
    [JsonProperty("clientIdIdentifier")]
    public string? ClientIdIdentifier { get; set; }

    /// <summary>
    /// Typ identifikátoru.
    /// </summary>
    [JsonProperty("clientIdType")]
    public string ClientIdType { get; set; } = string.Empty;

    /// <summary>
    /// ID záznamu identifikátoru klienta.
    /// </summary>
    [JsonProperty("clientIdId")]
    public int? ClientIdId { get; set; }

    /// <summary>
    /// Identifikátor klientského účtu.
    /// </summary>
    [JsonProperty("clientAccountId")]
    public int ClientAccountId { get; set; }
}

/// <summary>
/// Propojení produktů (relatedProduct – codedPGID, relationType).
/// </summary>
public class RelatedProductResourcePost
{
    /// <summary>
    /// PG id kódované.
    /// </summary>
    [JsonProperty("codedPGID")]
    public string CodedPGID { get; set; } = string.Empty;

    /// <summary>
    /// Typ relace.
    /// </summary>
    [JsonProperty("relationType")]
    public string RelationType { get; set; } = string.Empty;
}
