/*
 * Posts an action on a client id to the actionsonclientid endpoint and reports the outcome as an
 * AdsApiResult. ActionOnClientIdRequest, with its nested ActionOperationResourceGID, is serialized
 * with Newtonsoft, and the optional spo tracing ids go out as headers. A failed status is parsed
 * as an AdsApiErrorResponse into ApiError. If the body cannot be read that way, the result is
 * UnexpectedErrror with one entry per exception in the chain. PerformActionOnClientIdAsync wraps
 * the same call and turns every non-OK result into an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using SOLNOZO.ADSApi.Clients.Models;


namespace SOLNOZO.ADSApi.Clients;

public class ActionOnClientIdRequest
{
    [Newtonsoft.Json.JsonProperty("clientIdId")]
    public int? ClientIdId { get; set; }

    [Newtonsoft.Json.JsonProperty("cidActionCode")]
    public string? CidActionCode { get; set; }

    [Newtonsoft.Json.JsonProperty("clientIdToken")]
    public string? ClientIdToken { get; set; }

    [Newtonsoft.Json.JsonProperty("clientIdIdentifier")]
    public string? ClientIdIdentifier { get; set; }

    [Newtonsoft.Json.JsonProperty("clientIdType")]
    public string? ClientIdType { get; set; }

    /// <summary>
    /// This property is not nullable, so it is always serialized. Left unset, it is sent as
    /// DateTimeOffset's default value.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("effectiveDate")]
    public DateTimeOffset EffectiveDate { get; set; }

    [Newtonsoft.Json.JsonProperty("operationResourceGID")]
    public ActionOperationResourceGID? OperationResourceGID { get; set; }
}

public class ActionOperationResourceGID
{
    [Newtonsoft.Json.JsonProperty("operationSpoGid")]
    public string? OperationSpoGid { get; set; }

    [Newtonsoft.Json.JsonProperty("prevOperationSpoGid")]
    public string? PrevOperationSpoGid { get; set; }
}

public class ActionOnClientIdErrorResponse
{
    [Newtonsoft.Json.JsonProperty("status")]
    public string? Status { get; set; }

    [Newtonsoft.Json.JsonProperty("errors")]
    public List<ActionSpoException>? Errors { get; set; }
}

public class ActionSpoException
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

public class CidDmnClient : ICidDmnClient
{
    private readonly HttpClient _httpClient;

    public CidDmnClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// Obsolete with error set to true, so any reference to it fails to compile. It maps ApiError
    /// to HttpRequestException and any other non-OK status to Exception, both carrying
    /// result.Message. On OK it returns the response body text, which the success path passes in as
    /// the message.
    /// </summary>
    [Obsolete("Use PerformActionOnClientId_Async", true)]
    public async Task<string> PerformActionOnClientIdAsync(ActionOnClientIdRequest request, string? spoDeviceId = null, 
        string? spoRequestId = null, string? spoPreviousRequestId = null, CancellationToken cancellationToken = default)
    {
        var result = await PerformActionOnClientId_Async(request, spoDeviceId, spoRequestId, spoPreviousRequestId, cancellationToken);
        if (result.Status != ExportAdsStatusEnum.OK)
        {
            if (result.Status == ExportAdsStatusEnum.ApiError)
            {
                throw new HttpRequestException(result.Message);
            }
            else
            {
                throw new Exception(result.Message);
            }
        }
        return result.Message;
    }

    public async Task<AdsApiResult> PerformActionOnClientId_Async(ActionOnClientIdRequest request, string? spoDeviceId = null, 
        string? spoRequestId = null, string? spoPreviousRequestId = null, CancellationToken cancellationToken = default)
    {
        var url = new StringBuilder();
        url.Append(_httpClient.BaseAddress?.OriginalString.TrimEnd('/') ?? "")
           .Append($"/v1/actionsonclientid");

        var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
        var content = new StringContent(json, Encoding.UTF8, "application/json");

        var httpRequest = new HttpRequestMessage(HttpMethod.Post, url.ToString())
        {
            Content = content
        };
        
        // Each tracing header is added only when its argument is non-empty.
        // TryAddWithoutValidation skips header format checks, so the value is sent exactly as
        // given.
        if(!string.IsNullOrEmpty(spoDeviceId))
        {
            httpRequest.Headers.TryAddWithoutValidation("spo-deviceid", spoDeviceId);
        }

        if (!string.IsNullOrEmpty(spoRequestId))
        {
            httpRequest.Headers.TryAddWithoutValidation("spo-requestID", spoRequestId);
        }

        if (!string.IsNullOrEmpty(spoPreviousRequestId))
        {
            httpRequest.Headers.TryAddWithoutValidation("spo-previousrequestId", spoPreviousRequestId);
        }

        using var response = await _httpClient.SendAsync(httpRequest, cancellationToken);
        
        if (!response.IsSuccessStatusCode)
        {
            try
            {
                var apiError = await response.Content.ReadFromJsonAsync<AdsApiErrorResponse>(cancellationToken);
                // Message example: ClientIdIdentifier ABC with status 409 gives CidDmn - Action on
                // client id(ABC) failed (409). A null identifier leaves the parentheses empty.
                return new AdsApiResult(ExportAdsStatusEnum.ApiError, $"CidDmn - Action on client id({request.ClientIdIdentifier}) failed " + 
                    $"({(int)response.StatusCode})", (int)response.StatusCode, apiError);
            }
            catch (Exception ex)
            {
                var exceptionResult = new AdsApiResult(ExportAdsStatusEnum.UnexpectedErrror,
                    $"CidDmn - Action on client id({request.ClientIdIdentifier}) failed " +
                    $"({(int)response.StatusCode})", (int)response.StatusCode, new AdsApiErrorResponse()
                    {
                        Status = response.StatusCode.ToString(),
                        Errors = new List<AdsApiSpoException>()
                    });
                // The loop starts with the caught exception itself and follows InnerException
                // until it is null, adding the message and stack trace of each. A JsonException
                // with one inner exception therefore yields two entries.
                while (ex != null)
                {
                    var apiException = new AdsApiSpoException()
                    {
                        Code = "Exception",
                        Message = ex.Message,
                        Details = ex.StackTrace
                    };
                    exceptionResult.Error?.Errors?.Add(apiException);
                    ex = ex.InnerException!;
                }
                return exceptionResult;
            }
        }
        // On success the raw body text, not a parsed object, goes into the result.
        var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);
        return new AdsApiResult(ExportAdsStatusEnum.OK, responseContent, (int)response.StatusCode);
    }
}
