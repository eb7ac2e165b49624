/*
 * Obtains an OAuth 2.0 client-credentials access token from a configured token URL and caches it
 * in the instance until shortly before it expires. The constructor rejects options with an empty
 * TokenUrl, ClientId or ClientSecret. GetTokenAsync posts those values as a form, then stores the
 * returned token and its expiry.
 */
using Microsoft.Extensions.Options;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace SOLNOZO.ADSApi.Clients;

public class ClientCredentialsOptions
{
    public string TokenUrl { get; set; } = string.Empty;
    public string ClientId { get; set; } = string.Empty;
    public string ClientSecret { get; set; } = string.Empty;
}

public class ClientCredentialsTokenProvider : IClientCredentialsTokenProvider
{
    private readonly HttpClient _httpClient;
    private readonly ClientCredentialsOptions _options;

    private string? _cachedToken;
    /// <summary>
    /// Starting at MinValue, together with the null token, makes the first call always request a
    /// token.
    /// </summary>
    private DateTime _tokenExpiry = DateTime.MinValue;

    public ClientCredentialsTokenProvider(HttpClient httpClient, IOptions<ClientCredentialsOptions> options)
    {
        _httpClient = httpClient;
        _options = options.Value;

        if (string.IsNullOrEmpty(_options.TokenUrl))
            throw new InvalidOperationException("ClientCredentialsOptions:TokenUrl is not configured.");
        if (string.IsNullOrEmpty(_options.ClientId))
            throw new InvalidOperationException("ClientCredentialsOptions:ClientId is not configured.");
        if (string.IsNullOrEmpty(_options.ClientSecret))
            throw new InvalidOperationException("ClientCredentialsOptions:ClientSecret is not configured.");
    }

    public async Task<string?> GetTokenAsync(CancellationToken cancellationToken = default)
    {
        // Return cached token if still valid (with 30 s buffer)
        if (_cachedToken != null && DateTime.UtcNow < _tokenExpiry)
            return _cachedToken;

        var response = await _httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Post, _options.TokenUrl)
        {
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = _options.ClientId,
                ["client_secret"] = _options.ClientSecret
            })
        }, cancellationToken);

        // A non-success status throws HttpRequestException here instead of returning null. A
        // missing access_token returns null and leaves any earlier cached token untouched.
        response.EnsureSuccessStatusCode();

        var result = await response.Content.ReadFromJsonAsync<TokenResponse>(cancellationToken);
        if (result?.AccessToken == null) return null;

        _cachedToken = result.AccessToken;
        // The expiry is set 30 seconds early, so expires_in 3600 keeps the token for 3570 seconds.
        // An expires_in of 30 or less puts the expiry in the past, so the next call fetches again.
        _tokenExpiry = DateTime.UtcNow.AddSeconds(result.ExpiresIn - 30);
        return _cachedToken;
    }

    private sealed class TokenResponse
    {
        [JsonPropertyName("access_token")]
        public string? AccessToken { get; set; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
