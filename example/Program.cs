// Wires the library as a calling program does and runs its main jobs against the services at the
// address given as the first argument (by default the stand-in server of stubs/ on this machine).
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using SOLNOZO.ADSApi.Clients;
using SOLNOZO.ADSApi.Clients.Models;
using SOLNOZO.ADSApi.Clients.Services;

// Builds one token provider and a set of service clients against the given address, then sends a
// prepaid ticket as a product, looks up the carrier company of its agency, and sends a terminal
// ticket that refers back to that prepaid ticket's account and id. Each result is printed, and the
// exit code reports whether all three steps succeeded.
var baseAddress = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");

// The client named in the stand-in's appsettings.json.
var tokenProvider = new ClientCredentialsTokenProvider(new HttpClient(), Options.Create(new ClientCredentialsOptions
{
    TokenUrl = new Uri(baseAddress, "connect/token").ToString(),
    ClientId = "example-client",
    ClientSecret = "example-secret",
}));
// Outside ASP.NET Core request handling, the accessor holds no HttpContext, so there is no
// incoming Authorization header for the handler to pass on.
var httpContextAccessor = new HttpContextAccessor();
// Each call makes a new client with its own handler chain, but all of them share the one token
// provider, so a cached token is reused across services. A null token becomes an empty string,
// which the handler tests show leads to no Authorization header at all.
HttpClient ServiceClient() => new(new AuthorizationHeaderHandler(httpContextAccessor, async () => await tokenProvider.GetTokenAsync() ?? "")
{
    InnerHandler = new HttpClientHandler(),
}) { BaseAddress = baseAddress };

var ids = new SpoDeviceIdGenerator();
var epiDmnClient = new EpiDmnClient(ServiceClient());
var productService = new SendProductToADSService(ids, epiDmnClient);
var terminalService = new SendTerminalTicketToAdsService(new ValDmnClient(ServiceClient()), new ComDmnClient(ServiceClient()), epiDmnClient, ids);

var now = DateTime.UtcNow;
var prepaidTicket = new PrepaidTicket
{
    PrepaidTicketId = Guid.NewGuid(), TransactionId = Guid.NewGuid(), AgencyNumber = 101, TerminalNumber = 7,
    TransactionNumber = Random.Shared.Next(1, 1_000_000), TransactionDateTime = now, ValidFrom = now, ValidTo = now.AddDays(30),
    Price = 24.50m, NetworkId = 3, WholeNetwork = 1, CardSNR = 123456789, NiclAccountId = 5001,
    TariffNumber = 12, TariffId = Guid.NewGuid(), TariffName = "30-day pass", PrepaidTicketZones = [100, 101],
};
var productResult = await productService.SendProductAsync(prepaidTicket, CancellationToken.None);
Console.WriteLine($"Prepaid ticket {prepaidTicket.PrepaidTicketId}: {productResult}");

// The next line reads a company id of 0 as "no carrier company found".
var companyId = await terminalService.GetCompanyIDAync(prepaidTicket.AgencyNumber);
Console.WriteLine($"Carrier company of agency {prepaidTicket.AgencyNumber}: {(companyId != 0 ? "OK" : "not found")}, comId {companyId}");

var terminalTicket = new TerminalTicket
{
    TerminalTicketId = Guid.NewGuid(), AgencyNumber = 101, TerminalNumber = 7, TransactionNumber = prepaidTicket.TransactionNumber,
    TransactionDateTime = DateTime.UtcNow, LineNumber = 9, TripNumber = 4, DepartureNumber = 2, QRTicketId = "QR-1",
    ToSet_AccountId = prepaidTicket.NiclAccountId, ToSet_LineTypeId = 1, ToSet_TariffNumber = "12",
    ToSet_NICLTicketTicketId = prepaidTicket.PrepaidTicketId.ToString(),
};
var (validationStatus, validationMessage) = await terminalService.SendTerminalTicketToAdsAsync(terminalTicket, companyId, "160", CancellationToken.None);
Console.WriteLine($"Terminal ticket {terminalTicket.TerminalTicketId}: {validationStatus} {validationMessage}");

// Gives exit code 0 only when the product was accepted, a company was found and the validation was
// accepted; any other outcome gives 1.
return productResult.Status == ExportAdsStatusEnum.OK && companyId != 0 && validationStatus == ExportAdsStatusEnum.OK ? 0 : 1;
