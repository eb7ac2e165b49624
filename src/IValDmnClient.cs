/*
 * Submits a set of validations and returns the response as a string; the terminal ticket service
 * posts through it and ignores that string.
 */
namespace SOLNOZO.ADSApi.Clients
{
    public interface IValDmnClient
    {
        Task<string> CreateSetOfValidationsAsync(
        ValDmnSetOfValidationV2Post request,
        string? spoDeviceId = null,
        string? spoRequestId = null,
        string? spoPreviousRequestId = null,
        CancellationToken cancellationToken = default);
    }
}
