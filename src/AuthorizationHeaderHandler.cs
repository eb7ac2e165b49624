using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// DelegatingHandler that adds the logged-in user's JWT to every outbound HTTP request.
/// </summary>
public class AuthorizationHeaderHandler : DelegatingHandler
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly Func<Task<string>>? _tokenProvider;

    public AuthorizationHeaderHandler(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public AuthorizationHeaderHandler(IHttpContextAccessor httpContextAccessor, Func<Task<string>> tokenProvider)
    {
        _httpContextAccessor = httpContextAccessor;
        _tokenProvider = tokenProvider;
    }

    /// <summary>
    /// The incoming user's header wins; the token provider is asked only when that header is
    /// missing or empty, so a logged-in request never costs a token call.
    /// </summary>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Forward the Authorization header from the current user's HTTP context (user-to-service propagation)
        var authHeader = _httpContextAccessor.HttpContext?.Request.Headers[HeaderNames.Authorization].ToString();
        if (!string.IsNullOrEmpty(authHeader))
        {
            // The header value is copied verbatim with no validation, so whatever scheme the
            // caller used is passed on unchanged.
            request.Headers.TryAddWithoutValidation(HeaderNames.Authorization, authHeader);
        }
        else if (_tokenProvider != null)
        {
            // Fall back to client-credentials token for background scenarios
            var token = await _tokenProvider();
            // An empty or null token sends the request without any Authorization header rather
            // than failing here.
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        }

        return await base.SendAsync(request, cancellationToken);
    }
}
