/*
 * Holds one prepaid ticket record as a plain property bag. Unlike NICLTicket, its ValidFrom and
 * ValidTo are non-nullable, so a new instance carries DateTime.MinValue until they are set.
 */
namespace SOLNOZO.ADSApi.Clients.Models
{
    public class PrepaidTicket
    {
        /// <summary>
        /// PrepaidTicketId and TransactionId are non-nullable Guids, so an unset one is Guid.Empty
        /// rather than null.
        /// </summary>
        public Guid PrepaidTicketId { get; set; }
        public Guid TransactionId { get; set; }
        public Guid? CardId { get; set; }
        public int AgencyNumber { get; set; }
        public int TerminalNumber { get; set; }
        public int TransactionNumber { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public byte Cancel { get; set; }
        public int Order { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public int SellerAgencyNumber { get; set; }
        public decimal Price { get; set; }
        public byte WholeNetwork { get; set; }
        public short NetworkId { get; set; }
        public short CityId { get; set; }
        public long CardSNR { get; set; }
        public short AccountTypeId { get; set; }
        public Guid? AgencyId { get; set; }
        public Guid? TerminalId { get; set; }
        public Guid? SellerAgencyId { get; set; }
        /// <summary>
        /// PrepaidTicketZones is a mutable collection and may be null. TariffNumber, TariffId and
        /// TariffName are all optional.
        /// </summary>
        public ICollection<int>? PrepaidTicketZones { get; set; }
        public int NiclAccountId { get; set; }
        public int? TariffNumber { get; set; }
        public Guid? TariffId { get; set; }
        public string? TariffName { get; set; }
    }
}
