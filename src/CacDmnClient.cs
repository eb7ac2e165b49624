/*
 * Sends a JSON PATCH of an entitlement status to the entitlementbase endpoint and turns every
 * outcome into a CacPatchResult instead of throwing. CacDmnClient serializes an
 * EntitlementBasePatchRequest with Newtonsoft. It treats 204 as the only success and otherwise
 * parses the body into a CacErrorResponse made of CacSpoException entries. The client and the
 * request type both carry Obsolete with error set to true, so any code that names them fails to
 * compile.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using SOLNOZO.ADSApi.Clients;

namespace SOLNOZO.ADSApi.Clients
{
    [Obsolete("Use CaiDmnClient instead.", true)]
    public class CacDmnClient : ICacDmnClient
    {
        private readonly HttpClient _httpClient;

        public CacDmnClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        [Obsolete("Use CaiDmnClient.PatchEntitlementBaseAsync instead.", true)]
        public async Task<CacPatchResult> UpdateEntitlementStatusAsync(EntitlementBasePatchRequest request)
        {
            var url = new StringBuilder();
            url.Append(_httpClient.BaseAddress?.OriginalString.TrimEnd('/') ?? "")
               .Append($"/v1/entitlementbase");

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            HttpResponseMessage? response = null;
            try
            {
                var httpRequest = new HttpRequestMessage(HttpMethod.Patch, url.ToString())
                {
                    Content = content
                };

                response = await _httpClient.SendAsync(httpRequest);

                // Only 204 No Content counts as success. A 200 with a body falls through to the
                // error path and is parsed as a CacErrorResponse.
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    return new CacPatchResult { Success = true, StatusCode = (int)response.StatusCode };
                }

                var contentStr = await response.Content.ReadAsStringAsync();
                var error = Newtonsoft.Json.JsonConvert.DeserializeObject<CacErrorResponse>(contentStr);
                return new CacPatchResult { Success = false, StatusCode = (int)response.StatusCode, Error = error };
            }
            catch (Exception ex)
            {
                // response is still null when SendAsync itself threw. So this branch runs only
                // when a 404 response arrived and reading or parsing its body then threw.
                if (response?.StatusCode == HttpStatusCode.NotFound)
                {
                    var retVal = new CacPatchResult
                    {
                        Success = false,
                        StatusCode = (int)response.StatusCode,
                        Error = new CacErrorResponse
                        {
                            Status = "Exception",
                            Errors = new List<CacSpoException>(1)
                            {
                                new CacSpoException { Message = $"Service not found" }
                            }
                        }
                    };
                    if (ex.InnerException != null)
                    {
                        retVal.Error.Errors.Add(new CacSpoException
                        {
                            Message = $"{ex.InnerException.Message}"
                        });
                    }
                    return retVal;
                }

                // Any other failure ends here, including a non-404 response whose body could not
                // be parsed. It reports StatusCode 0 with the exception message as the single
                // error.
                return new CacPatchResult
                {
                    Success = false,
                    StatusCode = 0,
                    Error = new CacErrorResponse
                    {
                        Status = "Exception",
                        Errors = new List<CacSpoException>(1)
                        {
                            new CacSpoException { Message = $"{ex.Message}" }
                        }
                    }
                };
            }
        }
    }
    /// <summary>
    /// Outcome of the PATCH. Success is true only for 204, and Error is left null in that case.
    /// StatusCode is 0 when an exception occurred outside the 404 case.
    /// </summary>
    public class CacPatchResult
    {
        public bool Success { get; set; }
        public int StatusCode { get; set; }
        public CacErrorResponse? Error { get; set; }
    }

    public class CacErrorResponse
    {
        [Newtonsoft.Json.JsonProperty("status")]
        public string? Status { get; set; }

        [Newtonsoft.Json.JsonProperty("errors")]
        public List<CacSpoException>? Errors { get; set; }
    }

    public class CacSpoException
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
    /// Required and MaxLength(8) are DataAnnotations checks that take effect only where a validator
    /// runs. The client itself serializes the object without validating it.
    /// </summary>
    [Obsolete("Use CaiDmnClient instead.", true)]
    public class EntitlementBasePatchRequest
    {
        [Newtonsoft.Json.JsonProperty("entitlementStatus")]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.MaxLength(8)]
        public string EntitlementStatus { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("entitlementUID")]
        [System.ComponentModel.DataAnnotations.Required]
        public string EntitlementUID { get; set; } = string.Empty;
    }
}
