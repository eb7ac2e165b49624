/*
 * Checks the service clients against a recording handler: the method and URL each sends, the spo-
 * headers, the JSON body, how query objects become URLs, and how failures are reported. Failure
 * reporting differs by client: EPI, Val and Tariff Texts throw HttpRequestException, COM throws a
 * plain Exception, Cid and Cai return a result with a status, and the tariff import client throws
 * TariffImportApiException.
 */
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using SOLNOZO.ADSApi.Clients.Models;
using Xunit;

namespace SOLNOZO.ADSApi.Clients.Tests;

public class ClientTests
{
    /// <summary>
    /// Holds two API errors. Clients that flatten them into a message are expected to join them as
    /// code: message pairs separated by a semicolon, giving E1: bad; E2: worse.
    /// </summary>
    private const string Errors = "{\"status\":\"BAD\",\"errors\":[{\"code\":\"E1\",\"message\":\"bad\"},{\"code\":\"E2\",\"message\":\"worse\"}]}";
    private readonly RecordingHandler _http = new();

    [Fact]
    public async Task EpiDmn_CreatesProduct_AndFindsProducts()
    {
        // Answers are used in call order: the 201 goes to CreateProductAsync and the page body
        // goes to the first FindProductsAsync. The create call returns the response body as a raw
        // string.
        var epi = new EpiDmnClient(_http.Answer(HttpStatusCode.Created, "{\"productId\":5}")
            .Answer(HttpStatusCode.OK, "{\"_embedded\":{\"productResourceV2List\":[{\"productId\":5,\"codedPGID\":\"a\"}]},\"page\":{\"totalElements\":1}}").Client());

        Assert.Equal("{\"productId\":5}", await epi.CreateProductAsync(new ProductResourcePostV2 { CodedPGID = "a" }, "dev", "req"));
        // Query fields are written in a fixed order, with pageNumber and pageSize first. An empty
        // string and a null are both left out, while 0 is kept. Values are percent-escaped, so a&b
        // c becomes a%26b%20c, and a UTC date is written as yyyy-MM-ddTHH:mm:ssZ with its colons
        // escaped.
        var page = await epi.FindProductsAsync(new ProductFindQueryV2
        {
            CodedPGID = "a&b c", PageSize = 5, PageNumber = 0, Pgid = "", TariffCode = null,
            ValidOnDate = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc),
        });
        // Under fi-FI the date is still written in the same invariant pattern, and a Local time is
        // shifted to UTC before formatting. With no paging values set, neither pageNumber nor
        // pageSize appears in the URL.
        CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
        await epi.FindProductsAsync(new ProductFindQueryV2 { CreationDateFrom = new DateTime(2026, 3, 4, 14, 6, 7, DateTimeKind.Local) });

        Assert.Equal((HttpMethod.Post, "http://ads.test/api/v2/products"), (_http.Requests[0].Method, _http.Requests[0].Url));
        Assert.Equal(("dev", "req"), (_http.Requests[0].Headers["spo-deviceid"], _http.Requests[0].Headers["spo-requestID"]));
        // Without a previous request id, the spo-previousrequestId header is left off entirely
        // rather than sent empty.
        Assert.False(_http.Requests[0].Headers.ContainsKey("spo-previousrequestId"));
        Assert.Equal("a", (string)_http.Requests[0].Json["codedPGID"]!);
        Assert.Equal("http://ads.test/api/v2/products?pageNumber=0&pageSize=5&codedPGID=a%26b%20c&validOnDate=2026-03-04T05%3A06%3A07Z", _http.Requests[1].Url);
        Assert.Equal(5, Assert.Single(page.Embedded!.ProductResourceV2List!).ProductId);
        Assert.Equal(1, page.Page!.TotalElements);
        Assert.Equal("http://ads.test/api/v2/products?creationDateFrom=2026-03-04T05%3A06%3A07Z", _http.Requests[2].Url);
    }

    [Fact]
    public async Task EpiDmn_Errors_CarryStatusAndDetails()
    {
        var epi = new EpiDmnClient(_http.Answer(HttpStatusCode.UnprocessableEntity, Errors)
            .Answer(HttpStatusCode.NotFound, "<html>nginx</html>", "text/html").Client());

        var apiError = await Assert.ThrowsAsync<HttpRequestException>(() => epi.CreateProductAsync(new ProductResourcePostV2()));
        var notFound = await Assert.ThrowsAsync<HttpRequestException>(() => epi.FindProductsAsync(new ProductFindQueryV2()));

        // The 422 error list is flattened into the message. The 404 with an HTML body gives Url
        // not found followed by the full request URL. Both exceptions keep the status code.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, apiError.StatusCode);
        Assert.Equal("EPI DMN API error (UnprocessableEntity): E1: bad; E2: worse", apiError.Message);
        Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
        Assert.Equal("EPI DMN API error (NotFound): Url not found: http://ads.test/api/v2/products", notFound.Message);
    }

    [Fact]
    public async Task ValDmn_PostsSetOfValidations()
    {
        var client = new ValDmnClient(_http.Answer(HttpStatusCode.Created, "{\"id\":1}").Client());

        var body = await client.CreateSetOfValidationsAsync(new ValDmnSetOfValidationV2Post { TransactionUniqueIdentifier = "1-2-3" }, "dev", "req", "prev");

        Assert.Equal("{\"id\":1}", body);
        var sent = Assert.Single(_http.Requests);
        Assert.Equal((HttpMethod.Post, "http://ads.test/api/v2/setofvalidations"), (sent.Method, sent.Url));
        Assert.Equal("prev", sent.Headers["spo-previousrequestId"]);
        Assert.Equal("1-2-3", (string)sent.Json["transactionUniqueIdentifier"]!);
    }

    /// <summary>
    /// Three bodies for a 409: an error list gives its code: message pairs, JSON without errors
    /// still yields a message containing Conflict, the status name, and a body that is not JSON
    /// yields one containing invalid. In every case the prefix shows the numeric status, 409.
    /// </summary>
    [Theory]
    [InlineData(Errors, "E1: bad; E2: worse")]
    [InlineData("{\"status\":\"BAD\"}", "Conflict")]
    [InlineData("not json", "invalid")]
    public async Task ValDmn_Errors_CarryStatusAndDetails(string answer, string detail)
    {
        var client = new ValDmnClient(_http.Answer(HttpStatusCode.Conflict, answer).Client());

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.CreateSetOfValidationsAsync(new ValDmnSetOfValidationV2Post()));

        Assert.Equal(HttpStatusCode.Conflict, error.StatusCode);
        Assert.StartsWith("Create set of validations failed (409): ", error.Message);
        Assert.Contains(detail, error.Message);
    }

    [Fact]
    public async Task ComDmn_FindsCompanies()
    {
        var client = new ComDmnClient(_http.Answer(HttpStatusCode.OK,
            "{\"_embedded\":{\"companyResourceLightList\":[{\"comId\":42,\"companyData\":[{\"shortName\":\"DP\",\"companyRoles\":[{\"companyRole\":\"Carrier\"}]}]}]}}").Client());

        // Only fields with a non-empty value reach the URL, in the order pageNumber, businessId,
        // shortName. Sort set to an empty string is dropped, and D&P is escaped to D%26P.
        var page = await client.FindCompaniesAsync(new CompanyFindQuery { PageNumber = 1, BusinessId = "101", ShortName = "D&P", Sort = "" }, "dev");

        var sent = Assert.Single(_http.Requests);
        Assert.Equal("http://ads.test/api/v3/companies?pageNumber=1&businessId=101&shortName=D%26P", sent.Url);
        Assert.Equal("dev", sent.Headers["spo-deviceid"]);
        var company = Assert.Single(page.Embedded!.CompanyResourceLightList!);
        Assert.Equal((42, "Carrier"), (company.ComId, company.CompanyData![0].CompanyRoles![0].CompanyRole));
    }

    [Fact]
    public async Task ComDmn_Errors_ArePlainExceptions()
    {
        var client = new ComDmnClient(_http.Answer(HttpStatusCode.BadRequest, Errors)
            .Answer(HttpStatusCode.NotFound, "<html>nginx</html>", "text/html").Client());

        // xUnit's ThrowsAsync matches the exact type, so this client must throw System.Exception
        // itself, not HttpRequestException or another subtype. The messages follow the EPI
        // wording, with the COM DMN prefix.
        var apiError = await Assert.ThrowsAsync<Exception>(() => client.FindCompaniesAsync(new CompanyFindQuery()));
        var notFound = await Assert.ThrowsAsync<Exception>(() => client.FindCompaniesAsync(new CompanyFindQuery()));

        Assert.Equal("COM DMN API error (BadRequest): E1: bad; E2: worse", apiError.Message);
        Assert.Equal("COM DMN API error (NotFound): Url not found: http://ads.test/api/v3/companies", notFound.Message);
    }

    [Fact]
    public async Task CidDmn_PerformsActionOnClientId()
    {
        var client = new CidDmnClient(_http.Answer(HttpStatusCode.Created, "{\"actionId\":3}").Client());

        var result = await client.PerformActionOnClientId_Async(new ActionOnClientIdRequest { CidActionCode = "Block", ClientIdIdentifier = "C1" }, "dev", "req");

        // Success does not throw: the result carries OK, the raw response body as Message, and the
        // numeric status 201.
        Assert.Equal((ExportAdsStatusEnum.OK, "{\"actionId\":3}", 201), (result.Status, result.Message, result.StatusCode));
        var sent = Assert.Single(_http.Requests);
        Assert.Equal((HttpMethod.Post, "http://ads.test/api/v1/actionsonclientid"), (sent.Method, sent.Url));
        Assert.Equal("req", sent.Headers["spo-requestID"]);
        Assert.Equal(("Block", "C1"), ((string)sent.Json["cidActionCode"]!, (string)sent.Json["clientIdIdentifier"]!));
    }

    [Fact]
    public async Task CidDmn_Errors_AreApiErrorOrUnexpected()
    {
        var client = new CidDmnClient(_http.Answer(HttpStatusCode.UnprocessableEntity, Errors)
            .Answer(HttpStatusCode.BadGateway, "<html>proxy</html>", "text/html").Client());
        var request = new ActionOnClientIdRequest { ClientIdIdentifier = "C1" };

        // Failures come back as results too. A readable 422 becomes ApiError, with the client id
        // in the message and the service's error codes kept. An HTML 502 becomes UnexpectedErrror,
        // with the status name in Error.Status and every error entry coded Exception.
        var apiError = await client.PerformActionOnClientId_Async(request);
        var unreadable = await client.PerformActionOnClientId_Async(request);

        Assert.Equal((ExportAdsStatusEnum.ApiError, 422), (apiError.Status, apiError.StatusCode));
        Assert.Equal("CidDmn - Action on client id(C1) failed (422)", apiError.Message);
        Assert.Equal(["E1", "E2"], apiError.Error!.Errors!.Select(e => e.Code));
        Assert.Equal((ExportAdsStatusEnum.UnexpectedErrror, 502), (unreadable.Status, unreadable.StatusCode));
        Assert.Equal("BadGateway", unreadable.Error!.Status);
        Assert.All(unreadable.Error.Errors!, e => Assert.Equal("Exception", e.Code));
        Assert.NotEmpty(unreadable.Error.Errors!);
    }

    [Fact]
    public async Task CaiDmn_PatchesEntitlementBase()
    {
        var client = new CaiDmnClient(_http.Answer(HttpStatusCode.NoContent, "").Client());

        // The operations are sent as a bare JSON array, and a 204 with an empty body counts as OK.
        var result = await client.PatchEntitlementBase_Async([new CaiDmnJsonPatchOperation { Op = "replace", Path = "/E1/entitlementStatus", Value = "Blocked" }]);

        Assert.Equal((ExportAdsStatusEnum.OK, 204), (result.Status, result.StatusCode));
        var sent = Assert.Single(_http.Requests);
        Assert.Equal((HttpMethod.Patch, "http://ads.test/api/v1/entitlementbase"), (sent.Method, sent.Url));
        var op = sent.Json[0]!;
        Assert.Equal(("replace", "/E1/entitlementStatus", "Blocked"), ((string)op["op"]!, (string)op["path"]!, (string)op["value"]!));
    }

    [Fact]
    public async Task CaiDmn_Errors_AreApiErrorOrUnexpected()
    {
        var client = new CaiDmnClient(_http.Answer(HttpStatusCode.UnprocessableEntity, Errors)
            .Answer(HttpStatusCode.InternalServerError, "<html>oops</html>", "text/html").Client());

        // An empty operation list is still sent. Unlike the Cid client, an unreadable 500 here
        // puts the status name InternalServerError in the first error's Code, while a readable
        // body keeps its own status, BAD, in Error.Status.
        var apiError = await client.PatchEntitlementBase_Async([]);
        var unreadable = await client.PatchEntitlementBase_Async([]);

        Assert.Equal((ExportAdsStatusEnum.ApiError, 422, "BAD"), (apiError.Status, apiError.StatusCode, apiError.Error!.Status));
        Assert.Equal((ExportAdsStatusEnum.UnexpectedErrror, 500), (unreadable.Status, unreadable.StatusCode));
        Assert.Equal("InternalServerError", unreadable.Error!.Errors![0].Code);
    }

    /// <summary>
    /// Both dates take the given kind, so one helper builds a UTC order that is sent and a Local
    /// one that serialization refuses.
    /// </summary>
    private static SPOTariffImportOrder Order(DateTimeKind kind) => new()
    {
        AgencyId = 101, TariffDataDate = new DateTime(2026, 5, 6, 7, 8, 9, kind),
        TariffsData = [new SPOContactImport { TransContractId = 9, VersionValidFrom = new DateTime(2026, 1, 1, 0, 0, 0, kind) }],
    };

    [Fact]
    public async Task TarDmn_CreatesTariffImportOrder()
    {
        var client = new TarDmnClient(_http.Answer(HttpStatusCode.Created, "{\"agencyId\":101}").Client());

        Assert.Equal("{\"agencyId\":101}", await client.CreateTariffImportOrderAsync(Order(DateTimeKind.Utc), "dev"));

        var sent = Assert.Single(_http.Requests);
        Assert.Equal((HttpMethod.Post, "http://ads.test/api/v1/tariffsimportorder"), (sent.Method, sent.Url));
        Assert.Equal("dev", sent.Headers["spo-deviceid"]);
        // A UTC date is written with a Z suffix, and a date string read without a zone yields a
        // UTC DateTime, so 07:08:09 comes back as 07:08:09 UTC.
        Assert.Equal("2026-05-06T07:08:09Z", (string)sent.Json["tariffDataDate"]!);
        Assert.Equal(9, (int)sent.Json["tariffsData"]![0]!["transContractId"]!);
        var read = JsonConvert.DeserializeObject<SPOTariffImportOrder>("{\"tariffDataDate\":\"2026-05-06T07:08:09\"}")!;
        Assert.Equal(new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Utc), read.TariffDataDate);
    }

    [Fact]
    public async Task TarDmn_Errors_AndLocalDatesAreRefused()
    {
        var client = new TarDmnClient(_http.Answer(HttpStatusCode.UnprocessableEntity, Errors)
            .Answer(HttpStatusCode.NotFound, "<html>nginx</html>", "text/html").Client());

        var apiError = await Assert.ThrowsAsync<TariffImportApiException>(() => client.CreateTariffImportOrderAsync(Order(DateTimeKind.Utc)));
        var notFound = await Assert.ThrowsAsync<TariffImportApiException>(() => client.CreateTariffImportOrderAsync(Order(DateTimeKind.Utc)));
        // A Local date fails in serialization with JsonSerializationException before anything is
        // sent, which is why only 2 requests are recorded for 3 calls.
        await Assert.ThrowsAsync<JsonSerializationException>(() => client.CreateTariffImportOrderAsync(Order(DateTimeKind.Local)));

        Assert.Equal((422, "E2"), (apiError.StatusCode, apiError.ErrorResponse!.Errors![1].Code));
        // The HTML 404 still yields an ErrorResponse, whose first error message is Url not found,
        // and the status is given as an int.
        Assert.Equal((404, "Url not found"), (notFound.StatusCode, notFound.ErrorResponse!.Errors![0].Message));
        Assert.Equal(2, _http.Requests.Count);
    }

    [Fact]
    public async Task TariffTexts_ResolvesImportDescriptions()
    {
        var client = new TariffTextsApiClient(_http.Answer(HttpStatusCode.OK,
            "{\"agencyId\":101,\"contracts\":[{\"contractId\":4,\"tdContractKey\":\"9\",\"tariffs\":[{\"extSysId\":1,\"description\":\"Day\"}]}]," +
            "\"issues\":[{\"transContractId\":9,\"extSysId\":2,\"type\":\"MISSING\"},{\"transContractId\":8,\"type\":\"NEW_KEY\"}]}").Client());

        var response = await client.ResolveImportDescriptionsAsync(new ResolveRequest
        {
            AgencyId = 101, Contracts = [new ResolveContractRequest { TDContractKey = "9", Tariffs = [new ResolveTariffRequest { ExtSysId = 1 }] }],
        });

        var sent = Assert.Single(_http.Requests);
        Assert.Equal((HttpMethod.Post, "http://ads.test/api/v1/import-descriptions/resolve"), (sent.Method, sent.Url));
        Assert.Equal("9", (string)sent.Json["contracts"]![0]!["tdContractKey"]!);
        Assert.Equal("Day", response.Contracts.Single().Tariffs.Single().Description);
        // Issue types are read from MISSING and NEW_KEY into the enum, and an issue without
        // extSysId gives a null ExtSysId.
        Assert.Equal([(IssueType.Missing, (int?)2), (IssueType.NewKey, null)], response.Issues.Select(i => (i.Type, i.ExtSysId)));
    }

    [Theory]
    [InlineData(HttpStatusCode.BadRequest, Errors, "Tariff Texts API error (BadRequest): E1: bad; E2: worse")]
    [InlineData(HttpStatusCode.NotFound, "", "Tariff Texts API error (NotFound): Url not found: http://ads.test/api/v1/import-descriptions/resolve")]
    [InlineData(HttpStatusCode.NotFound, "<html>nginx</html>", "Tariff Texts API error (NotFound): Url not found: http://ads.test/api/v1/import-descriptions/resolve")]
    public async Task TariffTexts_Errors_CarryStatusAndDetails(HttpStatusCode status, string body, string message)
    {
        // Every answer is labelled text/html, yet the 400 error list is still read, so parsing
        // does not depend on the content type. On 404, both an empty body and an HTML body give
        // Url not found with the request URL.
        var client = new TariffTextsApiClient(_http.Answer(status, body, "text/html").Client());

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.ResolveImportDescriptionsAsync(new ResolveRequest()));

        Assert.Equal((status, message), (error.StatusCode, error.Message));
    }
}
