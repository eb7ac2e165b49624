/*
 * Defines the JSON models for resolving imported contract and tariff descriptions for an agency,
 * and a client that posts a request to the resolve endpoint. The response carries the resolved
 * contracts with their tariffs and descriptions, plus a list of issues. The client builds the URL
 * from the HttpClient's base address and serializes the request with Newtonsoft.Json. It reads the
 * body once and uses it for both outcomes: a success is deserialized into a response, and a
 * failure becomes an HttpRequestException whose message prefers structured error codes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using SOLNOZO.ADSApi.Clients.Models;

namespace SOLNOZO.ADSApi.Clients;

#region models

public class ResolveRequest
{
    [JsonProperty("agencyId")]
    public int AgencyId { get; set; }

    [JsonProperty("contracts")]
    public List<ResolveContractRequest> Contracts { get; set; } = new();
}

public class ResolveContractRequest
{
    [JsonProperty("tdContractKey")]
    public string TDContractKey { get; set; } = string.Empty;

    [JsonProperty("sourceName")]
    public string? SourceName { get; set; }

    [JsonProperty("tariffs")]
    public List<ResolveTariffRequest>? Tariffs { get; set; }
}

public class ResolveTariffRequest
{
    [JsonProperty("extSysId")]
    public int ExtSysId { get; set; }

    [JsonProperty("sourceName")]
    public string? SourceName { get; set; }
}

public class ResolveResponse
{
    [JsonProperty("agencyId")]
    public int AgencyId { get; set; }

    [JsonProperty("contracts")]
    public List<ResolvedContract> Contracts { get; set; } = new();

    [JsonProperty("issues")]
    public List<ResolveIssue> Issues { get; set; } = new();
}

public class ResolvedContract
{
    [JsonProperty("contractId")]
    public int ContractId { get; set; }

    [JsonProperty("tdContractKey")]
    public string TDContractKey { get; set; } = string.Empty;

    [JsonProperty("contractDescriptions")]
    public List<SPOContractDescriptionImport> ContractDescriptions { get; set; } = new();

    [JsonProperty("tariffs")]
    public List<ResolvedTariff> Tariffs { get; set; } = new();
}

public class ResolvedTariff
{
    [JsonProperty("extSysId")]
    public int ExtSysId { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; } = string.Empty;

    [JsonProperty("fullDescription")]
    public string FullDescription { get; set; } = string.Empty;

    [JsonProperty("tariffDescriptions")]
    public List<SPOTariffDescriptionImport> TariffDescriptions { get; set; } = new();
}

/// <summary>
/// With StringEnumConverter and the EnumMember values, an issue type is written and read as its
/// text form, so NewKey travels as "NEW_KEY" and not as a number.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum IssueType
{
    [EnumMember(Value = "MISSING")]
    Missing,

    [EnumMember(Value = "STALE")]
    Stale,

    [EnumMember(Value = "NEW_KEY")]
    NewKey,

    [EnumMember(Value = "COPIED")]
    Copied,

    [EnumMember(Value = "TD_NAME_CHANGED")]
    TdNameChanged
}

public class ResolveIssue
{
    [JsonProperty("transContractId")]
    public int TransContractId { get; set; }

    [JsonProperty("extSysId")]
    public int? ExtSysId { get; set; }

    [JsonProperty("languageCode")]
    public string? LanguageCode { get; set; }

    [JsonProperty("type")]
    public IssueType Type { get; set; }
}

#endregion

public interface ITariffTextsApiClient
{
    Task<ResolveResponse> ResolveImportDescriptionsAsync(ResolveRequest request, CancellationToken cancellationToken = default);
}

public class TariffTextsApiClient : ITariffTextsApiClient
{
    private readonly HttpClient _httpClient;

    public TariffTextsApiClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<ResolveResponse> ResolveImportDescriptionsAsync(ResolveRequest request, CancellationToken cancellationToken = default)
    {
        var urlBuilder = new StringBuilder();
        urlBuilder.Append(_httpClient.BaseAddress?.OriginalString.TrimEnd('/') ?? "");
        urlBuilder.Append("/v1/import-descriptions/resolve");

        var json = JsonConvert.SerializeObject(request);
        var httpRequest = new HttpRequestMessage(HttpMethod.Post, urlBuilder.ToString())
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };

        var response = await _httpClient.SendAsync(httpRequest, cancellationToken);
        // The body is read before the status check so the error path can build its message from
        // it.
        var content = await response.Content.ReadAsStringAsync(cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            var message = content;
            try
            {
                // If the body is not a parsable error response, the exception is swallowed and the
                // raw body remains the message. When the body does parse, its errors are joined as
                // "code: message" pairs separated by "; ".
                var error = JsonConvert.DeserializeObject<AdsApiErrorResponse>(content);
                if (error?.Errors != null)
                    message = string.Join("; ", error.Errors.Select(e => e.Code + ": " + e.Message));
            }
            catch { }
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // An empty 404 body or an HTML page is replaced by the requested URL, which
                // usually points to a wrong base address or route.
                if (string.IsNullOrEmpty(message) || message.StartsWith("<html>"))
                    message = $"Url not found: {response.RequestMessage?.RequestUri}";
            }
            // The status code is passed into the exception so callers can branch on it without
            // parsing the text.
            throw new HttpRequestException($"Tariff Texts API error ({response.StatusCode}): {message}", null, response.StatusCode);
        }

        // A body of "null" gives back an empty response with empty lists, not null.
        return JsonConvert.DeserializeObject<ResolveResponse>(content) ?? new ResolveResponse();
    }
}
