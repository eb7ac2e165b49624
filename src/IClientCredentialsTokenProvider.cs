/*
 * Supplies an access token string asynchronously; cancellation is optional.
 */
namespace SOLNOZO.ADSApi.Clients
{
    public interface IClientCredentialsTokenProvider
    {
        Task<string> GetTokenAsync(CancellationToken cancellationToken = default);
    }
}
