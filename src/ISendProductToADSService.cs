/*
 * Sends one prepaid ticket as a product; the overload returning an (int, string) tuple is an
 * obsolete error, so callers use the cancellable overload returning AdsApiResult.
 */
using SOLNOZO.ADSApi.Clients.Models;

namespace SOLNOZO.ADSApi.Clients
{
    public interface ISendProductToADSService
    {
        [Obsolete("Use SendProductAsync(PrepaidTicket prepaidTicket, CancellationToken cancellationToken) instead.", true)]
        Task<(int, string)> SendProductAsync(PrepaidTicket prepaidTicket);

        Task<SOLNOZO.ADSApi.Clients.Models.AdsApiResult> SendProductAsync(
            PrepaidTicket prepaidTicket,
            CancellationToken cancellationToken);
    }
}
