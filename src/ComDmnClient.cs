/*
 * Queries companies from the v3 companies endpoint and returns the paged result.
 * FindCompaniesAsync turns each set CompanyFindQuery field into an escaped query parameter and
 * adds the optional spo tracing headers. It then deserializes the body with Newtonsoft into
 * PagedModelCompanyResourceLight, whose _embedded list holds CompanyResourceLight items. A failed
 * status is raised as an exception whose message carries the API's error codes, the raw body, or
 * the URL for a 404. The ComDmn error types are Obsolete with error set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using SOLNOZO.ADSApi.Clients.Models;
namespace SOLNOZO.ADSApi.Clients;

[Obsolete("Use AdsApiErrorResponse instead", true)]
public class ComDmnErrorResponse
{
    [Newtonsoft.Json.JsonProperty("status")]
    public string? Status { get; set; }

    [Newtonsoft.Json.JsonProperty("errors")]
    public List<ComDmnSpoException>? Errors { get; set; }
}

[Obsolete("Use AdsApiSpoException instead", true)]
public class ComDmnSpoException
{
    [Newtonsoft.Json.JsonProperty("code")]
    public string? Code { get; set; }

    [Newtonsoft.Json.JsonProperty("details")]
    public string? Details { get; set; }

    [Newtonsoft.Json.JsonProperty("field")]
    public string? Field { get; set; }

    [Newtonsoft.Json.JsonProperty("message")]
    public string? Message { get; set; }
}

/// <summary>
/// Each non-null property becomes one query parameter with a camel-case name; leaving a property
/// null omits it.
/// </summary>
public class CompanyFindQuery
{
    public int? PageNumber { get; set; }
    public int? PageSize { get; set; }
    public string? BusinessId { get; set; }
    public string? CompanyStatus { get; set; }
    public string? ComRoleCode { get; set; }
    public string? ShortName { get; set; }
    public string? RelationCode { get; set; }
    public DateTime? ValidOnDate { get; set; }
    public string? Sort { get; set; }
}

public class PagedModelCompanyResourceLight
{
    [Newtonsoft.Json.JsonProperty("_embedded")]
    public PagedModelCompanyResourceLightEmbedded? Embedded { get; set; }

    [Newtonsoft.Json.JsonProperty("page")]
    public PageMetadata? Page { get; set; }
}

public class PagedModelCompanyResourceLightEmbedded
{
    [Newtonsoft.Json.JsonProperty("companyResourceLightList")]
    public List<CompanyResourceLight>? CompanyResourceLightList { get; set; }
}

public class CompanyResourceLight
{
    [Newtonsoft.Json.JsonProperty("comId")]
    public int? ComId { get; set; }

    [Newtonsoft.Json.JsonProperty("companyStatus")]
    public string? CompanyStatus { get; set; }

    [Newtonsoft.Json.JsonProperty("businessId")]
    public string? BusinessId { get; set; }

    [Newtonsoft.Json.JsonProperty("companyData")]
    public List<CompanyDataResourceLight>? CompanyData { get; set; }
}

public class ComDmnClient : IComDmnClient
{
    private readonly HttpClient _httpClient;

    public ComDmnClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<PagedModelCompanyResourceLight> FindCompaniesAsync(CompanyFindQuery query,
        string? spoDeviceId = null, string? spoRequestId = null, string? spoPreviousRequestId = null)
    {
        var url = new StringBuilder();
        url.Append(_httpClient.BaseAddress?.OriginalString.TrimEnd('/') ?? "")
           .Append("/v3/companies");

        var queryParams = new List<string>();
        // Null values and values whose text is empty are skipped. DateTime is formatted with the
        // invariant culture and a literal Z, a local time converted to UTC first. Names
        // and values are percent-escaped.
        void Add(string name, object? value) { if (value != null) { var v = value is DateTime dt ? (dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : dt).ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture) : value.ToString() ?? ""; if (!string.IsNullOrEmpty(v)) queryParams.Add($"{Uri.EscapeDataString(name)}={Uri.EscapeDataString(v)}"); } }
        // Parameters appear in this fixed order. PageNumber 2 and ShortName A B, with nothing else
        // set, give ?pageNumber=2&shortName=A%20B. A DateTime of Unspecified kind is formatted as
        // is and still gets the Z suffix.
        Add("pageNumber", query.PageNumber);
        Add("pageSize", query.PageSize);
        Add("businessId", query.BusinessId);
        Add("companyStatus", query.CompanyStatus);
        Add("comRoleCode", query.ComRoleCode);
        Add("shortName", query.ShortName);
        Add("relationCode", query.RelationCode);
        Add("validOnDate", query.ValidOnDate);
        Add("sort", query.Sort);

        // With no parameters, the URL gets no question mark.
        if (queryParams.Count > 0)
            url.Append('?').Append(string.Join("&", queryParams));

        var request = new HttpRequestMessage(HttpMethod.Get, url.ToString());

        if (!string.IsNullOrEmpty(spoDeviceId))
        {
            request.Headers.TryAddWithoutValidation("spo-deviceid", spoDeviceId);
        }
        if (!string.IsNullOrEmpty(spoRequestId))
        {
            request.Headers.TryAddWithoutValidation("spo-requestID", spoRequestId);
        }
        if (!string.IsNullOrEmpty(spoPreviousRequestId))
        {
            request.Headers.TryAddWithoutValidation("spo-previousrequestId", spoPreviousRequestId);
        }

        var response = await _httpClient.SendAsync(request);
        var contentStr = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            var errorMessage = contentStr;
            try
            {
                var error = Newtonsoft.Json.JsonConvert.DeserializeObject<AdsApiErrorResponse>(contentStr);
                // Entries are joined as code: message, separated by semicolons, so two errors give
                // E1: bad; E2: worse. With no errors list, the raw body is kept.
                errorMessage = error?.Errors != null
                    ? string.Join("; ", error.Errors.Select(e => $"{e.Code}: {e.Message}"))
                    : contentStr;

                // This HttpRequestException is thrown inside the try, so the bare catch below
                // catches it. The caller gets a plain Exception with the same text for every
                // non-404 status.
                throw new HttpRequestException($"COM DMN API error ({response.StatusCode}): {errorMessage}",
                    default(Exception), response.StatusCode);
            }
            catch
            {
                // For a 404 the message is replaced by the request URL, whether or not the body
                // parsed.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    // When the JSON parse itself failed on a non-404, errorMessage still holds the
                    // raw body here.
                    errorMessage = $"Url not found: {response.RequestMessage!.RequestUri}";
                }
                // StatusCode prints as its enum name, so a 400 reads COM DMN API error
                // (BadRequest): followed by the message.
                throw new Exception($"COM DMN API error ({response.StatusCode}): {errorMessage}");
            }
        }

        // A body that deserializes to null yields an empty page object. Malformed JSON on a
        // success status throws from Newtonsoft.
        return Newtonsoft.Json.JsonConvert.DeserializeObject<PagedModelCompanyResourceLight>(contentStr) ?? new PagedModelCompanyResourceLight();
    }
}
