/*
 * Calls the product endpoint of the EPI DMN API over an injected HttpClient, with a POST that
 * creates a product and a GET that searches products by filters. Both methods build the URL by
 * appending to the client's base address, optionally attach three correlation headers, send the
 * request and read the body as a string. Either method turns a non-success status into an
 * HttpRequestException whose message carries the API's error list when it can be parsed. The
 * create call returns the raw body, and the search call deserializes it into a paged model.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// EPI DMN API klient pro správu produktů
/// </summary>
public class EpiDmnClient : IEpiDmnClient
{
    /// <summary>
    /// Only its BaseAddress is read; headers go on each HttpRequestMessage, never on this client's
    /// defaults.
    /// </summary>
    private readonly HttpClient _httpClient;
    
    /// <summary>
    /// Inicializuje novou instanci EpiDmnClient.
    /// </summary>
    /// <param name="httpClient">HTTP klient pro volání API</param>
    public EpiDmnClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }
    
    /// <summary>
    /// Creates a new product with its operation in EPI DMN system.
    /// </summary>
    /// <param name="product">Product data according to API specification</param>
    /// <returns>Raw response content</returns>
    public async Task<string> CreateProductAsync(ProductResourcePostV2 product, string spoDeviceId = null, string spoRequestId = null, string spoPreviousRequestId = null)
    {
        var urlBuilder = new StringBuilder();
        // String concatenation keeps any path in the base address, and trimming its trailing slash
        // avoids a double slash: a base ending in /api/ yields .../api/v2/products.
        urlBuilder.Append(_httpClient.BaseAddress != null ? _httpClient.BaseAddress.OriginalString.TrimEnd('/') : "");
        urlBuilder.Append("/v2/products");
        // Date fields of the DTO go through DateTimeFormatForTarDmnConverter, so any that are not
        // UTC make serialization throw before a request is sent.
        var content = new StringContent(
            JsonConvert.SerializeObject(product),
            Encoding.UTF8,
            "application/json");
        var request = new HttpRequestMessage(HttpMethod.Post, urlBuilder.ToString()) { Content = content };
        // Each header is added only for a non-empty argument; TryAddWithoutValidation skips the
        // header value format checks, so the values go out as given.
        if (!string.IsNullOrEmpty(spoDeviceId))
            request.Headers.TryAddWithoutValidation("spo-deviceid", spoDeviceId);
        if (!string.IsNullOrEmpty(spoRequestId))
            request.Headers.TryAddWithoutValidation("spo-requestID", spoRequestId);
        if (!string.IsNullOrEmpty(spoPreviousRequestId))
            request.Headers.TryAddWithoutValidation("spo-previousrequestId", spoPreviousRequestId);

        var response = await _httpClient.SendAsync(request);
        
        // The body is read before the status check so the same text can feed either the return
        // value or the error message.
        var responseContent = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            string? errorDetail = "";
            try
            {
                // The detail becomes the error entries joined as "Code: Message; Code: Message";
                // if the body parses but has no errors list, the raw body is used instead.
                var apiError = JsonConvert.DeserializeObject<EpiDmnErrorResponse>(responseContent);
                errorDetail = apiError?.Errors != null ? string.Join("; ", apiError.Errors.Select(e => e.Code + ": " + e.Message)) : responseContent;
            }
            catch
            {
                // If the body is not valid JSON the detail stays empty, except for 404, where the
                // request URI is reported.
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                   errorDetail = $"Url not found: {response.RequestMessage.RequestUri}";
                }
            }
            // The status code is passed on so callers can branch on StatusCode instead of parsing
            // the message.
            throw new HttpRequestException(
                $"EPI DMN API error ({response.StatusCode}): {errorDetail}", null, response.StatusCode);
        }

        // Returned unparsed; callers must interpret the created product JSON themselves.
        return responseContent;
    }
    
    /// <summary>
    /// Paginated list of products for given criteria.
    /// </summary>
    /// <param name="query">Search criteria and pagination</param>
    /// <returns>PagedModel with list of products and page metadata</returns>
    public async Task<PagedModelProductResourceV2> FindProductsAsync(ProductFindQueryV2 query, string spoDeviceId = null, string spoRequestId = null, string spoPreviousRequestId = null)
    {
        var urlBuilder = new StringBuilder();
        urlBuilder.Append(_httpClient.BaseAddress != null ? _httpClient.BaseAddress.OriginalString.TrimEnd('/') : "");
        urlBuilder.Append("/v2/products");
        // Filled by the local function AddQueryParam below, so parameters appear in the query
        // string in the order of these calls.
        var queryParams = new List<string>();
        AddQueryParam("pageNumber", query.PageNumber);
        AddQueryParam("pageSize", query.PageSize);
        AddQueryParam("sort", query.Sort);
        AddQueryParam("actualStatus", query.ActualStatus);
        AddQueryParam("cardType", query.CardType);
        AddQueryParam("clientAccountId", query.ClientAccountId);
        AddQueryParam("clientId", query.ClientId);
        AddQueryParam("clientIdId", query.ClientIdId);
        AddQueryParam("clientIdIdentifier", query.ClientIdIdentifier);
        AddQueryParam("clientIdToken", query.ClientIdToken);
        AddQueryParam("clientIdType", query.ClientIdType);
        AddQueryParam("clientProfileCode", query.ClientProfileCode);
        AddQueryParam("codedPGID", query.CodedPGID);
        AddQueryParam("lastModificationDate", query.LastModificationDate);
        AddQueryParam("pDefinitionSourceCode", query.PDefinitionSourceCode);
        AddQueryParam("pgid", query.Pgid);
        AddQueryParam("priceCode", query.PriceCode);
        AddQueryParam("productClass", query.ProductClass);
        AddQueryParam("productType", query.ProductType);
        AddQueryParam("tariffCode", query.TariffCode);
        AddQueryParam("validOnDate", query.ValidOnDate);
        AddQueryParam("creationDateFrom", query.CreationDateFrom);
        AddQueryParam("creationDateTo", query.CreationDateTo);
        AddQueryParam("parentAccountId", query.ParentAccountId);
        // With no filters set, the URL stays bare, without a trailing question mark.
        if (queryParams.Count > 0)
        {
            urlBuilder.Append("?");
            urlBuilder.Append(string.Join("&", queryParams));
        }
        void AddQueryParam(string name, object? value)
        {
            // Null values, and further down values whose text is empty, are left out, so an empty
            // Sort string adds nothing to the query.
            if (value == null) return;
            string str;
            // DateTime is formatted with the invariant culture; a local time is converted to UTC
            // first, other kinds are taken as UTC; e.g. 14:30 local at UTC+1 is sent as ...T13:30:00Z.
            if (value is DateTime dt)
                str = (dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : dt).ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            else
                str = value.ToString() ?? "";
            if (string.IsNullOrEmpty(str)) return;
            // Name and value are both percent-escaped; a value of "a b&c" is sent as a%20b%26c.
            queryParams.Add($"{Uri.EscapeDataString(name)}={Uri.EscapeDataString(str)}");
        }

        var request = new HttpRequestMessage(HttpMethod.Get, urlBuilder.ToString());
        if (!string.IsNullOrEmpty(spoDeviceId))
            request.Headers.TryAddWithoutValidation("spo-deviceid", spoDeviceId);
        if (!string.IsNullOrEmpty(spoRequestId))
            request.Headers.TryAddWithoutValidation("spo-requestID", spoRequestId);
        if (!string.IsNullOrEmpty(spoPreviousRequestId))
            request.Headers.TryAddWithoutValidation("spo-previousrequestId", spoPreviousRequestId);

        var response = await _httpClient.SendAsync(request);
        
        var responseContent = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            string? errorDetail = "";
            try
            {
                var apiError = JsonConvert.DeserializeObject<EpiDmnErrorResponse>(responseContent);
                errorDetail = apiError?.Errors != null ? string.Join("; ", apiError.Errors.Select(e => e.Code + ": " + e.Message)) : responseContent;
            }
            catch
            {
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                   errorDetail = $"Url not found: {response.RequestMessage.RequestUri}";
                }
            }
            throw new HttpRequestException(
                $"EPI DMN API error ({response.StatusCode}): {errorDetail}", null, response.StatusCode);
        }

        // A body of null or an empty body deserializes to null, which is replaced by an empty
        // model, so the caller gets a non-null result whose Embedded and Page may still be null.
        return JsonConvert.DeserializeObject<PagedModelProductResourceV2>(responseContent) ?? new PagedModelProductResourceV2();
    }
}
