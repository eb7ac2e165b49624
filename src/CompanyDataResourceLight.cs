using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// Zjednodušený DTO obchodní společnosti ADM.
/// </summary>
public class CompanyDataResourceLight
{
    /// <summary>
    /// Stav záznamu.
    /// </summary>
    [JsonProperty("stateCode")]
    public int? StateCode { get; set; }

    /// <summary>
    /// ID záznamu obchodní společnosti v ADM.
    /// </summary>
    [JsonProperty("companyDataId")]
    public int? CompanyDataId { get; set; }

    /// <summary>
    /// Daňový kód obchodní společnosti.
    /// </summary>
    [JsonProperty("taxCode")]
    public string? TaxCode { get; set; }

    /// <summary>
    /// Zkratka obchodní společnosti.
    /// </summary>
    [JsonProperty("shortName")]
    public string? ShortName { get; set; }

    /// <summary>
    /// Datum platnosti od.
    /// </summary>
    [JsonProperty("dateFrom")]
    public DateTime? DateFrom { get; set; }

    /// <summary>
    /// Datum platnosti do.
    /// </summary>
    [JsonProperty("dateTo")]
    public DateTime? DateTo { get; set; }

    /// <summary>
    /// Název obchodní společnosti.
    /// </summary>
    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// Popis obchodní společnosti.
    /// </summary>
    [JsonProperty("description")]
    public string? Description { get; set; }

    /// <summary>
    /// Seznam vazeb na jiné obchodní společnosti.
    /// </summary>
    [JsonProperty("companyRelations")]
    public List<CompanyRelationResource>? CompanyRelations { get; set; }

    /// <summary>
    /// Seznam rolí obchodní společnosti.
    /// </summary>
    [JsonProperty("companyRoles")]
    public List<CompanyRoleResource>? CompanyRoles { get; set; }

    /// <summary>
    /// Doplňkové parametry obchodní společnosti.
    /// </summary>
    [JsonProperty("additionalParameters")]
    public List<AdditionalParameterResource>? AdditionalParameters { get; set; }
}

/// <summary>
/// Vazba obchodní společnosti na jinou obchodní společnost (DTO ADM).
/// </summary>
public class CompanyRelationResource
{
    /// <summary>
    /// ID vazby obchodní společnosti na jinou obchodní společnost.
    /// </summary>
    [JsonProperty("relationComId")]
    public int? RelationComId { get; set; }

    /// <summary>
    /// Kód vazby obchodní společnosti na jinou obchodní společnost.
    /// </summary>
    [JsonProperty("relationCode")]
    public string? RelationCode { get; set; }
}

/// <summary>
/// Role obchodní společnosti (DTO ADM).
/// </summary>
public class CompanyRoleResource
{
    /// <summary>
    /// Role obchodní společnosti.
    /// </summary>
    [JsonProperty("companyRole")]
    public string? CompanyRole { get; set; }
}
