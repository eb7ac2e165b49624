/*
 * Client contract that sends a list of patch operations for an entitlement base; the older method
 * is an obsolete error, leaving PatchEntitlementBase_Async, which returns an AdsApiResult.
 */
namespace SOLNOZO.ADSApi.Clients
{
    public interface ICaiDmnClient
    {
        [Obsolete("Use PatchEntitlementBase_Async instead", true)]
        Task<CaiDmnClient.CaiDmnPatchResult> PatchEntitlementBaseAsync(
            List<CaiDmnJsonPatchOperation> operations,
            CancellationToken cancellationToken = default);

        Task<SOLNOZO.ADSApi.Clients.Models.AdsApiResult> PatchEntitlementBase_Async(
            List<CaiDmnJsonPatchOperation> operations,
            CancellationToken cancellationToken = default);
    }
}
