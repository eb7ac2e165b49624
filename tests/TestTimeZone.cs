using System.Runtime.CompilerServices;

namespace SOLNOZO.ADSApi.Clients.Tests;

/// <summary>
/// Runs every test in a fixed zone east of UTC, so a local time sent or read as UTC shows as a
/// shifted value on any machine.
/// </summary>
internal static class TestTimeZone
{
    [ModuleInitializer]
    internal static void Set()
    {
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
    }
}
