/*
 * Sends a list of JSON Patch operations to the entitlementbase endpoint and maps the HTTP reply to
 * an AdsApiResult. PatchEntitlementBase_Async builds and sends the request, then passes the
 * still-open response to EnsureSuccessAsync. EnsureSuccessAsync turns a success status into OK, a
 * readable JSON error body into ApiError, and an unreadable body into UnexpectedErrror.
 * PatchEntitlementBaseAsync wraps the same call and copies the result into the older
 * CaiDmnPatchResult shape. It and the CaiDmn error types carry Obsolete with error set to true, so
 * naming them fails to compile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SOLNOZO.ADSApi.Clients.Models;

namespace SOLNOZO.ADSApi.Clients;

[Obsolete("Use AdsApiResult instead", true)]
public class CaiDmnErrorResponse
{
    [Newtonsoft.Json.JsonProperty("status")]
    public string? Status { get; set; }

    [Newtonsoft.Json.JsonProperty("errors")]
    public List<CaiDmnSpoException>? Errors { get; set; }
}

[Obsolete("Use AdsApiSpoException instead", true)]
public class CaiDmnSpoException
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
/// One JSON Patch operation. Value is typed object so any JSON value can be sent, and under
/// Newtonsoft's default settings a null Value is written as null.
/// </summary>
public class CaiDmnJsonPatchOperation
{
    [Newtonsoft.Json.JsonProperty("op")]
    public string Op { get; set; } = string.Empty;

    [Newtonsoft.Json.JsonProperty("path")]
    public string Path { get; set; } = string.Empty;

    [Newtonsoft.Json.JsonProperty("value")]
    public object? Value { get; set; }
}

public class CaiDmnClient : ICaiDmnClient
{
    private readonly HttpClient _httpClient;

    public CaiDmnClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    private string GetBaseUrl()
    {
        return _httpClient.BaseAddress?.OriginalString.TrimEnd('/') ?? "";
    }

    public async Task<AdsApiResult> PatchEntitlementBase_Async(List<CaiDmnJsonPatchOperation> operations, CancellationToken cancellationToken = default)
    {
        var url = new StringBuilder();
        url.Append(GetBaseUrl()).Append($"/v1/entitlementbase");

        var json = Newtonsoft.Json.JsonConvert.SerializeObject(operations);
        var content = new StringContent(json, Encoding.UTF8, "application/json");

        var httpRequest = new HttpRequestMessage(HttpMethod.Patch, url.ToString())
        {
            Content = content
        };

        // The using declaration disposes the response when the method returns. That happens only
        // after EnsureSuccessAsync has finished reading the body.
        using var response = await _httpClient.SendAsync(httpRequest, cancellationToken);
        return await EnsureSuccessAsync(response, "Patch entitlement base", cancellationToken);
    }

    [Obsolete("Use PatchEntitlementBase_Async instead", true)]
    public async Task<CaiDmnPatchResult> PatchEntitlementBaseAsync(List<CaiDmnJsonPatchOperation> operations, CancellationToken cancellationToken = default)
    {
        var result = await PatchEntitlementBase_Async(operations, cancellationToken);
        // Only StatusCode, Status and Error are copied, with each error entry copied field by
        // field. Success is never set and keeps its default of false.
        return new CaiDmnPatchResult() {
            StatusCode = result.StatusCode,
            Status = result.Status,
            Error = result.Error != null ? new CaiDmnErrorResponse() {
                Status = result.Error.Status,
                Errors = result.Error.Errors?.Select(e => new CaiDmnSpoException()
                {
                    Code = e.Code,
                    Details = e.Details,
                    Field = e.Field,
                    Message = e.Message
                }).ToList()
            } : null
        };
    }

    [Obsolete("Use AdsApiResult instead.")]
    public class CaiDmnPatchResult
    {
        [Obsolete("Use Status property instead.")]
        public bool Success { get; set; }
        public ExportAdsStatusEnum Status { get; set; }
        public int StatusCode { get; set; }
        public CaiDmnErrorResponse? Error { get; set; }
    }

    private static async Task<AdsApiResult> EnsureSuccessAsync(HttpResponseMessage response, string operationName, CancellationToken cancellationToken)
    {
        if (response.IsSuccessStatusCode)
        {
            return new AdsApiResult(ExportAdsStatusEnum.OK, "", (int)response.StatusCode);
        }
        try
        {
            // A body that is not valid JSON for AdsApiErrorResponse throws here and lands in the
            // catch.
            var apiResult = await response.Content.ReadFromJsonAsync<AdsApiErrorResponse>(cancellationToken);
            return new AdsApiResult(ExportAdsStatusEnum.ApiError, apiResult, (int)response.StatusCode);
        }
        catch (Exception ex)
        {
            var exceptionResult = new AdsApiErrorResponse
            {
                Status = response.StatusCode.ToString(),
                Errors = new List<AdsApiSpoException>()
                {
                    new AdsApiSpoException() { Code = response.StatusCode.ToString(), Message = ex.Message },
                }
            };
            // Walks the inner-exception chain so each nested message gets its own entry after the
            // outer one. For a JsonException wrapping one inner exception, the list holds two
            // entries, both coded with the status name, such as BadRequest.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException!;
                exceptionResult.Errors.Add(new AdsApiSpoException() { Code = response.StatusCode.ToString(), Message = ex.Message });
            }
            return new AdsApiResult(ExportAdsStatusEnum.UnexpectedErrror, exceptionResult, (int)response.StatusCode);
        }
    }
}
