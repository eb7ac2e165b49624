/*
 * Turns one terminal ticket into a single-validation set and posts it to the validation API,
 * reporting the outcome as an ExportAdsStatusEnum plus message instead of throwing. The deviceType
 * overload checks the account and ticket IDs, looks the ticket up as a product through the product
 * client, builds the validation with its additional parameters and sends it. Every outgoing call
 * gets a fresh device ID and request ID from the injected generator. A separate method resolves a
 * company ID from an agency number through the company client, and the two obsolete overloads
 * delegate with a fixed device type.
 */
using System.Text;
using SOLNOZO.ADSApi.Clients.Models;

namespace SOLNOZO.ADSApi.Clients.Services;

public class SendTerminalTicketToAdsService : ISendTerminalTicketToAdsService
{
    private readonly IValDmnClient _valDmnClient;
    private readonly IComDmnClient _comDmnClient;
    private readonly IEpiDmnClient _epiDmnClient;
    private readonly ISpoDeviceIdGenerator _spoDeviceIdGenerator;

    /// <summary>
    /// The dependencies are stored as given without null checks, so a missing one only fails when
    /// first used.
    /// </summary>
    public SendTerminalTicketToAdsService(IValDmnClient valDmnClient, IComDmnClient comDmnClient, IEpiDmnClient epiDmnClient, ISpoDeviceIdGenerator spoDeviceIdGenerator)
    {
        this._valDmnClient = valDmnClient;
        this._comDmnClient = comDmnClient;
        this._epiDmnClient = epiDmnClient;
        this._spoDeviceIdGenerator = spoDeviceIdGenerator;
    }

    [Obsolete("use SendTerminalTicketToAdsAsync with deviceType instead", true)]
    public async Task<(short, string)> SendTerminalTicketToAds(TerminalTicket tt, int companyId, CancellationToken cancellationToken)
    {
        // Delegates with a fixed device type string and casts the status to short, so for example
        // TooManyRequests comes back as 11.
        var result = await SendTerminalTicketToAdsAsync(tt, companyId, "160", cancellationToken);
        return ((short)result.Item1, result.Item2);
    }

    [Obsolete("use SendTerminalTicketToAdsAsync with deviceType instead", true)]
    public async Task<(ExportAdsStatusEnum, string)> SendTerminalTicketToAdsAsync(TerminalTicket tt, int companyId, CancellationToken cancellationToken)
    {
        // Delegates unchanged, with the same fixed device type as the overload above.
        return  await SendTerminalTicketToAdsAsync(tt, companyId, "160", cancellationToken);
    }


    public async Task<(ExportAdsStatusEnum, string)> SendTerminalTicketToAdsAsync(TerminalTicket tt, int companyId, string deviceType, CancellationToken cancellationToken)
    {
        // Both required IDs are checked before any network call, so a ticket missing either
        // returns at once without contacting any API.
        if (tt.ToSet_AccountId == null)
        {
            return (ExportAdsStatusEnum.NiclAccountIdNotSet, "AccountId is not set");
        }

        if (tt.ToSet_NICLTicketTicketId == null)
        {
            return (ExportAdsStatusEnum.ProductDefinitionIdNotFound, $"ProductDefinitionId not found for NICLTicketTicketId = NULL");
        }

        // Example: agency 12, terminal 5 and transaction 300 give the identifier "12-5-300", which
        // also prefixes every error message below.
        var transactionUniqueId = $"{tt.AgencyNumber}-{tt.TerminalNumber}-{tt.TransactionNumber}";
        var valPost = new ValDmnSetOfValidationV2Post();
        valPost.TransactionUniqueIdentifier = transactionUniqueId;
        // The set type matches the single validation added to the list before sending.
        valPost.ValidationSetType = "Single";
        valPost.OperationResourceGID = new();
        valPost.OperationResourceGID.OperationSpoGid = Guid.NewGuid().ToString();
        // Both GIDs get the same new value, so every call of this method sends a different
        // operation GID.
        valPost.OperationResourceGID.PrevOperationSpoGid = valPost.OperationResourceGID.OperationSpoGid;

        valPost.Validations = [];

        // When the product lookup finds nothing or fails, it returns a product without
        // ProductDefinitionId, which the check below turns into ProductDefinitionIdNotFound.
        var valDmnValidatedProduct = await GetValDmnValidatedProductAsync(tt.ToSet_NICLTicketTicketId);
        if (!valDmnValidatedProduct.ProductDefinitionId.HasValue)
        {
            return (ExportAdsStatusEnum.ProductDefinitionIdNotFound, $"ProductDefinitionId not found for NICLTicketTicketId = {tt.ToSet_NICLTicketTicketId}");
        }

        var valDmnValidation = new ValDmnValidationV3Post()
        {
            EventDate = DateTime.SpecifyKind(tt.TransactionDateTime, DateTimeKind.Utc),
            IsMainValidation = true,
            LineId = tt.LineNumber,
            LineCode = tt.LineNumber.ToString(),
            MediaType = "Electron",
            OperationCounter = tt.TransactionNumber,
            RideCode = tt.TripNumber.ToString(),
            RideId = tt.TripNumber,
            StopId = tt.DepartureNumber,
            StopCode = tt.DepartureNumber.ToString(),
            TransportMeanCode = getLineType(tt.ToSet_LineTypeId),
            ValCompanyId = companyId,
            ValidationStatus = "Processe",
            ValidationType = "QRCheck",
            ValOperatorId = tt.AgencyNumber,

            ClientIdForValidation = new ValDmnClientIdForValidation()
            {
                ClientIdType = "0",
                ClientAccountId = tt.ToSet_AccountId
            },

            ValidatedProduct = valDmnValidatedProduct,

            DeviceForValidation = new ValDmnDeviceForValidation()
            {
                DeviceSeries = tt.TerminalNumber.ToString(),
                DeviceType = deviceType
            },

            PaymentType = "0"
        };

        // The list must exist before the Add calls below.
        valDmnValidation.AdditionalParameters = [];
        var tid = tt.ToSet_TariffNumber;
        // Only an exactly empty tariff number skips the TariffId parameter; any other value is
        // added as it stands.
        if (tid != "")
        {
            var valTariffId = new ValDmnAdditionalParameter();
            valTariffId.ParameterCode = "TariffId";
            valTariffId.ParameterValue = tid;
            valDmnValidation.AdditionalParameters.Add(valTariffId);
        }

        {
            var valParam = new ValDmnAdditionalParameter();
            valParam.ParameterCode = "INSRES";
            valParam.ParameterValue = "OK";
            valDmnValidation.AdditionalParameters.Add(valParam);

            valParam = new ValDmnAdditionalParameter();
            valParam.ParameterCode = "NICLTID";
            // A null QR ticket ID is sent as an empty string, so the NICLTID parameter is always
            // present.
            valParam.ParameterValue = tt.QRTicketId ?? "";
            valDmnValidation.AdditionalParameters.Add(valParam);
        }

        valPost.Validations.Add(valDmnValidation);

        try
        {
            var device_id = _spoDeviceIdGenerator.Generate_spo_deviceid();
            var req_id = _spoDeviceIdGenerator.Generate_spo_requestid();
            // The same request ID is passed as both the request and previous-request ID; the
            // response string is not read, and reaching the next line counts as success.
            await _valDmnClient.CreateSetOfValidationsAsync(valPost, device_id, req_id, req_id, cancellationToken);

            return (ExportAdsStatusEnum.OK, "");
        }
        catch(HttpRequestException err)
        {
            var err_msg = $"TransactionUniqueIdentifier: {valPost.TransactionUniqueIdentifier}  dt:{deviceType}: " + err.Message;
            if (err.InnerException != null)
            {
                err_msg += " | InnerException: " + err.InnerException.Message;
            }

            // A null StatusCode, as when no response arrived, matches none of these and falls
            // through to ApiError.
            if (err.StatusCode == System.Net.HttpStatusCode.TooManyRequests)
            {
                return (ExportAdsStatusEnum.TooManyRequests, err_msg);
            }
            else if (err.StatusCode == System.Net.HttpStatusCode.InternalServerError)
            {
                return (ExportAdsStatusEnum.InternalServerError, err_msg);
            }
            else if (err.StatusCode == System.Net.HttpStatusCode.UnprocessableEntity)
            {
                return (ExportAdsStatusEnum.ApiError_Data422, err_msg);
            }

            return (ExportAdsStatusEnum.ApiError, err_msg);

        }

        catch (Exception err)
        {
            var err_msg = $"TransactionUniqueIdentifier: {valPost.TransactionUniqueIdentifier} dt:{deviceType}: " + err.Message;
            if (err.InnerException!=null)
            {
                err_msg += " | InnerException: "+ err.InnerException.Message;
            }
            return (ExportAdsStatusEnum.ApiError_UnExpected, err_msg);
        }

    }

    private string toBase64(string input)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
    }

    /// <summary>
    /// Looks up a product by coded PGID and builds the validated product from the first match; on
    /// no match or any error it returns a placeholder carrying only the ticket ID, with a zero sale
    /// price.
    /// </summary>
    private async Task<ValDmnValidatedProduct> GetValDmnValidatedProductAsync(string ticketId)
    {
        var valDmnValidatedProduct = new ValDmnValidatedProduct
        {
            CodedPGID = ticketId,
            Pgid = null,
            ProductDefinitionId = null,
            ProductDescription = null,
            SalePrice = 0
        };

        // A null ticket ID returns the placeholder without calling the product client.
        if (ticketId == null)
        {
            return valDmnValidatedProduct;
        }

        try
        {
            // A page size of 1 suffices because only the first match is used.
            var productQuery = new ProductFindQueryV2 { CodedPGID = ticketId, PageSize = 1 };
            var device_id = _spoDeviceIdGenerator.Generate_spo_deviceid();
            var req_id = _spoDeviceIdGenerator.Generate_spo_requestid();
            var productDefinitionResult = await _epiDmnClient.FindProductsAsync(productQuery, device_id, req_id, req_id);

            // A missing embedded block, a missing list or an empty list all yield null here.
            var productDefinition = productDefinitionResult.Embedded?.ProductResourceV2List?.FirstOrDefault();
            if (productDefinition == null)
            {
                return valDmnValidatedProduct;
            }

            // A new object is returned, so the placeholder built above stays unchanged.
            return new ValDmnValidatedProduct
            {
                CodedPGID = ticketId,
                Pgid = productDefinition.Pgid,
                ProductDefinitionId = productDefinition.ProductDefinitionId,
                ProductDescription = productDefinition.ProductDescription,
                SalePrice = productDefinition.SalePrice,
            };
        }
        catch (Exception) { }

        // Reached only when the lookup threw: the exception is discarded and the placeholder
        // without ProductDefinitionId is returned.
        return valDmnValidatedProduct;

    }

    /// <summary>
    /// Finds companies whose business ID equals the agency number, in text, with the Carrier role,
    /// and returns the first company's ComId.
    /// </summary>
    public async Task<int> GetCompanyIDAync(int agencyNumber)
    {
        try
        {
            var query = new CompanyFindQuery();
            query.BusinessId = agencyNumber.ToString();
            query.ComRoleCode = "Carrier";

            var device_id = _spoDeviceIdGenerator.Generate_spo_deviceid();
            var req_id = _spoDeviceIdGenerator.Generate_spo_requestid();
            var companies = await _comDmnClient.FindCompaniesAsync(query, device_id, req_id, req_id);
            // Returns 0 when the response has no company list or an empty one.
            return companies.Embedded?.CompanyResourceLightList?.FirstOrDefault()?.ComId ?? 0;
        }
        catch (Exception err)
        {
            // Any failure, including one from the generator, is rethrown as a new exception naming
            // the agency number, with the original kept as inner exception.
            throw new Exception($"Error get CompanyID for agencyNumber:{agencyNumber}", err);
        }
    }

    private string? getLineType(int? lineTypeID)
    {
        // A missing line type gives no transport code, so the validation is sent with a null
        // TransportMeanCode.
        if (lineTypeID == null)
        {
            return null;
        }

        // Example: 3 maps to "T", while 5 or any other unlisted ID returns null.
        switch (lineTypeID)
        {
            case 1: return "A"; //Autobus mestský, prímestský
            case 2: return "B"; //Autobus diaľkový
            case 4: return "K"; // Metrobus
            case 3: return "T"; // Trolejbus
            default:
                return null;
        }
    }

}
