namespace SOLNOZO.ADSApi.Clients
{

    /// <summary>
    /// Product definitions are looked up by coded PGID; the validation service relies on the first
    /// result only.
    /// </summary>
    public interface IEpiDmnClient
    {
        /// <summary>Create a new product with NICLTicketTicketId.</summary>
        /// <param name="spoDeviceId">SPO-DeviceId: unique device identification: MAC address, IMEI, UUID or BLE address</param>
        /// <param name="spoRequestId">SPO-RequestId: request identification with uniqueness in time and device</param>
        /// <param name="spoPreviousRequestId">SPO-PreviousRequestId: previous request identification with uniqueness in time and device - for security reason</param>
        Task<string> CreateProductAsync(
            ProductResourcePostV2 product,
            string? spoDeviceId = null,
            string? spoRequestId = null,
            string? spoPreviousRequestId = null);


        /// <summary>Find products by coded PGID and product information.</summary>
        /// <param name="spoDeviceId">SPO-DeviceId: unique device identification: MAC address, IMEI, UUID or BLE address</param>
        /// <param name="spoRequestId">SPO-RequestId: request identification with uniqueness in time and device</param>
        /// <param name="spoPreviousRequestId">SPO-PreviousRequestId: previous request identification with uniqueness in time and device - for security reason</param>

        Task<PagedModelProductResourceV2> FindProductsAsync(
            ProductFindQueryV2 query,
            string? spoDeviceId = null,
            string? spoRequestId = null,
            string? spoPreviousRequestId = null);
    }
}
