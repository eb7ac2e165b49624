/*
 * Declares a retired client contract for updating entitlement status; both the interface and its
 * method are obsolete with errors, so any use fails compilation.
 */
using SOLNOZO.ADSApi.Clients;
using SOLNOZO.ADSApi.Clients.Models;

namespace SOLNOZO.ADSApi.Clients
{
    /// <summary>
    /// Obsolete contract, replaced by ICaiDmnClient.
    /// </summary>
    [Obsolete("Use ICaiDmnClient instead.", true)]
    public interface ICacDmnClient
    {
        [Obsolete("Use ICaiDmnClient.PatchEntitlementBaseAsync instead.", true)]
        Task<CacPatchResult> UpdateEntitlementStatusAsync(EntitlementBasePatchRequest request);
    }
}
