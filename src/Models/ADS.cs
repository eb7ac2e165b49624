/*
 * Carries the outcome of an export call as an AdsApiResult, which pairs a status value and a
 * numeric status code with an optional message and an optional error body. AdsApiErrorResponse and
 * AdsApiSpoException mirror a JSON error payload through Newtonsoft property names.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace SOLNOZO.ADSApi.Clients.Models;
public class AdsApiResult
{
    public string Message { get; set; } = "";
    public ExportAdsStatusEnum Status { get; set; }
    public int StatusCode { get; set; }
    public AdsApiErrorResponse? Error { get; set; }
    /// <summary>
    /// Formats only the status, code and message. Error is left out, so a result built from just an
    /// error body shows an empty message here.
    /// </summary>
    public override string ToString()
    {
        return $"Status: {Status}, StatusCode: {StatusCode}, Message: {Message}";
    }
    public AdsApiResult(ExportAdsStatusEnum exportAdsStatus, string message, int statusCode)
    {
        Status = exportAdsStatus;
        StatusCode = statusCode;
        Error = null;
        Message = message;
    }
    public AdsApiResult(ExportAdsStatusEnum exportAdsStatus, string message, int statusCode, AdsApiErrorResponse error)
    {
        Status = exportAdsStatus;
        StatusCode = statusCode;
        Error = error;
        Message = message;
    }
    /// <summary>
    /// Sets Message to an empty string, matching the property's initializer, because no message is
    /// passed to this overload.
    /// </summary>
    public AdsApiResult(ExportAdsStatusEnum exportAdsStatus, AdsApiErrorResponse error, int statusCode)
    {
        Status = exportAdsStatus;
        StatusCode = statusCode;
        Error = error;
        Message = "";
    }
}

public class AdsApiErrorResponse
{
    [JsonProperty("status")]
    public string? Status { get; set; }

    [JsonProperty("errors")]
    public List<AdsApiSpoException>? Errors { get; set; }
}

public class AdsApiSpoException
{
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("details")]
    public string? Details { get; set; }

    [JsonProperty("field")]
    public string? Field { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }
}
