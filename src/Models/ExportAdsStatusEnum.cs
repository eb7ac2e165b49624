/*
 * Status codes that the export services return alongside a message text.
 * EntitlementCannotBeChanged and ApiError_Data422 both equal 20, so at run time they compare
 * equal, and using the obsolete name fails compilation.
 */
namespace SOLNOZO.ADSApi.Clients.Models;
public enum ExportAdsStatusEnum
{
    OK = 0,
    ApiError = 1,
    UnexpectedErrror = 2,

    TariffIdNotSet = 3,
    NiclAccountIdNotSet= 4,

    ApiError_UnExpected = 5,
    GetDataError_UnExpected = 6,
    GetDataError_FromDb = 7,
    InvalidRequestNotSended = 10,
    TooManyRequests = 11,
    InternalServerError = 12,

    ProductDefinitionIdNotFound = 13,

    [Obsolete("NEPOUZIVAT nahradit ApiError_Data422 kedze moze nastat vo viac api",true)]
    EntitlementCannotBeChanged = 20,
    ApiError_Data422 = 20,

    NoDataToSend = 21
}
