/*
 * Tests drive two services end to end through RecordingHandler, with no network involved. Each
 * test queues the answers in the order the service makes its calls. It then checks the returned
 * status, the recorded URLs and headers, and the JSON the service posted. Refusal cases also
 * assert that no request left, which shows validation runs before any HTTP call.
 */
using System.Net;
using System.Text.Json.Nodes;
using SOLNOZO.ADSApi.Clients.Models;
using SOLNOZO.ADSApi.Clients.Services;
using Xunit;

namespace SOLNOZO.ADSApi.Clients.Tests;

public class SendProductToADSServiceTests
{
    private readonly RecordingHandler _http = new();
    /// <summary>
    /// Every Service() call builds a fresh service on the same handler, so requests from repeated
    /// calls pile up in one list.
    /// </summary>
    private SendProductToADSService Service() => new(new SpoDeviceIdGenerator(), new EpiDmnClient(_http.Client()));

    /// <summary>
    /// Expected times keep this ticket's clock digits with a Z appended, so a shift through the
    /// local zone fails the test.
    /// </summary>
    private static PrepaidTicket Ticket() => new()
    {
        PrepaidTicketId = Guid.NewGuid(), AgencyNumber = 101, TerminalNumber = 7, TransactionNumber = 55,
        NiclAccountId = 77, TariffNumber = 12, TariffId = Guid.NewGuid(), Price = 1.5m, CardSNR = 123456,
        ValidFrom = new DateTime(2026, 1, 2, 3, 4, 5), ValidTo = new DateTime(2026, 1, 3, 3, 4, 5),
        TransactionDateTime = new DateTime(2026, 1, 2, 3, 0, 0),
    };

    /// <summary>
    /// Each restriction is flattened to "order:service:type" so the whole list compares as one
    /// array. The lookup throws if setOfServiceRestriction is absent, so even an empty case needs
    /// the container.
    /// </summary>
    private static string[] Restrictions(JsonNode body) => body["setOfServiceRestriction"]!["serviceRestrictions"]!.AsArray()
        .Select(r => $"{r!["serviceOrder"]}:{r["service"]}:{r["serviceType"]}").ToArray();

    [Fact]
    public async Task SendsPrepaidTicketAsProduct()
    {
        var ticket = Ticket();
        ticket.NetworkId = 3; ticket.CityId = 4; ticket.WholeNetwork = 1; ticket.PrepaidTicketZones = [5, 6];
        // The API answers 201 Created, yet the result is expected to report 200.
        _http.Answer(HttpStatusCode.Created, "{\"productId\":1}");

        var result = await Service().SendProductAsync(ticket, CancellationToken.None);

        Assert.Equal((ExportAdsStatusEnum.OK, 200), (result.Status, result.StatusCode));
        var sent = Assert.Single(_http.Requests);
        Assert.Equal((HttpMethod.Post, "http://ads.test/api/v2/products"), (sent.Method, sent.Url));
        Assert.NotEmpty(sent.Headers["spo-deviceid"]);
        Assert.Equal(sent.Headers["spo-requestID"], sent.Headers["spo-previousrequestId"]);
        var body = sent.Json;
        // A Price of 1.5 must appear as 150, meaning hundredths, in both price fields.
        Assert.Equal(150, (int)body["tariffPrice"]!);
        Assert.Equal(150, (int)body["salePrice"]!);
        Assert.Equal("2026-01-02T03:04:05Z", (string)body["usableFrom"]!);
        Assert.Equal("2026-01-03T03:04:05Z", (string)body["transportTicketResource"]!["validTo"]!);
        Assert.Equal(ticket.PrepaidTicketId.ToString(), (string)body["codedPGID"]!);
        // The agency, terminal and transaction numbers are joined by hyphens: 101, 7, 55 give
        // "101-7-55".
        Assert.Equal("101-7-55", (string)body["pgid"]!);
        Assert.Equal("12", (string)body["tariffCode"]!);
        Assert.Equal(77, (int)body["clientIdIdForProductResource"]!["clientAccountId"]!);
        // Network 3 and city 4 carry order 2. They are followed by order-1 TariffAr entries: a 0
        // entry and then zones 5 and 6.
        Assert.Equal(["2:3:Network", "2:4:City", "1:0:TariffAr", "1:5:TariffAr", "1:6:TariffAr"], Restrictions(body));
        Assert.Equal(["TransCardSNR=123456", $"TariffID={ticket.TariffId}"], body["additionalParameters"]!.AsArray()
            .Select(p => $"{p!["parameterCode"]}={p["parameterValue"]}"));
    }

    /// <summary>
    /// Each case clears one field. A null TariffId, Guid.Empty and a missing tariff number all map
    /// to TariffIdNotSet.
    /// </summary>
    [Theory]
    [InlineData("account", ExportAdsStatusEnum.NiclAccountIdNotSet)]
    [InlineData("tariffId", ExportAdsStatusEnum.TariffIdNotSet)]
    [InlineData("tariffNumber", ExportAdsStatusEnum.TariffIdNotSet)]
    [InlineData("emptyTariffId", ExportAdsStatusEnum.TariffIdNotSet)]
    public async Task RefusesTicketWithoutAccountOrTariff_WithoutRequest(string missing, ExportAdsStatusEnum expected)
    {
        var ticket = Ticket();
        if (missing == "account") ticket.NiclAccountId = 0;
        if (missing == "tariffId") ticket.TariffId = null;
        if (missing == "tariffNumber") ticket.TariffNumber = null;
        if (missing == "emptyTariffId") ticket.TariffId = Guid.Empty;

        var result = await Service().SendProductAsync(ticket, CancellationToken.None);

        // A refused ticket reports 400 even though nothing was sent.
        Assert.Equal((expected, 400), (result.Status, result.StatusCode));
        Assert.Empty(_http.Requests);
    }

    [Fact]
    public async Task TicketWithoutNetworkOrZones_SendsNoRestrictions()
    {
        var ticket = Ticket();
        // NetworkId and CityId stay unset and zones are null, so no entry is expected, not even
        // the 1:0 TariffAr entry that appears when zones exist.
        ticket.WholeNetwork = 1; ticket.PrepaidTicketZones = null;

        var result = await Service().SendProductAsync(ticket, CancellationToken.None);

        Assert.Equal(ExportAdsStatusEnum.OK, result.Status);
        Assert.Empty(Restrictions(Assert.Single(_http.Requests).Json));
    }

    [Fact]
    public async Task FailedCall_IsUnexpectedErrorWithMessage()
    {
        // The error body's code and message are expected back as "DUP: exists" inside the result
        // message.
        _http.Answer(HttpStatusCode.UnprocessableEntity, "{\"errors\":[{\"code\":\"DUP\",\"message\":\"exists\"}]}");

        var result = await Service().SendProductAsync(Ticket(), CancellationToken.None);

        // A 422 here becomes the generic status (name spelled as the enum has it) with code 500,
        // not a 4xx.
        Assert.Equal((ExportAdsStatusEnum.UnexpectedErrror, 500), (result.Status, result.StatusCode));
        Assert.Contains("DUP: exists", result.Message);
    }
}

public class SendTerminalTicketToAdsServiceTests
{
    private readonly RecordingHandler _http = new();
    /// <summary>
    /// One HttpClient is shared by all three clients, so their calls draw from the same answer
    /// queue in call order.
    /// </summary>
    private SendTerminalTicketToAdsService Service()
    {
        var client = _http.Client();
        return new(new ValDmnClient(client), new ComDmnClient(client), new EpiDmnClient(client), new SpoDeviceIdGenerator());
    }

    private static TerminalTicket Ticket() => new()
    {
        AgencyNumber = 101, TerminalNumber = 7, TransactionNumber = 55, LineNumber = 9, TripNumber = 4, DepartureNumber = 2,
        TransactionDateTime = new DateTime(2026, 1, 2, 3, 4, 5), ToSet_AccountId = 77, ToSet_LineTypeId = 3,
        ToSet_NICLTicketTicketId = "ticket 1", ToSet_TariffNumber = "12", QRTicketId = "QR1",
    };

    /// <summary>
    /// The lookup answer supplies productDefinitionId 12 and salePrice 150, which must reappear in
    /// validatedProduct.
    /// </summary>
    private const string Product = "{\"_embedded\":{\"productResourceV2List\":[{\"pgid\":\"101-7-55\",\"productDefinitionId\":12,\"productDescription\":\"Day\",\"salePrice\":150}]}}";

    [Fact]
    public async Task SendsTerminalTicketAsValidation()
    {
        // The first answer serves the product lookup and the second serves the validation post.
        // Swapping them breaks the test.
        _http.Answer(HttpStatusCode.OK, Product).Answer(HttpStatusCode.Created);

        var (status, _) = await Service().SendTerminalTicketToAdsAsync(Ticket(), 42, "160", CancellationToken.None);

        Assert.Equal(ExportAdsStatusEnum.OK, status);
        Assert.Equal(2, _http.Requests.Count);
        var lookup = _http.Requests[0];
        // The lookup searches by the ticket's id with its space escaped as %20, and pageSize=1
        // asks for one product.
        Assert.Equal((HttpMethod.Get, "http://ads.test/api/v2/products?pageSize=1&codedPGID=ticket%201"), (lookup.Method, lookup.Url));
        var post = _http.Requests[1];
        Assert.Equal((HttpMethod.Post, "http://ads.test/api/v2/setofvalidations"), (post.Method, post.Url));
        Assert.NotEmpty(post.Headers["spo-deviceid"]);
        Assert.Equal(post.Headers["spo-requestID"], post.Headers["spo-previousrequestId"]);
        Assert.Equal("101-7-55", (string)post.Json["transactionUniqueIdentifier"]!);
        var validation = post.Json["validations"]![0]!;
        Assert.Equal("2026-01-02T03:04:05Z", (string)validation["eventDate"]!);
        Assert.Equal(42, (int)validation["valCompanyId"]!);
        Assert.Equal("T", (string)validation["transportMeanCode"]!);
        // valCompanyId and deviceType come from the second and third call arguments, 42 and "160".
        Assert.Equal("160", (string)validation["deviceForValidation"]!["deviceType"]!);
        Assert.Equal(77, (int)validation["clientIdForValidation"]!["clientAccountId"]!);
        // codedPGID comes from the ticket, and the definition id and price come from the lookup
        // answer.
        Assert.Equal(("ticket 1", 12, 150), ((string)validation["validatedProduct"]!["codedPGID"]!,
            (int)validation["validatedProduct"]!["productDefinitionId"]!, (int)validation["validatedProduct"]!["salePrice"]!));
        // TariffId takes the ticket's ToSet_TariffNumber "12", and NICLTID takes its QRTicketId.
        Assert.Equal(["TariffId=12", "INSRES=OK", "NICLTID=QR1"], validation["additionalParameters"]!.AsArray()
            .Select(p => $"{p!["parameterCode"]}={p["parameterValue"]}"));
    }

    [Fact]
    public async Task TicketWithoutAccountOrTicketId_IsRefusedWithoutRequest()
    {
        var noAccount = Ticket(); noAccount.ToSet_AccountId = null;
        // null! bypasses the nullable annotation to simulate a missing id.
        var noTicketId = Ticket(); noTicketId.ToSet_NICLTicketTicketId = null!;

        Assert.Equal(ExportAdsStatusEnum.NiclAccountIdNotSet, (await Service().SendTerminalTicketToAdsAsync(noAccount, 42, "160", default)).Item1);
        Assert.Equal(ExportAdsStatusEnum.ProductDefinitionIdNotFound, (await Service().SendTerminalTicketToAdsAsync(noTicketId, 42, "160", default)).Item1);
        // Neither refusal reaches HTTP, so neither the account check nor the id check performs the
        // product lookup.
        Assert.Empty(_http.Requests);
    }

    /// <summary>
    /// An answer with no _embedded list and a failed lookup give the same status, and no validation
    /// post follows either one.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.OK, "{}")]
    [InlineData(HttpStatusCode.InternalServerError, "oops")]
    public async Task ProductNotFoundOrLookupFailed_IsProductDefinitionIdNotFound(HttpStatusCode lookupStatus, string lookupBody)
    {
        _http.Answer(lookupStatus, lookupBody);

        var (status, _) = await Service().SendTerminalTicketToAdsAsync(Ticket(), 42, "160", CancellationToken.None);

        Assert.Equal(ExportAdsStatusEnum.ProductDefinitionIdNotFound, status);
        Assert.Single(_http.Requests);
    }

    [Theory]
    [InlineData(HttpStatusCode.TooManyRequests, ExportAdsStatusEnum.TooManyRequests)]
    [InlineData(HttpStatusCode.InternalServerError, ExportAdsStatusEnum.InternalServerError)]
    [InlineData(HttpStatusCode.UnprocessableEntity, ExportAdsStatusEnum.ApiError_Data422)]
    [InlineData(HttpStatusCode.Conflict, ExportAdsStatusEnum.ApiError)]
    public async Task HttpErrors_MapToStatuses(HttpStatusCode answer, ExportAdsStatusEnum expected)
    {
        _http.Answer(HttpStatusCode.OK, Product).Answer(answer, "{\"errors\":[{\"code\":\"E\",\"message\":\"bad\"}]}");

        var (status, message) = await Service().SendTerminalTicketToAdsAsync(Ticket(), 42, "160", CancellationToken.None);

        Assert.Equal(expected, status);
        // The message names the transaction by its pgid and carries each API error as "code:
        // message".
        Assert.Contains("TransactionUniqueIdentifier: 101-7-55", message);
        Assert.Contains("E: bad", message);
    }

    [Fact]
    public async Task TransportFailure_IsApiErrorUnexpected()
    {
        // The null body makes the handler throw IOException on the post. The service reports it as
        // ApiError_UnExpected and keeps the exception text.
        _http.Answer(HttpStatusCode.OK, Product).Answer(HttpStatusCode.OK, null);

        var (status, message) = await Service().SendTerminalTicketToAdsAsync(Ticket(), 42, "160", CancellationToken.None);

        Assert.Equal(ExportAdsStatusEnum.ApiError_UnExpected, status);
        Assert.Contains("connection reset", message);
    }

    [Fact]
    public async Task FindsCarrierCompanyIdOfAgency()
    {
        // With two companies listed, the first comId, 42, is expected.
        _http.Answer(HttpStatusCode.OK, "{\"_embedded\":{\"companyResourceLightList\":[{\"comId\":42},{\"comId\":43}]}}");

        Assert.Equal(42, await Service().GetCompanyIDAync(101));

        var sent = Assert.Single(_http.Requests);
        // The agency number is sent as businessId, filtered to the Carrier role.
        Assert.Equal((HttpMethod.Get, "http://ads.test/api/v3/companies?businessId=101&comRoleCode=Carrier"), (sent.Method, sent.Url));
        Assert.NotEmpty(sent.Headers["spo-deviceid"]);
    }

    [Fact]
    public async Task CompanyId_IsZeroWithoutList_AndFailureIsWrapped()
    {
        // The first call gets a body with no list and must return 0; the second gets 400 and must
        // throw.
        _http.Answer(HttpStatusCode.OK, "{}").Answer(HttpStatusCode.BadRequest, "{\"errors\":[{\"code\":\"E\",\"message\":\"bad\"}]}");

        Assert.Equal(0, await Service().GetCompanyIDAync(101));
        // ThrowsAsync<Exception> needs exactly Exception, not a subtype. The API error survives as
        // InnerException.
        var error = await Assert.ThrowsAsync<Exception>(() => Service().GetCompanyIDAync(101));
        Assert.Equal("Error get CompanyID for agencyNumber:101", error.Message);
        Assert.Contains("E: bad", error.InnerException!.Message);
    }
}
