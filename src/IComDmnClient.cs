/*
 * Searches companies with a query and returns a paged result; the three identifier values are
 * optional.
 */
namespace SOLNOZO.ADSApi.Clients
{
    public interface IComDmnClient
    {
        Task<PagedModelCompanyResourceLight> FindCompaniesAsync(
            CompanyFindQuery query,
            string? spoDeviceId = null,
            string? spoRequestId = null,
            string? spoPreviousRequestId = null);
    }
}
