/*
 * Creates a tariff import order and returns the response as a string; the identifier values and
 * the cancellation token are optional.
 */
namespace SOLNOZO.ADSApi.Clients
{
    public interface ITarDmnClient
    {
        Task<string> CreateTariffImportOrderAsync(
        SPOTariffImportOrder order,
        string? spoDeviceId = null,
        string? spoRequestId = null,
        string? spoPreviousRequestId = null,
        CancellationToken cancellationToken = default);
    }
}
