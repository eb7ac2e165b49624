/*
 * Holds one terminal transaction record as a plain property bag. NICLTicketId has the same Guid
 * type as NICLTicket.NICLTicketId, and ExportADS and ExportStatus are nullable, so both can be
 * left null.
 */
namespace SOLNOZO.ADSApi.Clients.Models
{
    public class TerminalTicket
    {
        public Guid TerminalTicketId { get; set; }
        public Guid? TransactionId { get; set; }
        public int AgencyNumber { get; set; }
        public int TerminalNumber { get; set; }
        public int TransactionNumber { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public byte Cancel { get; set; }
        public int? LineNumber { get; set; }
        public int? TripNumber { get; set; }
        /// <summary>
        /// Cancel and Connected are bytes, not bools, so any value from 0 to 255 fits.
        /// </summary>
        public byte Connected { get; set; }
        public int? DepartureNumber { get; set; }
        public int? ArrivalNumber { get; set; }
        public short? Km { get; set; }
        public Guid? AgencyId { get; set; }
        public Guid? TerminalId { get; set; }
        public Guid? LineId { get; set; }
        public Guid? TripId { get; set; }
        public Guid? DepartureId { get; set; }
        public Guid? ArrivalId { get; set; }
        public Guid? NICLTicketId { get; set; }
        public DateTime Imported { get; set; }
        public DateTime? ExportADS { get; set; }
        public DateTime? Changed { get; set; }
        public short? ExportStatus { get; set; }
        public string? QRTicketId { get; set; }
        public int? NiclAccountId { get; set; }
        public int? ValidationStatus { get; set; }
        public int? ZoneNumber { get; set; }
        /// <summary>
        /// The ToSet_ properties are writable holders with no logic. ToSet_TariffNumber starts as
        /// an empty string, while ToSet_NICLTicketTicketId has no initializer and starts as null.
        /// </summary>
        public int? ToSet_LineTypeId { get; set; }
        public int? ToSet_AccountId { get; set; }
        public string ToSet_NICLTicketTicketId { get; set; }
        public string ToSet_TariffNumber { get; set; } = "";
    }
}
