using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// Odpověď GET /v2/products – stránkovaný seznam produktů.
/// Serializováno stejně jako API: _embedded, page.
/// </summary>
public class PagedModelProductResourceV2
{
    /// <summary>
    /// Vložené zdroje stránkovaného seznamu.
    /// </summary>
    [JsonProperty("_embedded")]
    public PagedModelProductResourceV2Embedded? Embedded { get; set; }

    /// <summary>
    /// Metadata stránkování.
    /// </summary>
    [JsonProperty("page")]
    public PageMetadata? Page { get; set; }
}

/// <summary>
/// Obsah _embedded: produkty, serializováno jako productResourceV2List.
/// </summary>
public class PagedModelProductResourceV2Embedded
{
    /// <summary>
    /// Both _embedded and this list can be absent when nothing matches, so callers must treat null
    /// as an empty page.
    /// </summary>
    [JsonProperty("productResourceV2List")]
    public List<ProductResourceV2>? ProductResourceV2List { get; set; }
}
