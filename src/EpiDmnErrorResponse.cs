using Newtonsoft.Json;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// Odpověď API EPI DMN při chybě (status a seznam chyb).
/// </summary>
public class EpiDmnErrorResponse
{
    /// <summary>
    /// Stav odpovědi.
    /// </summary>
    [JsonProperty("status")]
    public string? Status { get; set; }

    /// <summary>
    /// Seznam chyb SPO.
    /// </summary>
    [JsonProperty("errors")]
    public List<EpiDmnSpoException>? Errors { get; set; }
}
