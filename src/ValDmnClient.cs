/*
 * Defines the request and error shapes for the v2/setofvalidations endpoint, plus a client that
 * posts them. ValDmnSetOfValidationV2Post wraps a list of ValDmnValidationV3Post entries, each
 * nesting contract, client id, device, product and extra-parameter objects. Newtonsoft serializes
 * the whole tree using the camelCase names given in JsonProperty. CreateSetOfValidationsAsync
 * sends the body with optional spo headers and returns the raw response text. On failure it throws
 * an HttpRequestException whose message is built from the error body or from the read failure.
 */
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// This is the error payload read after a failed call. ReadFromJsonAsync uses System.Text.Json,
/// which ignores these Newtonsoft attributes, so the JSON fields bind by property name under its
/// case-insensitive web defaults.
/// </summary>
public class ValDmnErrorResponse
{
    [JsonProperty("status")]
    public string? Status { get; set; }

    [JsonProperty("errors")]
    public List<ValDmnSpoException>? Errors { get; set; }
}

/// <summary>
/// One entry of the error list. Only Code and Message are used when the client builds its error
/// text.
/// </summary>
public class ValDmnSpoException
{
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("details")]
    public string? Details { get; set; }

    [JsonProperty("field")]
    public string? Field { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }
}

/// <summary>
/// Non-nullable strings here and in the other request types default to string.Empty, so an unset
/// one is sent as an empty string rather than JSON null.
/// </summary>
public class ValDmnOperationResourceGID
{
    [JsonProperty("operationSpoGid")]
    public string OperationSpoGid { get; set; } = string.Empty;

    [JsonProperty("prevOperationSpoGid")]
    public string PrevOperationSpoGid { get; set; } = string.Empty;
}

/// <summary>
/// A free-form code and value pair, both defaulting to empty strings.
/// </summary>
public class ValDmnAdditionalParameter
{
    [JsonProperty("parameterCode")]
    public string ParameterCode { get; set; } = string.Empty;

    [JsonProperty("parameterValue")]
    public string ParameterValue { get; set; } = string.Empty;
}

/// <summary>
/// Every property is nullable, and Newtonsoft's default null handling writes unset ones as explicit
/// nulls instead of dropping them.
/// </summary>
public class ValDmnContractForValidation
{
    [JsonProperty("contractClass")]
    public string? ContractClass { get; set; }

    [JsonProperty("contractId")]
    public long? ContractId { get; set; }

    [JsonProperty("contractType")]
    public string? ContractType { get; set; }

    [JsonProperty("saleItemId")]
    public int? SaleItemId { get; set; }

    [JsonProperty("siCompanyId")]
    public int? SiCompanyId { get; set; }
}

public class ValDmnClientIdForValidation
{
    [JsonProperty("cardNumber")]
    public string? CardNumber { get; set; }

    [JsonProperty("cardType")]
    public string? CardType { get; set; }

    [JsonProperty("clientIdId")]
    public int? ClientIdId { get; set; }

    [JsonProperty("clientIdToken")]
    public string? ClientIdToken { get; set; }

    [JsonProperty("clientAccountId")]
    public int? ClientAccountId { get; set; }

    [JsonProperty("clientIdIdentifier")]
    public string? ClientIdIdentifier { get; set; }

    /// <summary>
    /// ClientIdType is the only non-nullable member of this type.
    /// </summary>
    [JsonProperty("clientIdType")]
    public string ClientIdType { get; set; } = string.Empty;
}

public class ValDmnValMasterDevice
{
    [JsonProperty("masterDeviceSeries")]
    public string MasterDeviceSeries { get; set; } = string.Empty;

    [JsonProperty("masterDeviceType")]
    public string MasterDeviceType { get; set; } = string.Empty;
}

/// <summary>
/// DeviceSeries and DeviceType are always sent, as empty strings when unset, while the other device
/// fields may be null.
/// </summary>
public class ValDmnDeviceForValidation
{
    [JsonProperty("deviceIdentifier")]
    public string? DeviceIdentifier { get; set; }

    [JsonProperty("deviceTypeName")]
    public string? DeviceTypeName { get; set; }

    /// <summary>
    /// ValMasterDevice is optional and nests the master device's series and type.
    /// </summary>
    [JsonProperty("valMasterDevice")]
    public ValDmnValMasterDevice? ValMasterDevice { get; set; }

    [JsonProperty("deviceSeries")]
    public string DeviceSeries { get; set; } = string.Empty;

    [JsonProperty("deviceType")]
    public string DeviceType { get; set; } = string.Empty;
}

public class ValDmnValidatedProduct
{
    [JsonProperty("codedPGID")]
    public string? CodedPGID { get; set; }

    [JsonProperty("pgid")]
    public string? Pgid { get; set; }

    [JsonProperty("productDefinitionId")]
    public int? ProductDefinitionId { get; set; }

    [JsonProperty("productDescription")]
    public string? ProductDescription { get; set; }

    [JsonProperty("salePrice")]
    public int? SalePrice { get; set; }
}

public class ValDmnValidationLobAttri
{
    [JsonProperty("blobValue")]
    public string? BlobValue { get; set; }

    [JsonProperty("lobCode")]
    public string? LobCode { get; set; }
}

/// <summary>
/// InnerTapSourceSysId and TerminalId default to empty strings, while the other tap fields are
/// nullable.
/// </summary>
public class ValDmnTapsData
{
    [JsonProperty("innerTapSourceSysId")]
    public string InnerTapSourceSysId { get; set; } = string.Empty;

    [JsonProperty("responseCode")]
    public int? ResponseCode { get; set; }

    [JsonProperty("stopListVersion")]
    public string? StopListVersion { get; set; }

    /// <summary>
    /// TerminalDttm uses Newtonsoft's default DateTime handling, unlike EventDate, which has its
    /// own converter.
    /// </summary>
    [JsonProperty("terminalDttm")]
    public DateTime? TerminalDttm { get; set; }

    [JsonProperty("terminalId")]
    public string TerminalId { get; set; } = string.Empty;

    [JsonProperty("txCounter")]
    public int? TxCounter { get; set; }

    [JsonProperty("txStatus")]
    public int? TxStatus { get; set; }
}

public class ValDmnSetOfValidationV2Post
{
    [JsonProperty("operationResourceGID")]
    public ValDmnOperationResourceGID? OperationResourceGID { get; set; }

    [JsonProperty("tapsData")]
    public ValDmnTapsData? TapsData { get; set; }

    [JsonProperty("transactionUniqueIdentifier")]
    public string TransactionUniqueIdentifier { get; set; } = string.Empty;

    [JsonProperty("validationSetType")]
    public string ValidationSetType { get; set; } = string.Empty;

    /// <summary>
    /// Validations starts as an empty list, so an unset set is sent as an empty array, never null.
    /// </summary>
    [JsonProperty("validations")]
    public List<ValDmnValidationV3Post> Validations { get; set; } = [];
}

public class ValDmnValidationV3Post
{
    [JsonProperty("amount")]
    public int? Amount { get; set; }

    [JsonProperty("cardContractId")]
    public int? CardContractId { get; set; }

    [JsonProperty("checkoutCount")]
    public int? CheckoutCount { get; set; }

    [JsonProperty("ciValidationId")]
    public int? CiValidationId { get; set; }

    /// <summary>
    /// EventDate is written through DateTimeFormatForTarDmnConverter rather than the default
    /// Newtonsoft format. StopTariffTime below is not.
    /// </summary>
    [JsonProperty("eventDate")]
    [JsonConverter(typeof(DateTimeFormatForTarDmnConverter))]
    public DateTime EventDate { get; set; }

    /// <summary>
    /// IsMainValidation, OperationCounter and ValCompanyId are non-nullable, so they are always
    /// written, as false or 0 when unset.
    /// </summary>
    [JsonProperty("isMainValidation")]
    public bool IsMainValidation { get; set; }

    [JsonProperty("latitude")]
    public double? Latitude { get; set; }

    [JsonProperty("limitAfterValidation")]
    public int? LimitAfterValidation { get; set; }

    [JsonProperty("lineCode")]
    public string? LineCode { get; set; }

    [JsonProperty("lineId")]
    public int? LineId { get; set; }

    [JsonProperty("longitude")]
    public double? Longitude { get; set; }

    [JsonProperty("measureValueUnit")]
    public string? MeasureValueUnit { get; set; }

    [JsonProperty("mediaType")]
    public string? MediaType { get; set; }

    [JsonProperty("operationCounter")]
    public int OperationCounter { get; set; }

    [JsonProperty("operatorName")]
    public string? OperatorName { get; set; }

    [JsonProperty("operatorSurname")]
    public string? OperatorSurname { get; set; }

    [JsonProperty("platformNumber")]
    public int? PlatformNumber { get; set; }

    [JsonProperty("priceCode")]
    public string? PriceCode { get; set; }

    [JsonProperty("rideCode")]
    public string? RideCode { get; set; }

    [JsonProperty("rideDepartureHour")]
    public int? RideDepartureHour { get; set; }

    [JsonProperty("rideDepartureMinutes")]
    public int? RideDepartureMinutes { get; set; }

    [JsonProperty("rideId")]
    public int? RideId { get; set; }

    [JsonProperty("saleTransactionId")]
    public int? SaleTransactionId { get; set; }

    [JsonProperty("shiftId")]
    public long? ShiftId { get; set; }

    [JsonProperty("stopDescription")]
    public string? StopDescription { get; set; }

    [JsonProperty("stopId")]
    public int? StopId { get; set; }

    [JsonProperty("stopCode")]
    public string? StopCode { get; set; }

    [JsonProperty("stopTariffTime")]
    public DateTime? StopTariffTime { get; set; }

    [JsonProperty("stopTariffDistance")]
    public int? StopTariffDistance { get; set; }

    [JsonProperty("transactionUniqueIdentifier")]
    public string? TransactionUniqueIdentifier { get; set; }

    [JsonProperty("transferCount")]
    public int? TransferCount { get; set; }

    [JsonProperty("transportMeanCode")]
    public string? TransportMeanCode { get; set; }

    [JsonProperty("userProfile")]
    public string? UserProfile { get; set; }

    [JsonProperty("valCompanyId")]
    public int ValCompanyId { get; set; }

    [JsonProperty("valOperatorId")]
    public int? ValOperatorId { get; set; }

    [JsonProperty("valForStop")]
    public int? ValForStop { get; set; }

    [JsonProperty("vehicleCode")]
    public string? VehicleCode { get; set; }

    [JsonProperty("vehicleId")]
    public long? VehicleId { get; set; }

    [JsonProperty("contractForValidation")]
    public ValDmnContractForValidation? ContractForValidation { get; set; }

    [JsonProperty("clientIdForValidation")]
    public ValDmnClientIdForValidation? ClientIdForValidation { get; set; }

    [JsonProperty("validationLobAttris")]
    public List<ValDmnValidationLobAttri>? ValidationLobAttris { get; set; }

    [JsonProperty("validatedProduct")]
    public ValDmnValidatedProduct? ValidatedProduct { get; set; }

    [JsonProperty("deviceForValidation")]
    public ValDmnDeviceForValidation? DeviceForValidation { get; set; }

    [JsonProperty("additionalParameters")]
    public List<ValDmnAdditionalParameter>? AdditionalParameters { get; set; }

    [JsonProperty("paymentType")]
    public string? PaymentType { get; set; }

    [JsonProperty("groupMemberCode")]
    public string? GroupMemberCode { get; set; }

    [JsonProperty("groupName")]
    public string? GroupName { get; set; }

    [JsonProperty("cardLastFourDigits")]
    public string? CardLastFourDigits { get; set; }

    [JsonProperty("tprofileCode")]
    public string? TprofileCode { get; set; }

    [JsonProperty("epurseOperationId")]
    public int? EpurseOperationId { get; set; }

    /// <summary>
    /// ValidationStatus and ValidationType default to empty strings and are always present in the
    /// JSON.
    /// </summary>
    [JsonProperty("validationStatus")]
    public string ValidationStatus { get; set; } = string.Empty;

    [JsonProperty("validationType")]
    public string ValidationType { get; set; } = string.Empty;
}

/// <summary>
/// Holds only the injected HttpClient. The built URL is absolute only when that client's
/// BaseAddress is set.
/// </summary>
public class ValDmnClient(HttpClient httpClient) : IValDmnClient
{
    private readonly HttpClient _httpClient = httpClient;

    public async Task<string> CreateSetOfValidationsAsync(ValDmnSetOfValidationV2Post request, string? spoDeviceId = null, string? spoRequestId = null, string? spoPreviousRequestId = null, CancellationToken cancellationToken = default)
    {
        var url = new StringBuilder();
        // Trailing slashes are trimmed from the base address before the path is added, so the base
        // path is kept and no double slash appears.
        url.Append(_httpClient.BaseAddress?.OriginalString.TrimEnd('/')).Append("/v2/setofvalidations");

        // Newtonsoft serialization applies the JsonProperty names and the EventDate converter, and
        // nullable members left unset are written as null.
        var stringData = JsonConvert.SerializeObject(request);
        var content = new StringContent(stringData, Encoding.UTF8, "application/json");
        var httpRequest = new HttpRequestMessage(HttpMethod.Post, url.ToString())
        {
            Content = content
        };

        // Each spo header is added only when its value is non-empty. TryAddWithoutValidation skips
        // header format checks.
        if (!string.IsNullOrEmpty(spoDeviceId))
            httpRequest.Headers.TryAddWithoutValidation("spo-deviceid", spoDeviceId);
        if (!string.IsNullOrEmpty(spoRequestId))
            httpRequest.Headers.TryAddWithoutValidation("spo-requestID", spoRequestId);
        if (!string.IsNullOrEmpty(spoPreviousRequestId))
            httpRequest.Headers.TryAddWithoutValidation("spo-previousrequestId", spoPreviousRequestId);

        // The response is disposed at the end of the method, after its body has been read on
        // either path.
        using var response = await _httpClient.SendAsync(httpRequest, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            string errorMessage;
            try
            {
                var errorBody = await response.Content.ReadFromJsonAsync<ValDmnErrorResponse>(cancellationToken: cancellationToken);
                // When the body parses and holds at least one error, entries are joined as code:
                // message with semicolons, so two errors give E1: bad; E2: missing. A null body or
                // an empty list falls back to the status name, such as BadRequest.
                errorMessage = errorBody?.Errors is { Count: > 0 }
                    ? string.Join("; ", errorBody.Errors.Select(e => $"{e.Code}: {e.Message}"))
                    : response.StatusCode.ToString();
            }
            catch (Exception ex)
            {
                // A failed read, or a body that can't be parsed as this error type, lands here,
                // and the exception text becomes the message.
                errorMessage = ex.Message;
                // The inner message is appended only when neither text contains the other, so the
                // same wording isn't repeated. For example, an outer Invalid JSON with an inner
                // Unexpected character gives Invalid JSON, Unexpected character.
                if (ex.InnerException != null && !ex.Message.Contains(ex.InnerException.Message) && !ex.InnerException.Message.Contains(ex.Message))
                    errorMessage += $", {ex.InnerException.Message}";
            }

            // The status code goes into both the text and the exception's StatusCode, so a 400
            // reads Create set of validations failed (400): followed by the built message.
            throw new HttpRequestException($"Create set of validations failed ({(int)response.StatusCode}): {errorMessage}", null, response.StatusCode);
        }

        // On success the body is returned as raw text for the caller to parse.
        return await response.Content.ReadAsStringAsync(cancellationToken);
    }
}
