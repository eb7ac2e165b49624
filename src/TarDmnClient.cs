/*
 * Posts a tariff import order as JSON to the v1/tariffsimportorder endpoint and returns the raw
 * response body on success. Any non-success status becomes a TariffImportApiException carrying the
 * status code and, when it can be read, the parsed error body.
 */
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text;

namespace SOLNOZO.ADSApi.Clients;

public class TarDmnClient(HttpClient httpClient) : ITarDmnClient
{
    private readonly HttpClient _httpClient = httpClient;

    public async Task<string> CreateTariffImportOrderAsync(SPOTariffImportOrder order, string? spoDeviceId = null, string? spoRequestId = null, string? spoPreviousRequestId = null, CancellationToken cancellationToken = default)
    {
        var url = new StringBuilder();
        // The base address loses its trailing slash before the path is added, so a base ending in
        // /api/ yields /api/v1/tariffsimportorder and keeps its own path segment.
        url.Append(_httpClient.BaseAddress?.OriginalString.TrimEnd('/')).Append("/v1/tariffsimportorder");

        string stringData = JsonConvert.SerializeObject(order);
        var content = new StringContent(stringData, Encoding.UTF8, "application/json");
        var request = new HttpRequestMessage(HttpMethod.Post, url.ToString())
        {
            Content = content
        };

        // Each optional spo header is sent only when its value is non-empty.
        // TryAddWithoutValidation skips header format checks.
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

        using var response = await _httpClient.SendAsync(request, cancellationToken);

        if (response.IsSuccessStatusCode)
        {
            // The body is returned unparsed, and the caller reads it.
            return await response.Content.ReadAsStringAsync(cancellationToken);
        }
        else
        {
            ErrorResponse? errorResponse = null;

            try
            {
                // If the body can't be read as an ErrorResponse, errorResponse stays null, except
                // in the HTML 404 case below.
                errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponse>(cancellationToken: cancellationToken);

            }
            catch
            {
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    //this url not found is not a proper spo error from our backend, but usualy nginx or 404
                    if (response.Content.Headers.ContentType?.MediaType == "text/html")
                    {
                        errorResponse = new()
                        {
                            Status = response.StatusCode.ToString(),
                            Errors =
                            [
                                new()
                                {
                                    Message =  "Url not found",
                                    Code = response.StatusCode.ToString(),
                                    Details = "",
                                }
                            ],

                        };
                    }
                }

            }

            // Thrown for every non-success status, even when errorResponse is null.
            throw new TariffImportApiException((int)response.StatusCode, errorResponse);

        }

    }
}
