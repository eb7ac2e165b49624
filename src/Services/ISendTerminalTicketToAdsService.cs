/*
 * Contract for sending one terminal ticket to the validation API and for resolving a company ID
 * from an agency number. Both overloads without deviceType are obsolete errors, so only the
 * deviceType overload can be called; it pairs a status with a message text.
 */
using SOLNOZO.ADSApi.Clients.Models;

namespace SOLNOZO.ADSApi.Clients.Services;

public interface ISendTerminalTicketToAdsService
{
    [Obsolete("use SendTerminalTicketToAdsAsync instead", true)]
    Task<(short, string)> SendTerminalTicketToAds(TerminalTicket tt, int companyId, CancellationToken cancellationToken);

    [Obsolete("use SendTerminalTicketToAdsAsync with deviceType instead", true)]
    Task<(ExportAdsStatusEnum, string)> SendTerminalTicketToAdsAsync(TerminalTicket tt, int companyId, CancellationToken cancellationToken);

    Task<(ExportAdsStatusEnum, string)> SendTerminalTicketToAdsAsync(TerminalTicket tt, int companyId, string deviceType, CancellationToken cancellationToken);

    Task<int> GetCompanyIDAync(int agencyNumber);
}
