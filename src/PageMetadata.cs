using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// Metadata stránkování (page.size, page.totalElements, page.totalPages, page.number).
/// </summary>
public class PageMetadata
{
    /// <summary>
    /// Maximální počet záznamů na stránku (limit).
    /// </summary>
    [JsonProperty("size")]
    public long? Size { get; set; }

    /// <summary>
    /// Celkový počet záznamů odpovídajících filtru.
    /// </summary>
    [JsonProperty("totalElements")]
    public long? TotalElements { get; set; }

    /// <summary>
    /// Celkový počet stránek.
    /// </summary>
    [JsonProperty("totalPages")]
    public long? TotalPages { get; set; }

    /// <summary>
    /// Index aktuální stránky.
    /// </summary>
    [JsonProperty("number")]
    public long? Number { get; set; }
}
