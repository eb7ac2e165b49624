/*
 * Builds Base64-encoded IDs from local time. Device IDs combine the time of day with a per-second
 * counter shared under a lock; request IDs use the current date.
 */
namespace SOLNOZO.ADSApi.Clients
{
    public class SpoDeviceIdGenerator : ISpoDeviceIdGenerator
    {
        private readonly Lock _lock = new();
        private int _counter;
        private int _lastSecond = -1;

        public string Generate_spo_deviceid()
        {
            while (true)
            {
                lock (_lock)
                {
                    var now = DateTime.Now;
                    // Seconds since midnight, e.g. 01:02:03 gives 3723; a change in this value
                    // resets the counter.
                    var secondsSinceMidnight = now.Hour * 3600 + now.Minute * 60 + now.Second;

                    if (secondsSinceMidnight != _lastSecond)
                    {
                        _lastSecond = secondsSinceMidnight;
                        _counter = 0;
                    }

                    // Allows 100 IDs (counter 00 to 99) per second. Past that the loop keeps
                    // retaking the lock until the second changes.
                    if (_counter <= 99)
                    {
                        string raw = $"127~{now:HHmmss}{_counter:D2}";
                        _counter++;
                        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(raw));
                    }
                }
            }
        }

        public string Generate_spo_requestid()
        {
            // Every call on the same local day returns the same value.
            string raw = "11" + DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(raw));
        }
    }
}
