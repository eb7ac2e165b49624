// Stand-in for the remote services of the fare system and their token server, for the example and
// manual runs only: products, validations, companies, actions on client ids, entitlements, tariff
// import orders and tariff texts, kept in memory. It answers only the routes that the library calls.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

// Every route except /connect/token needs a bearer token that this process issued itself. Issued
// tokens stay in the set for the life of the process whatever expires_in says. All stores are in
// memory under one lock and are lost on restart, and companies.json is read once at start. The
// list routes match the known query names by exact text, refuse any other name with 400, and page
// from pageNumber 0 with a default pageSize of 20. Errors carry a status name and a list of code
// and message pairs.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

var client = app.Configuration.GetSection("Client");
var companies = JsonNode.Parse(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "companies.json")))!
    .AsArray().OfType<JsonObject>().ToList();
var gate = new object();
var tokens = new HashSet<string>();
var products = new List<JsonObject>();
var validationSets = new Dictionary<string, JsonObject>();
var actions = new List<JsonObject>();
var entitlements = new Dictionary<string, JsonObject>();
var latestOrders = new Dictionary<int, JsonObject>();
string[] productFields = ["productId", "codedPGID", "pgid", "tariffCode", "productType", "productClass", "productSubclass",
    "clientProfileCode", "actualState", "pDefinitionSourceCode", "productDefinitionId", "pOfferCompId", "promotionCode", "PQRCode"];

static string? Text(JsonNode? node) => node is JsonValue ? node.ToString() : node?.ToJsonString();
static bool Has(JsonObject? item, string name) => !string.IsNullOrEmpty(Text(item?[name]));
static async Task<JsonNode?> Body(HttpRequest request)
{
    try { return await JsonNode.ParseAsync(request.Body); }
    catch (JsonException) { return null; }
}
static IResult Error(int status, string code, string message) => Results.Json(new JsonObject
{
    ["status"] = ((System.Net.HttpStatusCode)status).ToString(),
    ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["message"] = message }),
}, statusCode: status);

// Filters every query parameter but the paging ones, then pages the result the way the services do.
static IResult Page(IQueryCollection query, IEnumerable<JsonObject> items, string[] filters,
    Func<JsonObject, string, string, bool> matches, string listName)
{
    foreach (var (name, value) in query)
    {
        if (name is "pageNumber" or "pageSize") continue;
        if (!filters.Contains(name)) return Error(400, "UNKNOWN_FILTER", $"Unknown filter '{name}'");
        items = items.Where(item => matches(item, name, value.ToString())).ToList();
    }
    if (!int.TryParse(query["pageNumber"].FirstOrDefault() ?? "0", out var number) || number < 0
        || !int.TryParse(query["pageSize"].FirstOrDefault() ?? "20", out var size) || size < 1)
        return Error(400, "INVALID_PAGE", "pageNumber must be 0 or more and pageSize 1 or more");
    var all = items.ToList();
    var onPage = all.Skip(number * size).Take(size).Select(item => item.DeepClone()).ToArray();
    var result = new JsonObject();
    if (onPage.Length > 0) result["_embedded"] = new JsonObject { [listName] = new JsonArray(onPage) };
    result["page"] = new JsonObject { ["size"] = size, ["totalElements"] = all.Count, ["totalPages"] = (all.Count + size - 1) / size, ["number"] = number };
    return Results.Json(result);
}

app.Use(async (context, next) =>
{
    var header = context.Request.Headers.Authorization.ToString();
    bool issued;
    lock (gate) issued = header.StartsWith("Bearer ") && tokens.Contains(header[7..]);
    if (context.Request.Path != "/connect/token" && !issued)
    {
        await Error(401, "UNAUTHORIZED", "A bearer token from /connect/token is required").ExecuteAsync(context);
        return;
    }
    await next();
});

app.MapPost("/connect/token", async (HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    var (id, secret) = (client["ClientId"], client["ClientSecret"]);
    if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(id) || string.IsNullOrEmpty(secret)
        || form["client_id"] != id || form["client_secret"] != secret)
        return Error(401, "INVALID_CLIENT", "Unknown client or grant type");
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    lock (gate) tokens.Add(token);
    return Results.Json(new JsonObject { ["access_token"] = token, ["expires_in"] = 3600 });
});

app.MapPost("/v2/products", async (HttpRequest request) =>
{
    var product = await Body(request) as JsonObject;
    var coded = Text(product?["codedPGID"]);
    lock (gate)
    {
        if (product == null || string.IsNullOrEmpty(coded) || products.Any(p => Text(p["codedPGID"]) == coded))
            return Error(422, "INVALID_PRODUCT", $"codedPGID '{coded}' is empty or already stored");
        product["productId"] = products.Count + 1;
        products.Add(product);
        return Results.Json(product.DeepClone(), statusCode: 201);
    }
});

app.MapGet("/v2/products", (HttpRequest request) =>
{
    lock (gate)
        return Page(request.Query, products, productFields, (p, name, value) => Text(p[name]) == value, "productResourceV2List");
});

app.MapPost("/v2/setofvalidations", async (HttpRequest request) =>
{
    var set = await Body(request) as JsonObject;
    if (set?["validations"] is not JsonArray validations)
        return Error(422, "INVALID_SET", "validations are missing");
    var key = Text(set["transactionUniqueIdentifier"]) ?? "";
    lock (gate)
    {
        foreach (var coded in validations.Select(v => Text(v?["validatedProduct"]?["codedPGID"])))
            if (!products.Any(p => Text(p["codedPGID"]) == coded))
                return Error(422, "UNKNOWN_PRODUCT", $"No product with codedPGID '{coded}'");
        if (validationSets.ContainsKey(key))
            return Error(409, "DUPLICATE_SET", $"transactionUniqueIdentifier '{key}' was stored before");
        validationSets[key] = set;
        return Results.Json(set.DeepClone(), statusCode: 201);
    }
});

app.MapGet("/v3/companies", (HttpRequest request) => Page(request.Query, companies,
    ["businessId", "companyStatus", "comRoleCode", "shortName"], (company, name, value) => name switch
    {
        "comRoleCode" => company["companyData"]!.AsArray().Any(d => d!["companyRoles"]!.AsArray().Any(r => Text(r!["companyRole"]) == value)),
        "shortName" => company["companyData"]!.AsArray().Any(d => Text(d!["shortName"]) == value),
        _ => Text(company[name]) == value,
    }, "companyResourceLightList"));

app.MapPost("/v1/actionsonclientid", async (HttpRequest request) =>
{
    var action = await Body(request) as JsonObject;
    if (!Has(action, "cidActionCode") || !(Has(action, "clientIdId") || Has(action, "clientIdIdentifier") || Has(action, "clientIdToken")))
        return Error(422, "INVALID_ACTION", "cidActionCode and one of clientIdId, clientIdIdentifier, clientIdToken are required");
    lock (gate) actions.Add(action!);
    return Results.Json(action!.DeepClone(), statusCode: 201);
});

app.MapPatch("/v1/entitlementbase", async (HttpRequest request) =>
{
    if (await Body(request) is not JsonArray operations)
        return Error(422, "INVALID_PATCH", "A JSON-patch array is expected");
    var steps = new List<(string Op, string Uid, string Field, JsonNode? Value)>();
    foreach (var operation in operations.Select(o => o as JsonObject))
    {
        var op = Text(operation?["op"]);
        var path = (Text(operation?["path"]) ?? "").Split('/');
        if (op is not ("add" or "replace" or "remove") || path.Length != 3 || path[0] != "" || path[1] == "" || path[2] == "")
            return Error(422, "INVALID_PATCH", $"Unsupported operation '{op}' on '{Text(operation?["path"])}'");
        steps.Add((op, path[1], path[2], operation!["value"]?.DeepClone()));
    }
    lock (gate)
        foreach (var (op, uid, field, value) in steps)
        {
            if (!entitlements.TryGetValue(uid, out var entitlement))
                entitlements[uid] = entitlement = new JsonObject { ["entitlementUID"] = uid };
            if (op == "remove") entitlement.Remove(field);
            else entitlement[field] = value;
        }
    return Results.NoContent();
});

app.MapPost("/v1/tariffsimportorder", async (HttpRequest request) =>
{
    var order = await Body(request) as JsonObject;
    if (order?["agencyId"] is not JsonValue agency || !agency.TryGetValue<int>(out var agencyId) || order["tariffsData"] is not JsonArray)
        return Error(422, "INVALID_ORDER", "agencyId and tariffsData are required");
    lock (gate) latestOrders[agencyId] = order;
    return Results.Json(order.DeepClone(), statusCode: 201);
});

app.MapPost("/v1/import-descriptions/resolve", async (HttpRequest request) =>
{
    if (await Body(request) is not JsonObject body || body["agencyId"] is not JsonValue agency || !agency.TryGetValue<int>(out var agencyId))
        return Error(422, "INVALID_REQUEST", "agencyId is required");
    JsonObject? order;
    lock (gate) order = latestOrders.GetValueOrDefault(agencyId)?.DeepClone().AsObject();
    var stored = (order?["tariffsData"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
    var contracts = new JsonArray();
    var issues = new JsonArray();
    JsonObject Issue(JsonNode? transContractId, JsonNode? extSysId, string type) =>
        new() { ["transContractId"] = transContractId?.DeepClone(), ["extSysId"] = extSysId?.DeepClone(), ["type"] = type };
    foreach (var requested in (body["contracts"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
    {
        var key = Text(requested["tdContractKey"]);
        var contract = stored.FirstOrDefault(c => Text(c["transContractId"]) == key);
        if (contract == null)
        {
            issues.Add(Issue(int.TryParse(key, out var number) ? number : 0, null, "NEW_KEY"));
            continue;
        }
        var tariffs = (contract["tariffs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
        var wanted = (requested["tariffs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(t => t["extSysId"]).ToList();
        var resolved = new JsonArray();
        foreach (var extSysId in wanted.Count > 0 ? wanted : tariffs.Select(t => t["extSysId"]))
        {
            var tariff = tariffs.FirstOrDefault(t => Text(t["extSysId"]) == Text(extSysId));
            if (tariff == null) issues.Add(Issue(contract["transContractId"], extSysId, "MISSING"));
            else resolved.Add(new JsonObject
            {
                ["extSysId"] = extSysId?.DeepClone(),
                ["description"] = tariff["description"]?.DeepClone(),
                ["fullDescription"] = tariff["fullDescription"]?.DeepClone(),
                ["tariffDescriptions"] = tariff["tariffDescriptions"]?.DeepClone() ?? new JsonArray(),
            });
        }
        contracts.Add(new JsonObject
        {
            ["contractId"] = contract["extContractId"]?.DeepClone(),
            ["tdContractKey"] = key,
            ["contractDescriptions"] = contract["contractDescriptions"]?.DeepClone() ?? new JsonArray(),
            ["tariffs"] = resolved,
        });
    }
    return Results.Json(new JsonObject { ["agencyId"] = agencyId, ["contracts"] = contracts, ["issues"] = issues });
});

app.Run();
