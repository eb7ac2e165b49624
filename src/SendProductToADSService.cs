/*
 * Turns a PrepaidTicket into a ProductResourcePostV2 and posts it through IEpiDmnClient, reporting
 * the outcome as an AdsApiResult instead of throwing. The ticket is first checked for an account
 * id and a tariff; a failed check returns status 400 without any call being made. The entity is
 * then filled from ticket fields plus fixed codes, service restrictions are added from the
 * network, city, whole-network flag and zones, and IDs from ISpoDeviceIdGenerator are attached to
 * the create call. Any exception from that call becomes a 500 result.
 */
using SOLNOZO.ADSApi.Clients.Models;

namespace SOLNOZO.ADSApi.Clients
{
    /// <summary>
    /// Depends only on the two injected collaborators and keeps no per-call state.
    /// </summary>
    public class SendProductToADSService : ISendProductToADSService
    {
        private ISpoDeviceIdGenerator _spoDeviceIdGenerator;
        private IEpiDmnClient _epiDmnClient;

        public SendProductToADSService(ISpoDeviceIdGenerator spoDeviceIdGenerator, IEpiDmnClient epiDmnClient)
        {
            _spoDeviceIdGenerator = spoDeviceIdGenerator;
            _epiDmnClient = epiDmnClient;
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call to it fails at compile time; it
        /// would map the status enum to an int and drop the HTTP code.
        /// </summary>
        [Obsolete("Use SendProductAsync(PrepaidTicket prepaidTicket, CancellationToken cancellationToken) instead.", true)]
        public async Task<(int, string)> SendProductAsync(PrepaidTicket prepaidTicket)
        {
            var result = await SendProductAsync(prepaidTicket, CancellationToken.None);
            return ((int)result.Status, result.Message);
        }

        /// <summary>
        /// Returns 400 for validation failures, 200 on success and 500 when the client call throws;
        /// the status enum carries the reason.
        /// </summary>
        public async Task<AdsApiResult> SendProductAsync(PrepaidTicket prepaidTicket, CancellationToken cancellationToken)
        {
            // Account id 0 means not set; the ticket is rejected before any entity is built.
            if (prepaidTicket.NiclAccountId == 0)
            {
                return new AdsApiResult(ExportAdsStatusEnum.NiclAccountIdNotSet, $"Prepaid ticket {prepaidTicket.PrepaidTicketId} has empty NiclAccountId", 400);
            }

            // Both TariffId and TariffNumber must be present and TariffId must not be Guid.Empty;
            // this guard is what makes the later TariffNumber.Value and TariffId uses safe.
            if (prepaidTicket.TariffId == null || prepaidTicket.TariffNumber == null || prepaidTicket.TariffId == Guid.Empty)
            {
                return new AdsApiResult(ExportAdsStatusEnum.TariffIdNotSet, $"Prepaid ticket {prepaidTicket.PrepaidTicketId} has empty.TariffId", 400);
            }

            // Kept as the nullable value; TariffCode and ProductDefinitionId below unwrap it with
            // .Value.
            var tariffNumber = prepaidTicket.TariffNumber;

            // Prices are sent in hundredths and truncated by the int cast, e.g. Price 2.50 gives
            // 250. Pgid joins agency, terminal and transaction, e.g. 5, 12 and 345 give
            // "5-12-345". Cancel equal to 1 yields "Returned", and any other value yields
            // "Active". SpecifyKind only relabels the ticket times as UTC and does not shift them.
            var entity = new ProductResourcePostV2
            {
                UsableFrom = DateTime.SpecifyKind(prepaidTicket.ValidFrom, DateTimeKind.Utc),
                ActualState = prepaidTicket.Cancel == 1 ? "Returned" : "Active",
                TariffPrice = (int)(prepaidTicket.Price * 100),
                ClientProfileCode = "Adult",
                TariffCode = tariffNumber.Value.ToString(),
                CodedPGID = prepaidTicket.PrepaidTicketId.ToString(),
                SalePrice = (int)(prepaidTicket.Price * 100),
                Pgid = prepaidTicket.AgencyNumber.ToString() + "-" + prepaidTicket.TerminalNumber.ToString() + "-" + prepaidTicket.TransactionNumber.ToString(),
                ProductClass = "Trans",
                ProductDefinitionId = tariffNumber.Value,
                ProductType = "Trans",
                ProductDescription = prepaidTicket.TariffName ?? $"Tariff {prepaidTicket.TariffNumber}",
                ProductSubclass = "PCL",
                ActionOnProduct = new PostActionOnProduct
                {
                    ActionType = "Activati",
                    DeviceSeries = "1",
                    DeviceType = "197",
                    DistributorCode = "NADA",
                    EffectiveActionTime = DateTime.UtcNow,
                    SourceActionId = "0",
                    SourceCode = "1"
                },
                TransportTicketResource = new TransportTicketResourcePost
                {
                    ActivationFrom = DateTime.SpecifyKind(prepaidTicket.TransactionDateTime, DateTimeKind.Utc),
                    ValidTo = DateTime.SpecifyKind(prepaidTicket.ValidTo, DateTimeKind.Utc),
                    DestinationType = "Zone",
                    ValidFrom = DateTime.SpecifyKind(prepaidTicket.ValidFrom, DateTimeKind.Utc)
                },
                AdditionalParameters = new List<AdditionalParameterResource> {
                    new AdditionalParameterResource
                    {
                        // Card serial number is the first additional parameter; TariffID is
                        // appended after it.
                        ParameterCode = "TransCardSNR",
                        ParameterValue = prepaidTicket.CardSNR.ToString()
                    }
                },
                OperationResourceGID = new OperationResourceGID
                {
                    OperationSpoGid = Guid.NewGuid().ToString()
                }
            };

            // TariffId is a nullable Guid, so ToString gives the hyphenated form of its value.
            if (prepaidTicket.TariffId != null)
            {
                entity.AdditionalParameters.Add(
                    new AdditionalParameterResource
                    {
                        ParameterCode = "TariffID",
                        ParameterValue = prepaidTicket.TariffId.ToString()
                    });
            }

            // The previous-operation id is set to the same freshly generated GUID as the current
            // operation.
            entity.OperationResourceGID.PrevOperationSpoGid = entity.OperationResourceGID.OperationSpoGid;
            // The restriction set and its list are always created, so the entity carries an empty
            // list when no rule below applies.
            entity.SetOfServiceRestriction = new SetOfServiceRestrictionResource();
            entity.SetOfServiceRestriction.ServiceRestrictions = new List<ServiceRestrictionResource>();

            // Order in the list follows the checks below. For example, NetworkId 7, CityId 0,
            // WholeNetwork 1 and zones 3 and 4 produce Network "7" (order 2), TariffAr "0" (order
            // 1), then TariffAr "3" and TariffAr "4" (order 1).
            if (prepaidTicket.NetworkId != 0)
            {
                var serviceRestrictionResource = new ServiceRestrictionResource
                {
                    ServiceOrder = 2,
                    Service = prepaidTicket.NetworkId.ToString(),
                    ServiceType = "Network"
                };
                entity.SetOfServiceRestriction.ServiceRestrictions.Add(serviceRestrictionResource);
            }

            // A city restriction uses the same ServiceOrder 2 as the network one.
            if (prepaidTicket.CityId != 0)
            {
                var serviceRestrictionResource = new ServiceRestrictionResource
                {
                    ServiceOrder = 2,
                    Service = prepaidTicket.CityId.ToString(),
                    ServiceType = "City"
                };
                entity.SetOfServiceRestriction.ServiceRestrictions.Add(serviceRestrictionResource);
            }

            // The whole-network flag only counts when a network is set; it adds the TariffAr entry
            // "0".
            if (prepaidTicket.NetworkId != 0 && prepaidTicket.WholeNetwork == 1)
            {
                var serviceRestrictionResource = new ServiceRestrictionResource
                {
                    ServiceOrder = 1,
                    Service = "0",
                    ServiceType = "TariffAr"
                };
                entity.SetOfServiceRestriction.ServiceRestrictions.Add(serviceRestrictionResource);
            }

            // A null zones collection makes the comparison false, so the loop is skipped; each
            // zone then becomes its own TariffAr entry with ServiceOrder 1.
            if (prepaidTicket.PrepaidTicketZones?.Count() > 0)
            {
                foreach (var z in prepaidTicket.PrepaidTicketZones)
                {
                    var serviceRestrictionResource = new ServiceRestrictionResource
                    {
                        ServiceOrder = 1,
                        Service = z.ToString(),
                        ServiceType = "TariffAr"
                    };
                    entity.SetOfServiceRestriction.ServiceRestrictions.Add(serviceRestrictionResource);
                }
            }

            // Identifies the client only by account id, with the fixed type "0".
            entity.ClientIdIdForProductResource = new ClientIdIdForProductPost();
            entity.ClientIdIdForProductResource.ClientIdType = "0";
            entity.ClientIdIdForProductResource.ClientAccountId = prepaidTicket.NiclAccountId;

            // The agency number doubles as the offer company id.
            entity.POfferCompId = prepaidTicket.AgencyNumber;
            entity.PDefinitionSourceCode = "External";

            try
            {
                // One request id fills both of the last two arguments, while the device id is
                // generated separately for this call.
                var spoRequestId = _spoDeviceIdGenerator.Generate_spo_requestid();
                await _epiDmnClient.CreateProductAsync(entity, _spoDeviceIdGenerator.Generate_spo_deviceid(), spoRequestId, spoRequestId);
                return new AdsApiResult(ExportAdsStatusEnum.OK, "", 200);
            }
            catch (Exception ex)
            {
                return new AdsApiResult(
                    ExportAdsStatusEnum.UnexpectedErrror,
                    $"Error sending data to ADS for prepaid ticket {prepaidTicket.PrepaidTicketId}: {ex.Message}",
                    500);
            }
        }
    }
}
