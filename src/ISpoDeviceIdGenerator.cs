/*
 * Produces the device ID and request ID strings passed with API calls.
 */
namespace SOLNOZO.ADSApi.Clients
{
    public interface ISpoDeviceIdGenerator
    {
        public string Generate_spo_deviceid();

        public string Generate_spo_requestid();

    }
}
