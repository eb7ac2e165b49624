/*
 * Holds the optional filters and paging values for the product search; FindProductsAsync turns
 * each non-null property into a camelCase query parameter and leaves null ones out, so a fresh
 * instance searches with no filters.
 */
namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// Query parametry pro GET v2/products.
/// </summary>
public class ProductFindQueryV2
{
    public int? PageNumber { get; set; }
    public int? PageSize { get; set; }
    public string? Sort { get; set; }
    public string? ActualStatus { get; set; }
    public string? CardType { get; set; }
    public int? ClientAccountId { get; set; }
    public int? ClientId { get; set; }
    public int? ClientIdId { get; set; }
    public string? ClientIdIdentifier { get; set; }
    public string? ClientIdToken { get; set; }
    public string? ClientIdType { get; set; }
    public string? ClientProfileCode { get; set; }
    public string? CodedPGID { get; set; }
    /// <summary>
    /// Date filters with Kind Local are converted to UTC before sending; Unspecified values are
    /// sent unchanged with a Z suffix.
    /// </summary>
    public DateTime? LastModificationDate { get; set; }
    public string? PDefinitionSourceCode { get; set; }
    public string? Pgid { get; set; }
    public string? PriceCode { get; set; }
    public string? ProductClass { get; set; }
    public string? ProductType { get; set; }
    public string? TariffCode { get; set; }
    public DateTime? ValidOnDate { get; set; }
    public DateTime? CreationDateFrom { get; set; }
    public DateTime? CreationDateTo { get; set; }
    public int? ParentAccountId { get; set; }
}
