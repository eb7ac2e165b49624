/*
 * Converts DateTime values to and from JSON text in a fixed UTC form for the product DTOs whose
 * date fields name it in JsonConverter attributes. Reading accepts a DateTime token or a string
 * and yields a UTC-kind value; writing refuses any value whose Kind is not Utc.
 */
using Newtonsoft.Json;
using System.Globalization;

namespace SOLNOZO.ADSApi.Clients;

/// <summary>
/// Serializes DateTime to UTC format YYYY-MM-DDTHH:mm:ssZ for TarDmn API
/// </summary>
public class DateTimeFormatForTarDmnConverter : JsonConverter<DateTime>
{
    private readonly string _format;

    /// <summary>
    /// The 'Z' in the default format is a literal, so the output is correct only for UTC input, and
    /// fractions of a second are dropped: 13:30:05.250 UTC is written as ...T13:30:05Z.
    /// </summary>
    public DateTimeFormatForTarDmnConverter() : this("yyyy-MM-dd'T'HH:mm:ss'Z'") { }
    
    public DateTimeFormatForTarDmnConverter(string format)
    {
        _format = format;
    }


    public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var value = reader.Value;
        // A date the reader parsed without an offset has Kind Unspecified and is taken as UTC, not local.
        if (value is DateTime dateTimeValue)
            return dateTimeValue.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTimeValue, DateTimeKind.Utc) : dateTimeValue.ToUniversalTime();
        // A string without an offset is assumed to be UTC; one with an offset is shifted to UTC.
        if (value is string stringValue)
            return DateTime.Parse(stringValue, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        throw new JsonSerializationException($"Unexpected value for DateTime: {reader.Value}");
    }

    public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
    {
        if (value.Kind != DateTimeKind.Utc)
            throw new JsonSerializationException($"DateTime must be UTC (Kind=Utc) for TarDmn serialization, got Kind={value.Kind}, value={value:O}.");
        writer.WriteValue(value.ToString(_format, CultureInfo.InvariantCulture));
    }
}
