/*
 * Holds one ticket record as a plain property bag with no behaviour. AgencyNumber, LineNumber,
 * TripNumber, DepartureNumber and ArrivalNumber sit beside Guid properties with matching names,
 * and nothing in the class keeps the two forms in step.
 */
namespace SOLNOZO.ADSApi.Clients.Models
{
    public class NICLTicket
    {
        public Guid NICLTicketId { get; set; }
        public int AccountId { get; set; }
        public DateTime SaleDateTime { get; set; }
        public byte Cancel { get; set; }
        public int CancelTicketId { get; set; }
        /// <summary>
        /// TicketId and TariffName are non-nullable strings with no initializer, so they stay null
        /// on a new instance until they are set.
        /// </summary>
        public string TicketId { get; set; }
        public string? QRTicketID { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public int AgencyNumber { get; set; }
        public int? LineNumber { get; set; }
        public short? TripNumber { get; set; }
        public int? DepartureNumber { get; set; }
        public int? ArrivalNumber { get; set; }
        public short? Km { get; set; }
        public int? NetworkId { get; set; }
        public int? CityId { get; set; }
        public Guid? AgencyId { get; set; }
        public Guid? LineId { get; set; }
        public Guid? TripId { get; set; }
        public Guid? DepartureId { get; set; }
        public Guid? ArrivalId { get; set; }
        public byte Status { get; set; }
        public DateTime Created { get; set; }
        public DateTime? Sended { get; set; }
        public Guid? PrepaidTicketId { get; set; }
        public int TariffNumber { get; set; }
        public short ProductAmount { get; set; }
        public decimal Price { get; set; }
        public byte PrepaidTicket { get; set; }
        public Guid? TariffId { get; set; }
        public string? PayTransactionId { get; set; }
        public long TicketCount { get; set; }
        public long? NFCId { get; set; }
        /// <summary>
        /// A null Zones is distinct from an empty sequence, so readers have to handle both cases.
        /// </summary>
        public IEnumerable<int>? Zones { get; set; }
        public string TariffName { get; set; }
    }
}
