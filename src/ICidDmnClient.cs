/*
 * Client contract that performs an action on a client ID, optionally passing device, request and
 * previous-request identifiers; the string-returning method is an obsolete error, so callers use
 * PerformActionOnClientId_Async, which returns an AdsApiResult.
 */
using System.Threading;

namespace SOLNOZO.ADSApi.Clients
{
    public interface ICidDmnClient
    {
        [Obsolete("Use PerformActionOnClientId_Async", true)]
        Task<string> PerformActionOnClientIdAsync(
            ActionOnClientIdRequest request,
            string? spoDeviceId = null,
            string? spoRequestId = null,
            string? spoPreviousRequestId = null,
            CancellationToken cancellationToken = default);

        Task<SOLNOZO.ADSApi.Clients.Models.AdsApiResult> PerformActionOnClientId_Async(
            ActionOnClientIdRequest request,
            string? spoDeviceId = null,
            string? spoRequestId = null,
            string? spoPreviousRequestId = null,
            CancellationToken cancellationToken = default);
    }
}
