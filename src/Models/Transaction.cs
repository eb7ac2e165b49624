/*
 * Holds one transaction record as a flat set of settable properties with no logic of its own. The
 * nullable members, such as TransactionTypeId, PaymentMethodId, CardId, TariffId, TariffName and
 * the line, trip, departure and arrival GUIDs, may be absent.
 */
namespace SOLNOZO.ADSApi.Clients.Models
{
    public class Transaction
    {
        /// <summary>
        /// TransactionId and ReceiptId are non-nullable, so an unset value reads as the default
        /// Guid rather than null, unlike CardId or TariffId.
        /// </summary>
        public Guid TransactionId { get; set; }
        public int? TransactionTypeId { get; set; }
        public int? PaymentMethodId { get; set; }
        public Guid? CardId { get; set; }
        public Guid ReceiptId { get; set; }
        /// <summary>
        /// The numeric members here default to zero when not set, so a zero cannot be told apart
        /// from a missing value.
        /// </summary>
        public int Number { get; set; }
        public DateTime DateTime { get; set; }
        public decimal Price { get; set; }
        public decimal Vat { get; set; }
        public decimal VatRate { get; set; }
        public byte Cancel { get; set; }
        public short ProductAmount { get; set; }
        public int TariffAreaNumber { get; set; }
        public int TariffNumber { get; set; }
        public short Persons { get; set; }
        public short LoyaltyDiscount { get; set; }
        public int LineNumber { get; set; }
        public int TripNumber { get; set; }
        public byte Connected { get; set; }
        public byte Transfer { get; set; }
        public int DepartureNumber { get; set; }
        public int ArrivalNumber { get; set; }
        public short Km { get; set; }
        public byte WholeNetwork { get; set; }
        public short NetworkId { get; set; }
        public short CityId { get; set; }
        public long CardSNR { get; set; }
        public short AccountTypeId { get; set; }
        public Guid? TariffId { get; set; }
        public string? TariffName { get; set; }
        public Guid? LineId { get; set; }
        public Guid? TripId { get; set; }
        public Guid? DepartureId { get; set; }
        public Guid? ArrivalId { get; set; }
    }
}
