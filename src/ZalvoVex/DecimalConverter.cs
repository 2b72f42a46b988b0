/*
 * Writes double values as fixed-point JSON numbers rounded to five decimal places. It is
 * write-only: CanRead is false, so reading uses the serializer's default handling.
 */
using System;
using Newtonsoft.Json;

namespace ZalvoVex
{
    class DecimalConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(double);
        }

        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Example: 2.3456789 becomes a decimal, rounds to 2.34568 and is written raw as
            // 2.34568, and 1 is written as 1.00000.
            writer.WriteRawValue(Math.Round(Convert.ToDecimal(value), 5).ToString("F5", System.Globalization.CultureInfo.InvariantCulture).Replace(",", "."));
        }
    }
}
