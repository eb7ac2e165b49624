/*
 * Tests queue answers with chained Answer calls before acting and then read Requests. Client wraps
 * this handler, so every call made through that HttpClient runs SendAsync. SendAsync copies the
 * method, absolute URL, headers and body into a Sent entry before it takes the next answer, so a
 * request is recorded even when its answer throws.
 */
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace SOLNOZO.ADSApi.Clients.Tests;

/// <summary>
/// Stands in for the network under a real HttpClient: records each request and answers with the
/// queued status and body (200 "{}" when nothing is queued); a queued null body throws instead.
/// </summary>
public class RecordingHandler : HttpMessageHandler
{
    /// <summary>
    /// Json parses Body on each read and throws when the body is empty or not JSON.
    /// </summary>
    public record Sent(HttpMethod Method, string Url, Dictionary<string, string> Headers, string Body)
    {
        public JsonNode Json => JsonNode.Parse(Body)!;
    }

    public List<Sent> Requests { get; } = new();
    private readonly Queue<(HttpStatusCode Status, string? Body, string MediaType)> _answers = new();

    /// <summary>
    /// Returning this lets answers chain in the order the calls will consume them.
    /// </summary>
    public RecordingHandler Answer(HttpStatusCode status, string? body = "{}", string mediaType = "application/json")
    {
        _answers.Enqueue((status, body, mediaType));
        return this;
    }

    /// <summary>
    /// The trailing slash makes relative paths such as v2/products resolve beneath /api/.
    /// </summary>
    public HttpClient Client() => new(this) { BaseAddress = new Uri("http://ads.test/api/") };

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Only request headers are kept, so Content-Type is not recorded. Lookups ignore case, and
        // a header with several values becomes one comma-joined string.
        var headers = request.Headers.ToDictionary(h => h.Key, h => string.Join(",", h.Value), StringComparer.OrdinalIgnoreCase);
        var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add(new Sent(request.Method, request.RequestUri!.AbsoluteUri, headers, body));
        // Answers are used first in, first out, one per request.
        var (status, text, mediaType) = _answers.Count > 0 ? _answers.Dequeue() : (HttpStatusCode.OK, "{}", "application/json");
        if (text == null) throw new IOException("connection reset");
        return new HttpResponseMessage(status) { Content = new StringContent(text, Encoding.UTF8, mediaType), RequestMessage = request };
    }
}
