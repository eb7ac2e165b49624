/*
 * Tests how the authorization handler chooses the outgoing header, how the client-credentials
 * provider fetches, caches and refuses tokens, and the layout of device and request ids. The HTTP
 * tests rely on the recording handler using queued answers one per request, in order, and keeping
 * every request it saw.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Xunit;

namespace SOLNOZO.ADSApi.Clients.Tests;

public class AuthorizationHeaderHandlerTests
{
    private readonly RecordingHandler _http = new();
    private int _tokenCalls;

    /// <summary>
    /// Sends one product through a real EpiDmnClient and returns the Authorization header the
    /// handler put on it, or null when none was sent. xUnit makes a new instance for each test, so
    /// _tokenCalls counts the delegate calls of one test only.
    /// </summary>
    private async Task<string?> SendThroughHandler(string? incoming, string token)
    {
        var context = new DefaultHttpContext();
        if (incoming != null) context.Request.Headers.Authorization = incoming;
        var handler = new AuthorizationHeaderHandler(new HttpContextAccessor { HttpContext = context },
            () => { _tokenCalls++; return Task.FromResult(token); }) { InnerHandler = _http };
        await new EpiDmnClient(new HttpClient(handler) { BaseAddress = new Uri("http://ads.test/") }).CreateProductAsync(new ProductResourcePostV2());
        return _http.Requests.Last().Headers.GetValueOrDefault("Authorization");
    }

    [Fact]
    public async Task IncomingHeaderIsCopiedAsIs_WithoutAskingForToken()
    {
        Assert.Equal("Basic dXNlcjpwdw==", await SendThroughHandler("Basic dXNlcjpwdw==", "service-token"));
        Assert.Equal(0, _tokenCalls);
    }

    [Fact]
    public async Task WithoutIncomingHeader_TokenGoesAsBearer_AndNoTokenSendsNoHeader()
    {
        Assert.Equal("Bearer service-token", await SendThroughHandler(null, "service-token"));
        // An empty incoming header counts as absent, so the token is asked for again, and an empty
        // token means no header at all. With one token call per send, the count is 2.
        Assert.Null(await SendThroughHandler("", ""));
        Assert.Equal(2, _tokenCalls);
    }
}

public class ClientCredentialsTokenProviderTests
{
    private readonly RecordingHandler _http = new();

    private ClientCredentialsTokenProvider Provider(string tokenUrl = "http://auth.test/connect/token", string clientId = "cid", string secret = "s3cret")
        => new(new HttpClient(_http), Options.Create(new ClientCredentialsOptions { TokenUrl = tokenUrl, ClientId = clientId, ClientSecret = secret }));

    [Fact]
    public async Task GetsTokenByFormPost_AndCachesIt()
    {
        _http.Answer(HttpStatusCode.OK, "{\"access_token\":\"T1\",\"expires_in\":3600}");
        var provider = Provider();

        Assert.Equal("T1", await provider.GetTokenAsync());
        Assert.Equal("T1", await provider.GetTokenAsync());

        // With expires_in 3600 the second call uses the cached token, so only one form POST is
        // sent, with its fields in this order.
        var sent = Assert.Single(_http.Requests);
        Assert.Equal((HttpMethod.Post, "http://auth.test/connect/token"), (sent.Method, sent.Url));
        Assert.Equal("grant_type=client_credentials&client_id=cid&client_secret=s3cret", sent.Body);
    }

    [Fact]
    public void MissingOption_IsRefused()
    {
        // The constructor checks the options, so any one empty value throws before any request is
        // made.
        Assert.Throws<InvalidOperationException>(() => Provider(tokenUrl: ""));
        Assert.Throws<InvalidOperationException>(() => Provider(clientId: ""));
        Assert.Throws<InvalidOperationException>(() => Provider(secret: ""));
    }

    [Fact]
    public async Task ShortLivedOrMissingToken_IsFetchedAgain_AndErrorsThrow()
    {
        // Traced: T1 with expires_in 30 is not reused, so the second call fetches again and gets
        // {}, which returns null. The third call fetches T2. On the last call the fresh provider
        // takes the 401 and throws HttpRequestException, which gives 4 requests on the shared
        // handler.
        _http.Answer(HttpStatusCode.OK, "{\"access_token\":\"T1\",\"expires_in\":30}")
            .Answer(HttpStatusCode.OK, "{}")
            .Answer(HttpStatusCode.OK, "{\"access_token\":\"T2\",\"expires_in\":3600}")
            .Answer(HttpStatusCode.Unauthorized);
        var provider = Provider();

        Assert.Equal("T1", await provider.GetTokenAsync());
        Assert.Null(await provider.GetTokenAsync());
        Assert.Equal("T2", await provider.GetTokenAsync());
        await Assert.ThrowsAsync<HttpRequestException>(() => Provider().GetTokenAsync());
        Assert.Equal(4, _http.Requests.Count);
    }
}

public class SpoDeviceIdGeneratorTests
{
    private static string Decode(string id) => Encoding.UTF8.GetString(Convert.FromBase64String(id));

    [Fact]
    public void MakesDeviceAndRequestIds()
    {
        var generator = new SpoDeviceIdGenerator();
        var before = DateTime.Now;

        var device = Decode(generator.Generate_spo_deviceid());
        var request = Decode(generator.Generate_spo_requestid());

        // The first id of a new generator decodes to 127~, then the local time as HHmmss, then the
        // counter 00. The request id is 11 followed by the local date as yyyyMMdd.
        Assert.Matches(new Regex(@"^127~\d{6}00$"), device);
        Assert.InRange(TimeSpan.ParseExact(device[4..10], "hhmmss", null), before.TimeOfDay.Add(TimeSpan.FromSeconds(-1)), DateTime.Now.TimeOfDay);
        Assert.Equal("11" + DateTime.Now.ToString("yyyyMMdd"), request);
    }

    [Fact]
    public void DeviceIds_CountUpWithinASecond_AndStayUniqueOverHundred()
    {
        var generator = new SpoDeviceIdGenerator();

        var ids = Enumerable.Range(0, 101).Select(_ => Decode(generator.Generate_spo_deviceid())).ToList();

        Assert.Equal(101, ids.Distinct().Count());
        // Within one second the counter grows by one, and it restarts at 00 when the second
        // changes. Comparing with int.Parse lets a counter past 99 pass, as in 99 followed by 100.
        Assert.All(ids.Zip(ids.Skip(1)), pair => Assert.True(
            pair.First[4..10] == pair.Second[4..10]
                ? int.Parse(pair.Second[10..]) == int.Parse(pair.First[10..]) + 1
                : pair.Second[10..] == "00"));
    }
}
